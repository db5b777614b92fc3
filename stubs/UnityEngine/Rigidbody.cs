// Stand-in for UnityEngine's Rigidbody: Physics.Simulate moves it by its velocities; forces and torques change them at the next step;
// made kinematic, it is posed by the game, its suspension at rest on it.
namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;	// angular in radians per second
		public float mass = 1;
		public float drag;	// kept only
		public Vector3 centerOfMass;	// local
		public bool isKinematic { get { return kinematic; } set { if (value && !kinematic) Physics.Rest (this); kinematic = value; } }
		bool kinematic;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		internal Vector3 dv, dw;	// waiting for the next step

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		internal Vector3 worldCenterOfMass { get { return transform.TransformPoint (centerOfMass); } }

		public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force){ dv += Change (force, mode); }
		public void AddTorque (Vector3 torque, ForceMode mode = ForceMode.Force){ dw += Change (torque, mode); }
		public void AddRelativeTorque (Vector3 torque, ForceMode mode){ AddTorque (transform.TransformDirection (torque), mode); }
		public void AddRelativeTorque (float x, float y, float z, ForceMode mode){ AddRelativeTorque (new Vector3 (x, y, z), mode); }

		public void AddForceAtPosition (Vector3 force, Vector3 position, ForceMode mode){
			AddForce (force, mode);
			AddTorque (Vector3.Cross (position - worldCenterOfMass, force), mode);
		}

		public Vector3 GetPointVelocity (Vector3 worldPoint){
			return velocity + Vector3.Cross (angularVelocity, worldPoint - worldCenterOfMass);
		}

		// torques act like forces on the mass: there is no inertia tensor
		Vector3 Change (Vector3 f, ForceMode mode){
			return mode == ForceMode.Impulse ? f / mass : f / mass * Time.fixedDeltaTime;
		}
	}
}
