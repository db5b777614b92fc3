// Stand-in for UnityEngine's Matrix4x4: a 4x4 transform matrix (mRowColumn; the bottom row is 0 0 0 m33), for CombineInstance and Transform.localToWorldMatrix.
namespace UnityEngine {
	public struct Matrix4x4 {
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m33;

		public static Matrix4x4 identity { get { return TRS (Vector3.zero, Quaternion.identity, Vector3.one); } }

		// translation, rotation and scale: columns are the scaled, turned axes, then the position
		public static Matrix4x4 TRS (Vector3 pos, Quaternion q, Vector3 s){
			Vector3 x = q * Vector3.right * s.x, y = q * Vector3.up * s.y, z = q * Vector3.forward * s.z;
			return new Matrix4x4 {
				m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z,
				m02 = z.x, m12 = z.y, m22 = z.z, m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1 };
		}
	}
}
