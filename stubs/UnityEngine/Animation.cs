// Stand-in for UnityEngine's Animation: named states whose time runs by deltaTime x speed, stopping at their length; nothing is posed.
using System.Collections.Generic;

namespace UnityEngine {
	public enum WrapMode { Default, Loop }

	// a named placeholder with a length in seconds
	public class AnimationClip : Object {
		public float length;

		public AnimationClip (string name, float length){
			this.name = name;
			this.length = length;
		}
	}

	public class AnimationState {
		public string name;
		public AnimationClip clip;
		public float time, speed = 1, weight;
		public bool enabled;	// playing
		public WrapMode wrapMode;	// Loop keeps playing past the end
		internal float fade;	// weight change per second while cross-fading

		public float length { get { return clip.length; } }
		public float normalizedTime { get { return time / length; } }
	}

	public class Animation : Behaviour {
		List<AnimationState> states = new List<AnimationState> ();

		public AnimationState this [string name] {
			get {
				foreach (AnimationState s in states) if (s.name == name) return s;
				return null;
			}
		}

		public void AddClip (AnimationClip clip, string newName){
			AnimationState s = new AnimationState ();
			s.name = newName;
			s.clip = clip;
			states.Add (s);
		}

		// the first state added stands for the default clip
		public bool Play (){ return states.Count > 0 && Play (states [0].name); }

		public bool Play (string name){
			AnimationState p = this [name];
			if (p == null) return false;
			foreach (AnimationState s in states) if (s != p) Stop (s);
			p.enabled = true;
			p.weight = 1;
			p.fade = 0;
			return true;
		}

		// fades the state in and the others out over fadeLength
		public void CrossFade (string name, float fadeLength){
			AnimationState p = this [name];
			if (p == null) return;
			float rate = fadeLength > 0 ? 1 / fadeLength : 1e9f;
			foreach (AnimationState s in states) if (s != p && s.enabled) s.fade = -rate;
			p.enabled = true;
			p.fade = rate;
		}

		public bool IsPlaying (string name){
			AnimationState s = this [name];
			return s != null && s.enabled;
		}

		static void Stop (AnimationState s){
			s.enabled = false;
			s.time = s.weight = s.fade = 0;
		}

		void Update (){
			foreach (AnimationState s in states){
				if (!s.enabled) continue;
				s.time += Time.deltaTime * s.speed;
				s.weight = Mathf.Clamp01 (s.weight + s.fade * Time.deltaTime);
				if (s.fade < 0 && s.weight <= 0 || s.time >= s.length && s.wrapMode != WrapMode.Loop) Stop (s);
			}
		}
	}
}
