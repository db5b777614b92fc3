// Stand-in for UnityEngine's physics: bodies move by their velocities, overlapping colliders send contacts and triggers, rays hit boxes and spheres.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force, Impulse }
	public enum CollisionDetectionMode { Discrete, Continuous }
	public enum RigidbodyInterpolation { Extrapolate }

	public struct RaycastHit { public Vector3 point, normal; public float distance; }
	public struct ContactPoint { public Vector3 point, normal; }

	// what a collider's GameObject is told about the other side; the normal points from the other side towards it
	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3 (0, -9.81f, 0);	// kept only: no gravity here
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask){
			hitInfo = new RaycastHit ();
			bool any = false;
			foreach (Collider c in Live ()){
				RaycastHit h;
				if ((layerMask & 1 << c.gameObject.layer) != 0 && Cast (c, origin, direction.normalized, distance, out h)){
					hitInfo = h;
					distance = h.distance;
					any = true;
				}
			}
			return any;
		}

		// one fixed step, called by the frame loop after FixedUpdate
		internal static void Simulate (float dt){
			List<Rigidbody> bodies = new List<Rigidbody> ();
			foreach (Object o in Object.FindObjectsOfType (typeof (Rigidbody)))
				bodies.Add ((Rigidbody)o);
			// each body moves from its own pose before the step; parents are set first, so a child keeps its own motion
			bodies.Sort ((a, b) => Depth (a.transform) - Depth (b.transform));
			Vector3[] pos = new Vector3 [bodies.Count];
			Quaternion[] rot = new Quaternion [bodies.Count];
			for (int i = 0; i < bodies.Count; i++){
				Rigidbody b = bodies [i];
				if (!b.isKinematic){
					b.velocity += b.dv;
					b.angularVelocity += b.dw;
				}
				b.dv = b.dw = Vector3.zero;
				Vector3 com = b.worldCenterOfMass, w = b.angularVelocity;
				Quaternion turn = Quaternion.AngleAxis (w.magnitude * dt * Mathf.Rad2Deg, w);
				pos [i] = com + b.velocity * dt + turn * (b.position - com);
				rot [i] = turn * b.rotation;
			}
			for (int i = 0; i < bodies.Count; i++)
				if (!bodies [i].isKinematic){
					bodies [i].position = pos [i];
					bodies [i].rotation = rot [i];
				}

			List<Collider> cols = Live ();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++){
					Collider a = cols [i], b = cols [j];
					Rigidbody ra = a.body, rb = b.body;
					bool trigger = a.isTrigger || b.isTrigger;
					Vector3 n, p;
					if (ra == rb || !trigger && !Moving (ra) && !Moving (rb) || !Overlap (a, b, out n, out p)) continue;
					bool was = touching.Contains ((a, b)) || touching.Contains ((b, a));
					now.Add ((a, b));
					if (trigger){
						if (was) continue;
						Send (a, "OnTriggerEnter", b);
						Send (b, "OnTriggerEnter", a);
					} else {
						string m = was ? "OnCollisionStay" : "OnCollisionEnter";
						Send (a, m, Hit (b, p, n));
						Send (b, m, Hit (a, p, -n));
					}
				}
			touching = now;
		}

		static int Depth (Transform t){ int d = 0; for (; t.parent != null; t = t.parent) d++; return d; }
		static bool Moving (Rigidbody r){ return r != null && !r.isKinematic; }

		static List<Collider> Live (){
			List<Collider> list = new List<Collider> ();
			foreach (Object o in Object.FindObjectsOfType (typeof (Collider))){
				Collider c = (Collider)o;
				if (c.enabled && c.Shape () != null) list.Add (c);
			}
			return list;
		}

		static Collision Hit (Collider other, Vector3 point, Vector3 normal){
			Collision c = new Collision ();
			c.gameObject = other.gameObject;
			c.contacts = new ContactPoint[] { new ContactPoint { point = point, normal = normal } };
			return c;
		}

		// to the collider's GameObject, and to its body's if that is another
		static void Send (Collider c, string message, object arg){
			c.gameObject.SendMessage (message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = c.body;
			if (r != null && r.gameObject != c.gameObject) r.gameObject.SendMessage (message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// n points from b towards a; p is on the box for a sphere and a box, between the two otherwise
		static bool Overlap (Collider a, Collider b, out Vector3 n, out Vector3 p){
			Shape sa = a.Shape (), sb = b.Shape ();
			n = p = Vector3.zero;
			if (sa.radius > 0 && sb.radius > 0){
				Vector3 d = sa.center - sb.center;
				if (d.magnitude >= sa.radius + sb.radius) return false;
				n = d.magnitude > 1e-6f ? d.normalized : Vector3.up;
				p = sb.center + n * sb.radius;
				return true;
			}
			if (sa.radius > 0) return SphereBox (sa.center, sa.radius, sb, out n, out p);
			if (sb.radius > 0){
				bool hit = SphereBox (sb.center, sb.radius, sa, out n, out p);
				n = -n;
				return hit;
			}
			// boxes: separating axis test over the 15 axes, the least overlap gives the normal
			Vector3 dc = sa.center - sb.center;
			float best = float.MaxValue;
			for (int k = 0; k < 15; k++){
				Vector3 l = k < 3 ? sa.axes [k] : k < 6 ? sb.axes [k - 3] : Vector3.Cross (sa.axes [(k - 6) / 3], sb.axes [(k - 6) % 3]);
				if (l.magnitude < 1e-4f) continue;
				l = l.normalized;
				float o = sa.Extent (l) + sb.Extent (l) - Math.Abs (Vector3.Dot (dc, l));
				if (o <= 0) return false;
				if (o < best){
					best = o;
					n = Vector3.Dot (dc, l) < 0 ? -l : l;
				}
			}
			p = (sb.Closest (sa.center) + sa.Closest (sb.center)) * 0.5f;
			return true;
		}

		// n points from the box towards the sphere, p is on the box
		static bool SphereBox (Vector3 c, float r, Shape box, out Vector3 n, out Vector3 p){
			p = box.Closest (c);
			Vector3 d = c - p;
			n = Vector3.zero;
			if (d.magnitude >= r) return false;
			if (d.magnitude > 1e-6f){
				n = d.normalized;
				return true;
			}
			float least = float.MaxValue;	// centre inside: out through the nearest face
			for (int k = 0; k < 3; k++){
				float s = Vector3.Dot (c - box.center, box.axes [k]);
				if (box.half [k] - Math.Abs (s) < least){
					least = box.half [k] - Math.Abs (s);
					n = s < 0 ? -box.axes [k] : box.axes [k];
				}
			}
			return true;
		}

		// a ray from outside the shape, dir of unit length
		internal static bool Cast (Collider col, Vector3 o, Vector3 dir, float max, out RaycastHit hit){
			hit = new RaycastHit ();
			Shape s = col.Shape ();
			if (s == null) return false;
			float t;
			if (s.radius > 0){
				Vector3 m = o - s.center;
				float b = Vector3.Dot (m, dir), c = Vector3.Dot (m, m) - s.radius * s.radius, disc = b * b - c;
				if (c <= 0 || b > 0 || disc < 0) return false;
				t = -b - (float)Math.Sqrt (disc);
				hit.normal = (o + dir * t - s.center).normalized;
			} else {
				float tmin = float.MinValue, tmax = float.MaxValue;
				for (int k = 0; k < 3; k++){
					float lo = Vector3.Dot (o - s.center, s.axes [k]), ld = Vector3.Dot (dir, s.axes [k]);
					if (Math.Abs (ld) < 1e-8f){
						if (Math.Abs (lo) > s.half [k]) return false;
						continue;
					}
					float t1 = (-s.half [k] * Math.Sign (ld) - lo) / ld, t2 = (s.half [k] * Math.Sign (ld) - lo) / ld;
					if (t1 > tmin){
						tmin = t1;
						hit.normal = ld > 0 ? -s.axes [k] : s.axes [k];
					}
					tmax = Math.Min (tmax, t2);
				}
				if (tmin > tmax || tmin < 0) return false;
				t = tmin;
			}
			if (t > max) return false;
			hit.distance = t;
			hit.point = o + dir * t;
			return true;
		}
	}
}
