// Stand-in for the Unity player itself: the host API (scenes, prefabs, resources, input, frames) and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		// Unity's Resources.Load ignores case
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object> (StringComparer.OrdinalIgnoreCase);
		internal static List<Coroutine> routines = new List<Coroutine> ();
		internal static List<Object> doomed = new List<Object> ();
		internal static List<KeyValuePair<Object, float>> timed = new List<KeyValuePair<Object, float>> ();
		internal static string pendingLevel;
		// while the host builds between frames, Awake waits for the next frame or the end of the scene build
		internal static bool hosting = true, pendingAwake;
		internal static int frame;
		internal static float levelStart;
		static double now, fixedNow;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();

		// script exceptions and engine errors, logged and carried on from, as Unity does
		public static readonly List<string> Errors = new List<string> ();

		// a scene's builder makes its objects and components and sets their inspector fields
		public static void RegisterScene (string name, Action build){ scenes[name] = build; }
		// a GameObject registered here becomes a prefab
		public static void RegisterResource (string path, Object obj){
			resources[path] = obj;
			if (obj is GameObject) MakePrefab ((GameObject)obj);
		}
		// the hierarchy stands outside the scene: no messages, not found, kept over loads; Instantiate gives live copies
		public static void MakePrefab (GameObject go){
			go.prefab = true;
			foreach (Transform k in go.transform.kids) MakePrefab (k.gameObject);
		}
		// loads a scene now (Application.LoadLevel waits for the frame's end)
		public static void LoadLevel (string name){ Load (name); }

		public static void SetAxis (string name, float value){ Input.axes[name] = value; }
		public static void SetButton (string name, bool down){
			if (!down) Input.held.Remove (name);
			else if (Input.held.Add (name)) Input.down.Add (name);
		}
		public static void SetMouse (float x, float y){ Input.mousePosition = new Vector3 (x, y, 0); }
		public static string PrefsFile { set { PlayerPrefs.file = value; PlayerPrefs.data = null; } }
		public static void Seed (int seed){ Random.seed = seed; }

		// frames of 1/60 s
		public static void Run (float seconds){
			for (int n = (int)Math.Round (seconds * 60); n > 0; n--) Frame (1f / 60);
		}

		// one frame of dt seconds of real time
		public static void Frame (float dt){
			hosting = false;
			if (pendingAwake) FlushAwake ();
			frame++;
			Time.realtimeSinceStartup += dt;
			float sdt = dt * Time.timeScale;
			now += sdt;
			float fdt = Time.fixedDeltaTime;
			while (fdt > 0 && fixedNow + fdt <= now + 1e-6){
				fixedNow += fdt;
				Time.time = Time.fixedTime = (float)fixedNow;
				Time.deltaTime = fdt;
				Broadcast ("FixedUpdate");
				Physics.Simulate (fdt);
			}
			Time.time = (float)now;
			Time.deltaTime = sdt;
			Broadcast ("Update");
			Routines ();
			Broadcast ("LateUpdate");
			for (int i = timed.Count - 1; i >= 0; i--) if (timed[i].Value <= Time.time){
				doomed.Add (timed[i].Key);
				timed.RemoveAt (i);
			}
			while (doomed.Count > 0){
				Object[] d = doomed.ToArray ();
				doomed.Clear ();
				foreach (Object o in d) DestroyNow (o);
			}
			objects.RemoveAll (g => g.destroyed);
			if (pendingLevel != null) Load (pendingLevel);
			Input.down.Clear ();
			PlayerPrefs.Flush ();
			hosting = true;
		}

		// destroys everything, prefabs and registrations too, and resets time, input and the cursor
		public static void Reset (){
			foreach (GameObject g in objects.ToArray ()) DestroyNow (g);
			objects.Clear ();
			scenes.Clear ();
			resources.Clear ();
			routines.Clear ();
			doomed.Clear ();
			timed.Clear ();
			Errors.Clear ();
			pendingLevel = null;
			hosting = true;
			pendingAwake = false;
			frame = 0;
			now = fixedNow = 0;
			levelStart = 0;
			Time.time = Time.deltaTime = Time.fixedTime = Time.realtimeSinceStartup = 0;
			Time.timeScale = 1;
			Input.axes.Clear ();
			Input.held.Clear ();
			Input.down.Clear ();
			Input.mousePosition = Vector3.zero;
			Screen.showCursor = true;
			PlayerPrefs.data = null;
		}

		static void Load (string name){
			pendingLevel = null;
			Action build;
			if (!scenes.TryGetValue (name, out build)){
				LogError ("Level '" + name + "' couldn't be loaded");
				return;
			}
			foreach (GameObject g in objects.ToArray ()) if (!g.prefab && !g.transform.Root.gameObject.keep) DestroyNow (g);
			objects.RemoveAll (g => g.destroyed);
			levelStart = Time.time;
			bool h = hosting;
			hosting = true;
			build ();
			hosting = h;
			FlushAwake ();
		}

		static void FlushAwake (){
			bool h = hosting;
			hosting = false;
			pendingAwake = false;
			for (int i = 0; i < objects.Count; i++) Wake (objects[i]);
			hosting = h;
		}

		// Awake for the object's behaviours that have not had it, if it is active and in the scene
		internal static void Wake (GameObject g){
			if (hosting){
				pendingAwake = true;
				return;
			}
			for (int j = 0; j < g.comps.Count && g.Live; j++){
				Behaviour b = g.comps[j] as Behaviour;
				if (b != null && !b.awoken){
					b.awoken = true;
					Send (b, "Awake");
				}
			}
		}

		// Start first for behaviours that have not started, then the message to every enabled one
		static void Broadcast (string m){
			for (int pass = 0; pass < 2; pass++)
				for (int i = 0; i < objects.Count; i++){
					GameObject g = objects[i];
					for (int j = 0; j < g.comps.Count && g.Live; j++){
						Component c = g.comps[j];
						Behaviour b = c as Behaviour;
						if (pass == 0){
							if (b != null && b.awoken && !b.started && b.enabled && !b.destroyed){
								b.started = true;
								Send (b, "Start");
							}
						}
						else if (b != null ? b.started && b.enabled && !b.destroyed : !(c is Transform) && !c.destroyed) Send (c, m);
					}
				}
		}

		internal static void DestroyNow (Object o){
			if (!o || o is Transform) return;
			o.destroyed = true;
			GameObject g = o as GameObject;
			if ((object)g != null){
				foreach (Transform k in g.transform.kids.ToArray ()) DestroyNow (k.gameObject);
				foreach (Component x in g.comps) x.destroyed = true;
				Transform p = g.transform.p;
				if (p != null) p.kids.Remove (g.transform);
			}
			else if (o is Component) ((Component)o).go.comps.Remove ((Component)o);
		}

		internal static Coroutine StartRoutine (MonoBehaviour m, IEnumerator e, string name){
			if (e == null || !m.gameObject.active){
				LogError ("Coroutine " + name + " couldn't be started on '" + m.name + "'");
				return null;
			}
			Coroutine c = new Coroutine { owner = m, e = e, name = name };
			Step (c);
			if (!c.done) routines.Add (c);
			return c;
		}

		// stops the coroutines of an object, or of one behaviour (owner) on it
		internal static void StopRoutines (GameObject g, MonoBehaviour owner){
			foreach (Coroutine c in routines)
				if (c.e != null && (object)c.owner.go == g && (owner == null || c.owner == owner)) c.done = true;
		}

		static void Step (Coroutine c){
			c.frame = frame;
			bool more = false;
			try { more = c.e.MoveNext (); }
			catch (Exception x){ LogError (x.ToString ()); }
			if (!more){
				c.done = true;
				return;
			}
			WaitForSeconds w = c.e.Current as WaitForSeconds;
			c.wake = w != null ? Time.time + w.seconds : 0;
		}

		// Invokes and coroutines that are due
		static void Routines (){
			for (int i = 0; i < routines.Count; i++){
				Coroutine c = routines[i];
				if (!c.owner) c.done = true;
				if (c.done || c.frame == frame || Time.time < c.wake) continue;
				if (c.e != null) Step (c);
				else {
					c.done = true;
					if (!Send (c.owner, c.name)) LogError ("Trying to Invoke method: " + c.name + " couldn't be called.");
				}
			}
			routines.RemoveAll (c => c.done);
		}

		// a method by name at any access level, 0 or 1 parameters, cached per type
		static MethodInfo Method (Type type, string name){
			MethodInfo m;
			if (methods.TryGetValue ((type, name), out m)) return m;
			for (Type t = type; m == null && t != typeof (Component); t = t.BaseType)
				foreach (MethodInfo x in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && x.GetParameters ().Length <= 1 && !x.IsGenericMethod){
						m = x;
						break;
					}
			return methods[(type, name)] = m;
		}

		internal static object Call (Component c, string name, object arg){
			MethodInfo m = Method (c.GetType (), name);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters ();
			object[] args = null;
			if (ps.Length == 1){
				Type pt = ps[0].ParameterType;
				args = new object[] { arg ?? (pt.IsValueType ? Activator.CreateInstance (pt) : null) };
			}
			return m.Invoke (c, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// a message: false if there is no such method; exceptions are logged
		internal static bool Send (Component c, string name, object arg = null){
			if (Method (c.GetType (), name) == null) return false;
			try {
				IEnumerator e = Call (c, name, arg) as IEnumerator;
				if (e != null && c is MonoBehaviour) StartRoutine ((MonoBehaviour)c, e, name);
			}
			catch (Exception x){ LogError (x.ToString ()); }
			return true;
		}

		internal static void LogError (string message){
			Errors.Add (message);
			Console.Error.WriteLine (message);
		}
	}
}
