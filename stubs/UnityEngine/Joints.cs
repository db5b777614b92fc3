// Stand-in for UnityEngine's joints: Physics.Simulate holds a body at its place on its connectedBody and runs the
// Velocity drive of angularXDrive; the other settings are kept only.
namespace UnityEngine {
	public enum JointDriveMode { None, Velocity }
	public enum ConfigurableJointMotion { Locked, Limited }
	public enum JointProjectionMode { PositionAndRotation }

	public struct JointDrive {
		public JointDriveMode mode;
		public float positionSpring, positionDamper, maximumForce;
	}

	public class Joint : Component {
		public Rigidbody connectedBody;	// none: joined to the world, which the plain physics leaves out
		public Vector3 anchor;
		public Vector3 axis = Vector3.right;	// joint space x, in the body's space
		public float breakForce = float.PositiveInfinity;
		internal bool placed;
		internal Vector3 place;	// the body's position on connectedBody, taken at the first step
	}

	public class HingeJoint : Joint {}

	public class ConfigurableJoint : Joint {
		public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion;
		public JointDrive xDrive, yDrive, zDrive, angularXDrive, slerpDrive;
		public JointProjectionMode projectionMode;
		public Vector3 targetPosition, targetAngularVelocity;
	}
}
