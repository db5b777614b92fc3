// Stand-in for UnityEngine's GameObject: components, tag, layer, 3.x active flag, SendMessage and the Find family.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal List<Component> comps = new List<Component> ();
		internal bool act = true, prefab, keep;
		readonly Transform t;

		public string tag = "Untagged";
		public int layer;

		public GameObject (string name){
			this.name = name;
			t = new Transform ();
			t.go = this;
			comps.Add (t);
			Engine.objects.Add (this);
		}

		internal bool Live { get { return act && !prefab && !destroyed; } }

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }

		// Unity 3.x: the object's own flag; children keep theirs
		public bool active {
			get { return act; }
			set {
				if (act == value) return;
				act = value;
				if (value) Engine.Wake (this);
				else Engine.StopRoutines (this, null);
			}
		}

		public void SetActiveRecursively (bool state){
			active = state;
			foreach (Transform k in t.kids.ToArray ()) k.gameObject.SetActiveRecursively (state);
		}

		public T GetComponent<T> () where T : Component { return (T)GetComponent (typeof (T)); }
		public Component GetComponent (Type type){
			foreach (Component c in comps) if (type.IsInstanceOfType (c)) return c;
			return null;
		}

		public T[] GetComponentsInChildren<T> () where T : Component {
			List<Component> r = new List<Component> ();
			InChildren (typeof (T), r, false);
			return r.ConvertAll (c => (T)c).ToArray ();
		}
		// this object and its children, skipping inactive objects
		internal void InChildren (Type type, List<Component> r, bool one){
			if (act) foreach (Component c in comps) if (type.IsInstanceOfType (c)){
				r.Add (c);
				if (one) return;
			}
			foreach (Transform k in t.kids){
				if (one && r.Count > 0) return;
				k.gameObject.InChildren (type, r, one);
			}
		}

		public T AddComponent<T> () where T : Component { return (T)Add (typeof (T)); }
		internal Component Add (Type type){
			foreach (RequireComponent r in type.GetCustomAttributes (typeof (RequireComponent), true))
				if (GetComponent (r.m_Type0) == null) Add (r.m_Type0);
			Component c = (Component)Activator.CreateInstance (type, true);
			c.go = this;
			comps.Add (c);
			Engine.Wake (this);
			return c;
		}

		// to every MonoBehaviour, disabled ones too, of an active object
		public void SendMessage (string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver){
			bool got = false;
			if (act) foreach (Component c in comps.ToArray ())
				if (c is MonoBehaviour && !c.destroyed) got |= Engine.Send (c, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Engine.LogError ("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		// an active object by name; "a/b" walks down from a
		public static GameObject Find (string name){
			string[] p = name.Split (new char[] { '/' }, 2);
			foreach (GameObject g in Engine.objects){
				if (!g.Live || g.name != p[0]) continue;
				if (p.Length == 1) return g;
				Transform f = g.t.Find (p[1]);
				if (f != null && f.gameObject.Live) return f.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag (string tag){
			// A tag that is not defined gives null in this stub, unlike Unity, which throws an
			// exception for a tag missing from its tag list.
			foreach (GameObject g in Engine.objects) if (g.Live && g.tag == tag) return g;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag (string tag){
			// A tag that is not defined gives an empty array here, unlike Unity, which throws for
			// it.
			return Engine.objects.FindAll (g => g.Live && g.tag == tag).ToArray ();
		}

		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }
		public Animation animation { get { return GetComponent<Animation> (); } }
	}
}
