// Stand-in for UnityEngine's Behaviour and MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine {
	public class Behaviour : Component {
		bool m_Enabled = true;
		[NonSerialized] internal bool awoken, started;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class MonoBehaviour : Behaviour {
		// runs at once up to its first yield, then resumes after Update
		public Coroutine StartCoroutine (IEnumerator routine){ return Engine.StartRoutine (this, routine, null); }
		public Coroutine StartCoroutine (string methodName, object value = null){
			return Engine.StartRoutine (this, (IEnumerator)Engine.Call (this, methodName, value), methodName);
		}
		public void StopAllCoroutines (){ Engine.StopRoutines (gameObject, this); }

		// calls the method by name after time seconds of game time
		public void Invoke (string methodName, float time){
			Engine.routines.Add (new Coroutine { owner = this, name = methodName, wake = Time.time + time, frame = -1 });
		}
		public void CancelInvoke (){
			foreach (Coroutine c in Engine.routines) if (c.owner == this && c.e == null) c.done = true;
		}
	}

	public sealed class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds){ this.seconds = seconds; }
	}

	// a running coroutine (or, without an enumerator, a pending Invoke)
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator e;
		internal string name;
		internal float wake;
		internal int frame;
		internal bool done;
	}
}
