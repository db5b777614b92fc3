// Stand-in for UnityEngine's colliders: boxes and spheres placed by their transforms, for the plain physics and raycasts.
using System;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;

		// the Rigidbody on this object or the nearest parent
		internal Rigidbody body {
			get {
				for (Transform t = transform; t != null; t = t.parent){
					Rigidbody r = t.GetComponent<Rigidbody> ();
					if (r != null) return r;
				}
				return null;
			}
		}

		internal virtual Shape Shape (){ return null; }

		public bool Raycast (Ray ray, out RaycastHit hitInfo, float distance){
			return Physics.Cast (this, ray.origin, ray.direction, distance, out hitInfo);
		}
	}

	// box: at the transform's position, its size turned and scaled by the transform's rotation and lossy scale
	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;

		internal override Shape Shape (){
			Quaternion q = transform.rotation;
			Vector3 s = transform.lossyScale;
			Shape sh = new Shape ();
			// Unity's BoxCollider also has a center offset, which this stub lacks.
			sh.center = transform.position;
			sh.axes = new Vector3[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
			sh.half = new float[] { Math.Abs (s.x * size.x) / 2, Math.Abs (s.y * size.y) / 2, Math.Abs (s.z * size.z) / 2 };
			return sh;
		}
	}

	// sphere: at the transform's position, radius times the largest scale
	public class SphereCollider : Collider {
		public float radius = 0.5f;

		internal override Shape Shape (){
			Vector3 s = transform.lossyScale;
			Shape sh = new Shape ();
			sh.center = transform.position;
			sh.radius = radius * Math.Max (Math.Abs (s.x), Math.Max (Math.Abs (s.y), Math.Abs (s.z)));
			return sh;
		}
	}

	// has no shape here: it touches and hits nothing
	public class MeshCollider : Collider {}

	// a collider in world space: a sphere (radius > 0) or a box (unit axes, half sizes)
	internal class Shape {
		public Vector3 center;
		public Vector3[] axes;
		public float[] half;
		public float radius;

		// half the box's length along unit axis l
		public float Extent (Vector3 l){
			float e = 0;
			for (int k = 0; k < 3; k++) e += Math.Abs (Vector3.Dot (l, axes [k])) * half [k];
			return e;
		}

		public Vector3 Closest (Vector3 pt){
			Vector3 q = center;
			for (int k = 0; k < 3; k++) q += axes [k] * Mathf.Clamp (Vector3.Dot (pt - center, axes [k]), -half [k], half [k]);
			return q;
		}
	}
}
