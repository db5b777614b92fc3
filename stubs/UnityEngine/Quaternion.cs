// Stand-in for UnityEngine's Quaternion: rotations in Unity's left-handed conventions (Euler: Z, then X, then Y, degrees).
using System;

namespace UnityEngine {
	/// <summary>
	/// No ToString override, so printing one gives the type name instead of Unity's "(x, y, z, w)"
	/// text, and there is no == operator as Unity's Quaternion has.
	/// </summary>
	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		public static Quaternion AngleAxis (float angle, Vector3 axis){
			axis = axis.normalized;
			float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin (h);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos (h));
		}

		public static Quaternion Euler (float x, float y, float z){
			return AngleAxis (y, Vector3.up) * AngleAxis (x, Vector3.right) * AngleAxis (z, Vector3.forward);
		}
		public static Quaternion Euler (Vector3 e){ return Euler (e.x, e.y, e.z); }

		// angles that Euler turns back into this rotation, each in 0..360
		public Vector3 eulerAngles {
			// Read-only here, while Unity's eulerAngles can also be set.
			get {
				double X = x, Y = y, Z = z, W = w;
				double m12 = 2 * (Y * Z - W * X), m02 = 2 * (X * Z + W * Y), m22 = 1 - 2 * (X * X + Y * Y);
				double m10 = 2 * (X * Y + W * Z), m11 = 1 - 2 * (X * X + Z * Z);
				double m20 = 2 * (X * Z - W * Y), m00 = 1 - 2 * (Y * Y + Z * Z);
				double cx = Math.Sqrt (m10 * m10 + m11 * m11);
				if (cx > 1e-6)
					return new Vector3 (Deg (Math.Atan2 (-m12, cx)), Deg (Math.Atan2 (m02, m22)), Deg (Math.Atan2 (m10, m11)));
				return new Vector3 (Deg (Math.Atan2 (-m12, cx)), Deg (Math.Atan2 (-m20, m00)), 0);
			}
		}
		static float Deg (double rad){
			float d = (float)(rad * 180 / Math.PI);
			if (d < 0) d += 360;
			return d >= 360 ? 0 : d + 0f;
		}

		/// <summary>
		/// Unity also has a one-argument overload that uses Vector3.up. Here upwards must always be
		/// passed.
		/// </summary>
		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards){
			Vector3 f = forward.normalized;
			// A zero forward gives identity here silently, where Unity also logs a message that
			// the viewing vector is zero.
			if (f == Vector3.zero) return identity;
			Vector3 r = Vector3.Cross (upwards, f).normalized;
			if (r == Vector3.zero) return FromToRotation (Vector3.forward, f);
			Vector3 u = Vector3.Cross (f, r);
			// rotation matrix with columns r, u, f
			float t = r.x + u.y + f.z, s;
			if (t > 0){
				s = (float)Math.Sqrt (t + 1) * 2;
				return new Quaternion ((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			if (r.x > u.y && r.x > f.z){
				s = (float)Math.Sqrt (1 + r.x - u.y - f.z) * 2;
				return new Quaternion (s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z){
				s = (float)Math.Sqrt (1 + u.y - r.x - f.z) * 2;
				return new Quaternion ((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			s = (float)Math.Sqrt (1 + f.z - r.x - u.y) * 2;
			return new Quaternion ((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
		}

		public static Quaternion FromToRotation (Vector3 from, Vector3 to){
			from = from.normalized;
			to = to.normalized;
			float d = Vector3.Dot (from, to);
			if (d < -0.99999f){
				Vector3 axis = Vector3.Cross (Vector3.right, from);
				if (axis.magnitude < 1e-3f) axis = Vector3.Cross (Vector3.up, from);
				return AngleAxis (180, axis);
			}
			Vector3 c = Vector3.Cross (from, to);
			return Normalize (new Quaternion (c.x, c.y, c.z, 1 + d));
		}

		public static Quaternion Inverse (Quaternion q){ return new Quaternion (-q.x, -q.y, -q.z, q.w); }

		static float Dot (Quaternion a, Quaternion b){ return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
		static Quaternion Normalize (Quaternion q){
			float m = (float)Math.Sqrt (Dot (q, q));
			return m < 1e-6f ? identity : new Quaternion (q.x / m, q.y / m, q.z / m, q.w / m);
		}

		// t clamped to 0..1, along the shorter way
		public static Quaternion Lerp (Quaternion a, Quaternion b, float t){
			t = Mathf.Clamp01 (t);
			float sb = Dot (a, b) < 0 ? -t : t, sa = 1 - t;
			return Normalize (new Quaternion (a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb));
		}

		public static Quaternion Slerp (Quaternion a, Quaternion b, float t){
			t = Mathf.Clamp01 (t);
			float d = Dot (a, b), sign = 1;
			if (d < 0){ d = -d; sign = -1; }
			if (d > 0.9995f) return Lerp (a, b, t);
			float th = (float)Math.Acos (d), s = (float)Math.Sin (th);
			float sa = (float)Math.Sin ((1 - t) * th) / s, sb = sign * (float)Math.Sin (t * th) / s;
			return new Quaternion (a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b){
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v){
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}
	}
}
