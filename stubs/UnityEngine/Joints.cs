// Stand-in for UnityEngine's joints: they keep their settings only; the plain physics has no joints.
namespace UnityEngine {
	public enum JointDriveMode { None, Velocity }
	public enum ConfigurableJointMotion { Locked, Limited }
	public enum JointProjectionMode { PositionAndRotation }

	public struct JointDrive {
		public JointDriveMode mode;
		public float positionSpring, positionDamper, maximumForce;
	}

	public class Joint : Component {
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public float breakForce = float.PositiveInfinity;
	}

	public class HingeJoint : Joint {}

	public class ConfigurableJoint : Joint {
		public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion;
		public JointDrive xDrive, yDrive, zDrive, angularXDrive, slerpDrive;
		public JointProjectionMode projectionMode;
		public Vector3 targetPosition, targetAngularVelocity;
	}
}
