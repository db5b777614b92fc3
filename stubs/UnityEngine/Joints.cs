// Stand-in for UnityEngine's joints: Physics.Simulate holds a body at its place on its connectedBody, runs the
// Velocity drive of angularXDrive, and lets a ConfigurableJoint whose x or angular x motion isn't Locked give within
// its limit, sprung back by xDrive or angularXDrive (at rest at once when its connectedBody is made kinematic); the
// other settings are kept only.
namespace UnityEngine {
	public enum JointDriveMode { None, Velocity }
	public enum ConfigurableJointMotion { Locked, Limited }
	public enum JointProjectionMode { PositionAndRotation }

	public struct SoftJointLimit { public float limit; }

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
		internal Quaternion rest;	// and its turn
	}

	public class HingeJoint : Joint {}

	public class ConfigurableJoint : Joint {
		public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion;
		public JointDrive xDrive, yDrive, zDrive, angularXDrive, slerpDrive;
		public JointProjectionMode projectionMode;
		public SoftJointLimit linearLimit, lowAngularXLimit, highAngularXLimit;	// metres; degrees
		internal float give, speed;	// how far it gave (metres, radians; read from the poses each step), how fast
		internal bool pressed;	// the ground touched the body under it at the last step
		public Vector3 targetPosition, targetAngularVelocity;
	}
}
