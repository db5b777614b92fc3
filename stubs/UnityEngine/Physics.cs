// Stand-in for UnityEngine's physics: bodies move by their velocities, joints hold bodies together, run their
// Velocity drives and give where the ground presses (suspension), the ground holds what stands on it, overlapping
// colliders send contacts and triggers, rays hit boxes and spheres.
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
		static Dictionary<Rigidbody, List<Vector3>> ground = new Dictionary<Rigidbody, List<Vector3>> ();
		const float Skin = 0.01f;	// shapes this near touch, as PhysX's contact offset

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
			Standing ();
			Vector3[] pos = new Vector3 [bodies.Count];
			Quaternion[] rot = new Quaternion [bodies.Count], before = new Quaternion [bodies.Count];
			for (int i = 0; i < bodies.Count; i++){
				Rigidbody b = bodies [i];
				Joint j = Held (b);
				if (j != null && !j.placed){
					j.place = j.connectedBody.transform.InverseTransformPoint (b.position);
					j.rest = Quaternion.Inverse (j.connectedBody.rotation) * b.rotation;
					j.placed = true;
				}
				Measure (b);
				if (!b.isKinematic){
					b.velocity += b.dv;
					b.angularVelocity += b.dw;
					Drive (b);
					Ground (b);
				}
				b.dv = b.dw = Vector3.zero;
				Vector3 com = b.worldCenterOfMass, w = b.angularVelocity;
				Quaternion turn = Quaternion.AngleAxis (w.magnitude * dt * Mathf.Rad2Deg, w);
				pos [i] = com + b.velocity * dt + turn * (b.position - com);
				rot [i] = turn * b.rotation;
				before [i] = b.rotation;
			}
			for (int i = 0; i < bodies.Count; i++)
				if (!bodies [i].isKinematic && Held (bodies [i]) == null){
					bodies [i].position = pos [i];
					bodies [i].rotation = rot [i];
				}
			foreach (Rigidbody b in bodies)
				Spring (b, dt);
			// then each body held by a joint, at its place on the body it is joined to, which carries its turn; once more
			// or twice when the ground moved a free body past a joint's limit
			bool again = true;
			for (int pass = 0; again && pass < 3; pass++){
				again = false;
				for (int i = 0; i < bodies.Count; i++){
					Rigidbody b = bodies [i];
					Joint j = Held (b);
					if (b.isKinematic || j == null) continue;
					Rigidbody c = j.connectedBody;
					int k = bodies.IndexOf (c);
					b.rotation = c.rotation * Quaternion.Inverse (k < 0 ? c.rotation : before [k]) * rot [i];
					b.position = c.transform.TransformPoint (j.place);
					again |= Give (b, bodies);
					b.velocity = c.GetPointVelocity (b.position);
				}
			}

			List<Collider> cols = Live ();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++){
					Collider a = cols [i], b = cols [j];
					Rigidbody ra = a.body, rb = b.body;
					bool trigger = a.isTrigger || b.isTrigger;
					Vector3 n, p;
					if (Group (ra) == Group (rb) || !trigger && !Moving (ra) && !Moving (rb) || !Overlap (a, b, out n, out p)) continue;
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

		// the joint that holds a body to another
		static Joint Held (Rigidbody r){
			Joint j = r.GetComponent<Joint> ();
			return j != null && j.connectedBody != null ? j : null;
		}

		// bodies joined by joints, and a body in another's hierarchy (the rider while he is on the bike), are one: they don't touch
		static Transform Group (Rigidbody r){ return r != null ? Top (r).transform.Root : null; }

		// the free body that a body's joints lead to
		static Rigidbody Top (Rigidbody r){
			for (Joint j = Held (r); j != null; j = Held (r)) r = j.connectedBody;
			return r;
		}

		// a joint that gives: its body slides along the axis if its xMotion isn't Locked, else turns about it (at the body's
		// position) if its angularXMotion isn't Locked
		static ConfigurableJoint Gives (Rigidbody b){
			ConfigurableJoint j = Held (b) as ConfigurableJoint;
			return j != null && !b.isKinematic && (Slides (j) || j.angularXMotion != ConfigurableJointMotion.Locked) ? j : null;
		}

		static bool Slides (ConfigurableJoint j){ return j.xMotion != ConfigurableJointMotion.Locked; }

		static float Limit (ConfigurableJoint j, float give){
			if (Slides (j)) return Mathf.Clamp (give, -j.linearLimit.limit, j.linearLimit.limit);
			return Mathf.Clamp (give, j.lowAngularXLimit.limit * Mathf.Deg2Rad, j.highAngularXLimit.limit * Mathf.Deg2Rad);
		}

		// a body made kinematic is posed by the game, not the physics: the joints on it that give go back to rest at once, with
		// the bodies under them (no gravity here to settle them when the game sets it down)
		internal static void Rest (Rigidbody r){
			foreach (Object o in Object.FindObjectsOfType (typeof (Rigidbody))){
				ConfigurableJoint j = Gives ((Rigidbody)o);
				if (j == null || j.connectedBody != r || !j.placed) continue;
				j.give = j.speed = 0;
				Pose ((Rigidbody)o, j);
			}
		}

		// how far a joint has given: its body's pose against its place and turn on the body it is joined to
		static void Measure (Rigidbody b){
			ConfigurableJoint j = Gives (b);
			if (j == null) return;
			Transform c = j.connectedBody.transform;
			Quaternion q = Quaternion.Inverse (c.rotation * j.rest) * b.rotation;
			if (Slides (j)) j.give = Vector3.Dot (c.InverseTransformPoint (b.position) - j.place, j.rest * j.axis.normalized);
			else j.give = 2 * (float)Math.Atan2 (Vector3.Dot (new Vector3 (q.x, q.y, q.z), j.axis.normalized) * Math.Sign (q.w), Math.Abs (q.w));
		}

		// the drive's spring and damper pull a joint that gave back; while the ground presses on the body under it, that
		// body stays and the free body its joints lead to moves instead
		static void Spring (Rigidbody b, float dt){
			ConfigurableJoint j = Gives (b);
			if (j == null) return;
			JointDrive d = Slides (j) ? j.xDrive : j.angularXDrive;
			j.speed -= (d.positionSpring * j.give + d.positionDamper * j.speed) / b.mass * dt;
			float step = Limit (j, j.give + j.speed * dt) - j.give;
			j.give += step;
			if (j.pressed) Move (b, j, -step);
		}

		// the free body a joint leads to, moved by a give of the joint's (about it, or along it)
		static void Move (Rigidbody b, ConfigurableJoint j, float give){
			Rigidbody top = Top (b);
			if (top.isKinematic) return;
			Vector3 a = b.transform.TransformDirection (j.axis).normalized;
			Quaternion r = Quaternion.AngleAxis (Slides (j) ? 0 : give * Mathf.Rad2Deg, a);
			top.position = b.position + r * (top.position - b.position) + (Slides (j) ? a * give : Vector3.zero);
			top.rotation = r * top.rotation;
		}

		// a body on its joint takes the joint's give. Where the ground presses into a body under it, the joint gives at
		// once; past its limit the free body it leads to moves by the rest (then true: all are placed again)
		static bool Give (Rigidbody b, List<Rigidbody> bodies){
			ConfigurableJoint j = Gives (b);
			if (j == null) return false;
			Pose (b, j);
			j.pressed = false;
			foreach (Rigidbody h in bodies){
				Joint hj = Held (h);
				Vector3 n;
				if (hj == null || hj.connectedBody != b) continue;
				h.position = b.transform.TransformPoint (hj.place);
				float depth = Press (h, out n);
				j.pressed |= depth > -Skin;
				if (depth < 1e-4f) continue;	// rounding
				float want = j.give + Need (j, b.transform.TransformDirection (j.axis).normalized, h.position - b.position, n, depth);
				j.give = Limit (j, want);
				j.speed = 0;
				Pose (b, j);
				if (Math.Abs (want - j.give) < 1e-4f) continue;
				Move (b, j, want - j.give);
				return true;
			}
			return false;
		}

		// on the body it is joined to, turned or slid by its give
		static void Pose (Rigidbody b, ConfigurableJoint j){
			Transform c = j.connectedBody.transform;
			b.rotation = c.rotation * j.rest * Quaternion.AngleAxis (Slides (j) ? 0 : j.give * Mathf.Rad2Deg, j.axis);
			b.position = c.TransformPoint (j.place) + (Slides (j) ? b.transform.TransformDirection (j.axis).normalized * j.give : Vector3.zero);
		}

		// how far a joint must give to lift the body under it (at r from the joint's body) by depth along n: along the axis,
		// or about it, as far as that lifts it
		static float Need (ConfigurableJoint j, Vector3 a, Vector3 r, Vector3 n, float depth){
			if (Slides (j)) return Math.Abs (Vector3.Dot (a, n)) < 1e-3f ? 0 : depth / Vector3.Dot (a, n);
			float low = Vector3.Dot (n, r), side = Vector3.Dot (n, Vector3.Cross (a, r)), most = (float)Math.Atan2 (side, low);
			return most - Math.Sign (most) * (float)Math.Acos (Math.Min (1, (low + depth) / Math.Sqrt (low * low + side * side)));
		}

		// how deep the ground (static boxes) presses into a body's sphere, from n; -1 when none is near
		static float Press (Rigidbody h, out Vector3 n){
			float most = -1;
			n = Vector3.up;
			SphereCollider s = h.GetComponent<SphereCollider> ();
			if (s == null || !s.enabled) return most;
			Shape sh = s.Shape ();
			foreach (Collider g in Live ()){
				Vector3 gn, p;
				if (g.body != null || g.isTrigger || g.Shape ().radius > 0 || !SphereBox (sh.center, sh.radius, g.Shape (), out gn, out p)) continue;
				float d = sh.radius - Vector3.Dot (sh.center - p, gn);
				if (d > most){
					most = d;
					n = gn;
				}
			}
			return most;
		}

		// a Velocity drive turns its body about the joint's axis towards the target, by at most maximumForce / mass a step
		static void Drive (Rigidbody b){
			ConfigurableJoint j = b.GetComponent<ConfigurableJoint> ();
			if (j == null || j.angularXDrive.mode != JointDriveMode.Velocity) return;
			Vector3 a = b.transform.TransformDirection (j.axis).normalized;
			float w = Vector3.Dot (b.angularVelocity, a);
			b.angularVelocity += a * (Mathf.MoveTowards (w, j.targetAngularVelocity.x, j.angularXDrive.maximumForce / b.mass) - w);
		}

		// a free body whose colliders (its joined bodies' too) touch static ones (the ground): it moves no further into
		// them, and standing on two or more it doesn't turn
		static void Ground (Rigidbody b){
			List<Vector3> normals;
			if (!ground.TryGetValue (b, out normals)) return;
			foreach (Vector3 n in normals)
				b.velocity -= n * Math.Min (0, Vector3.Dot (b.velocity, n));
			if (normals.Count > 1) b.angularVelocity = Vector3.zero;
		}

		// the ground under each free body before it moves: the normals of the static colliders its (joined) colliders touch
		static void Standing (){
			ground.Clear ();
			List<Collider> cols = Live ();
			foreach (Collider a in cols)
				foreach (Collider g in cols){
					Vector3 n, p;
					if (!Moving (a.body) || Moving (g.body) || a.isTrigger || g.isTrigger || Group (a.body) == Group (g.body) || !Overlap (a, g, out n, out p)) continue;
					Rigidbody r = Top (a.body);
					if (!ground.ContainsKey (r)) ground [r] = new List<Vector3> ();
					ground [r].Add (n);
				}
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
				if (d.magnitude >= sa.radius + sb.radius + Skin) return false;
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
				if (o <= -Skin) return false;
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
			if (d.magnitude >= r + Skin) return false;
			if (d.magnitude > 1e-3f){
				n = d.normalized;
				return true;
			}
			float least = float.MaxValue;	// centre inside (or within a millimetre, as far boxes round): out through the nearest face
			for (int k = 0; k < 3; k++){
				float s = Vector3.Dot (c - box.center, box.axes [k]);
				if (box.half [k] - Math.Abs (s) < least){
					least = box.half [k] - Math.Abs (s);
					n = s < 0 ? -box.axes [k] : box.axes [k];
				}
			}
			p = c + n * least;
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
