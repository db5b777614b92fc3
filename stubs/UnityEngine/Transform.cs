// Stand-in for UnityEngine's Transform: the hierarchy with local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal Transform p;
		internal List<Transform> kids = new List<Transform> ();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		// keeps the world pose, as Unity 3.x does
		public Transform parent {
			get { return p; }
			set {
				if ((object)value == p) return;
				Vector3 pos = position, sc = lossyScale;
				Quaternion rot = rotation;
				if (p != null) p.kids.Remove (this);
				p = value;
				if (value != null) value.kids.Add (this);
				position = pos;
				rotation = rot;
				localScale = value != null ? Div (sc, value.lossyScale) : sc;
			}
		}
		internal Transform Root { get { return p != null ? p.Root : this; } }
		public int childCount { get { return kids.Count; } }
		/// <summary>
		/// An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException in this
		/// stub, where Unity throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild (int index){ return kids[index]; }

		// a path of child names, "a/b"
		public Transform Find (string name){
			Transform t = this;
			foreach (string s in name.Split ('/')){
				Transform f = null;
				foreach (Transform k in t.kids) if (k.name == s){ f = k; break; }
				if (f == null) return null;
				t = f;
			}
			return t;
		}
		public Transform FindChild (string name){ return Find (name); }

		public Vector3 position {
			get { return p != null ? p.TransformPoint (localPosition) : localPosition; }
			set { localPosition = p != null ? p.InverseTransformPoint (value) : value; }
		}
		public Quaternion rotation {
			get { return p != null ? p.rotation * localRotation : localRotation; }
			set { localRotation = p != null ? Quaternion.Inverse (p.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler (value); } }
		public Vector3 lossyScale { get { return p != null ? Mul (p.lossyScale, localScale) : localScale; } }
		// from the world pose and lossy scale (exact unless scaled parents are turned)
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS (position, rotation, lossyScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation (value, Vector3.up); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation (Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint (Vector3 v){
			v = localPosition + localRotation * Mul (localScale, v);
			return p != null ? p.TransformPoint (v) : v;
		}
		public Vector3 InverseTransformPoint (Vector3 v){
			if (p != null) v = p.InverseTransformPoint (v);
			return Div (Quaternion.Inverse (localRotation) * (v - localPosition), localScale);
		}
		public Vector3 TransformDirection (Vector3 v){ return rotation * v; }
		public Vector3 InverseTransformDirection (Vector3 v){ return Quaternion.Inverse (rotation) * v; }

		// degrees, around a world axis through point
		public void RotateAround (Vector3 point, Vector3 axis, float angle){
			Quaternion q = Quaternion.AngleAxis (angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		// radians, around a world axis through the position
		public void RotateAround (Vector3 axis, float angle){ rotation = Quaternion.AngleAxis (angle * Mathf.Rad2Deg, axis) * rotation; }
		// radians, around a local axis
		public void RotateAroundLocal (Vector3 axis, float angle){ localRotation = localRotation * Quaternion.AngleAxis (angle * Mathf.Rad2Deg, axis); }

		public void LookAt (Vector3 worldPosition){ LookAt (worldPosition, Vector3.up); }
		public void LookAt (Vector3 worldPosition, Vector3 worldUp){
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation (d, worldUp);
		}

		static Vector3 Mul (Vector3 a, Vector3 b){ return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Div (Vector3 a, Vector3 b){ return new Vector3 (SafeDiv (a.x, b.x), SafeDiv (a.y, b.y), SafeDiv (a.z, b.z)); }
		static float SafeDiv (float a, float b){ return b == 0 ? 0 : a / b; }
	}
}
