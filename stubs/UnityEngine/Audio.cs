// Stand-in for UnityEngine's audio: a source "plays" its clip for the clip's length over its pitch; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum AudioRolloffMode { Logarithmic }

	// a named placeholder with a length in seconds
	public class AudioClip : Object {
		public float length;

		public AudioClip (string name, float length){
			this.name = name;
			this.length = length;
		}
	}

	public class AudioListener : Behaviour {
		public static float volume = 1;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, minDistance = 1;
		public bool loop;
		public AudioRolloffMode rolloffMode;
		bool playing;
		float start;

		public bool isPlaying {
			get { return playing && clip != null && (loop || (Time.time - start) * Math.Abs (pitch) < clip.length); }
		}

		public void Play (){
			playing = true;
			start = Time.time;
		}

		public void Stop (){ playing = false; }

		// played over the clip, leaving clip and isPlaying alone; the host sees the last one, and all of them
		public AudioClip lastOneShot;
		public List<AudioClip> oneShots = new List<AudioClip> ();

		public void PlayOneShot (AudioClip clip, float volumeScale = 1){
			lastOneShot = clip;
			oneShots.Add (clip);
		}
	}
}
