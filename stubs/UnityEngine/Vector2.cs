// Stand-in for UnityEngine's Vector2: a 2D vector (texture offsets and scales).
namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y){ this.x = x; this.y = y; }
	}
}
