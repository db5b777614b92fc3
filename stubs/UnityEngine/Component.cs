// Stand-in for UnityEngine's Component: a part of a GameObject, with the GetComponent family and the 3.x shortcuts.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } }

		public T GetComponent<T> () where T : Component { return go.GetComponent<T> (); }

		public T GetComponentInChildren<T> () where T : Component {
			List<Component> r = new List<Component> ();
			go.InChildren (typeof (T), r, true);
			return r.Count > 0 ? (T)r[0] : null;
		}
		public T[] GetComponentsInChildren<T> () where T : Component { return go.GetComponentsInChildren<T> (); }

		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }
		public Animation animation { get { return GetComponent<Animation> (); } }
		public HingeJoint hingeJoint { get { return GetComponent<HingeJoint> (); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter> (); } }
	}
}
