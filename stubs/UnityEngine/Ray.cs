// Stand-in for UnityEngine's Ray: an origin and a unit direction.
namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction){ this.origin = origin; this.direction = direction.normalized; }
	}
}
