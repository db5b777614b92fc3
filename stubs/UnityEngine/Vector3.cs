// Stand-in for UnityEngine's Vector3: the 3D vector maths the game uses.
using System;

namespace UnityEngine {
	/// <summary>
	/// No ToString override, so printing one gives the type name instead of Unity's "(x, y, z)"
	/// text.
	/// </summary>
	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z){ this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }
		public static Vector3 left { get { return new Vector3 (-1, 0, 0); } }

		/// <summary>
		/// Get only, while Unity's indexer can also set a component.
		/// </summary>
		public float this [int i] { get { return i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException ("Invalid Vector3 index!"); } }

		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { return Normalize (this); } }
		public void Normalize (){ this = Normalize (this); }

		public static Vector3 Normalize (Vector3 v){
			float m = v.magnitude;
			return m > 1e-5f ? v / m : zero;
		}
		public static float Dot (Vector3 a, Vector3 b){ return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross (Vector3 a, Vector3 b){
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		public static float Distance (Vector3 a, Vector3 b){ return (a - b).magnitude; }
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t){ return a + (b - a) * Mathf.Clamp01 (t); }

		// Mathf.SmoothDamp on each axis
		public static Vector3 SmoothDamp (Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime){
			return new Vector3 (Mathf.SmoothDamp (current.x, target.x, ref currentVelocity.x, smoothTime),
				Mathf.SmoothDamp (current.y, target.y, ref currentVelocity.y, smoothTime),
				Mathf.SmoothDamp (current.z, target.z, ref currentVelocity.z, smoothTime));
		}

		public static Vector3 operator + (Vector3 a, Vector3 b){ return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b){ return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a){ return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d){ return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a){ return a * d; }
		public static Vector3 operator / (Vector3 a, float d){ return new Vector3 (a.x / d, a.y / d, a.z / d); }
		public static bool operator == (Vector3 a, Vector3 b){ return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b){ return !(a == b); }
		public override bool Equals (object o){ return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode (){ return x.GetHashCode () ^ y.GetHashCode () << 2 ^ z.GetHashCode () >> 2; }
	}
}
