// Stand-in for Unity's 2D physics as data holders: bodies keep velocities (forces change them, nothing moves
// by itself), colliders and joints keep their settings; contacts and triggers come from the host
// (EngineHost.collisionEnter/triggerEnter ...). Queries hit nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1 }
	public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

	public sealed class Rigidbody2D : Component
	{
		[field: SerializeField] public Vector2 velocity { get; set; }
		[field: SerializeField] public float angularVelocity { get; set; }
		[field: SerializeField] public bool isKinematic { get; set; }
		[field: SerializeField] public float mass { get; set; } = 1;
		[field: SerializeField] public Vector2 centerOfMass { get; set; }
		[field: SerializeField] public RigidbodyInterpolation2D interpolation { get; set; }
		[field: SerializeField] public CollisionDetectionMode2D collisionDetectionMode { get; set; }
		internal readonly HashSet<GameObject> touching = new HashSet<GameObject>();

		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation { get { return transform.eulerAngles.z; } set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }
		public Vector2 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		/// <summary>
		/// The move happens at once here; Unity applies MovePosition during the next physics step,
		/// with interpolation when set.
		/// </summary>
		public void MovePosition(Vector2 p) { position = p; }
		public void MoveRotation(float angle) { rotation = angle; }

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		/// <summary>
		/// The velocity changes as soon as the call runs, where Unity applies the force in the next
		/// physics step. A Force mode call changes velocity by force / mass * fixedDeltaTime, and
		/// an Impulse mode call by force / mass.
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode) { if (!isKinematic) velocity += force / mass * step(mode); }
		public void AddForceAtPosition(Vector2 force, Vector2 position) { AddForceAtPosition(force, position, ForceMode2D.Force); }
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode) {
			AddForce(force, mode);
			var r = position - worldCenterOfMass;
			AddTorque(r.x * force.y - r.y * force.x, mode);
		}
		public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
		public void AddTorque(float torque, ForceMode2D mode) { if (!isKinematic) angularVelocity += torque * step(mode) * Mathf.Rad2Deg; } // unit inertia
		static float step(ForceMode2D mode) { return mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime; }

		// Touching: the host's collisionEnter/Stay until its collisionExit.
		public bool IsTouchingLayers(int layerMask = -1) {
			foreach (var g in touching) if (g && (layerMask & (1 << g.layer)) != 0) return true;
			return false;
		}
	}

	public sealed class PhysicsMaterial2D : Object
	{
		public float bounciness { get; set; }
	}

	public class Collider2D : Behaviour
	{
		[field: SerializeField] public bool isTrigger { get; set; }
		[field: SerializeField] public PhysicsMaterial2D sharedMaterial { get; set; }
		public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }
	}
	public class Collider : Component { }

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Rigidbody2D rigidbody { get; internal set; }
		public GameObject gameObject { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public struct JointMotor2D
	{
		public float motorSpeed { get; set; }
		public float maxMotorTorque { get; set; }
	}

	public class Joint2D : Behaviour
	{
		[field: SerializeField] public Rigidbody2D connectedBody { get; set; }
		internal Rigidbody2D body { get { return GetComponent<Rigidbody2D>(); } }
		// Angle and angular speed of the connected body relative to this one.
		internal float relAngle { get { return (connectedBody ? connectedBody.rotation : 0) - (body ? body.rotation : 0); } }
		internal float relSpeed { get { return (connectedBody ? connectedBody.angularVelocity : 0) - (body ? body.angularVelocity : 0); } }
	}
	public class AnchoredJoint2D : Joint2D
	{
		[field: SerializeField] public Vector2 anchor { get; set; }
		[field: SerializeField] public Vector2 connectedAnchor { get; set; }
		[field: SerializeField] public bool autoConfigureConnectedAnchor { get; set; } = true;
		internal float distance {
			get { return connectedBody ? Vector2.Distance(transform.TransformPoint(anchor), connectedBody.transform.TransformPoint(connectedAnchor)) : 0; }
		}
	}
	public sealed class HingeJoint2D : AnchoredJoint2D
	{
		[field: SerializeField] public bool useMotor { get; set; }
		[field: SerializeField] public JointMotor2D motor { get; set; }
		public float jointAngle { get { return relAngle; } }
		public float jointSpeed { get { return relSpeed; } }
	}
	public sealed class WheelJoint2D : AnchoredJoint2D
	{
		[field: SerializeField] public bool useMotor { get; set; }
		[field: SerializeField] public JointMotor2D motor { get; set; }
		public float jointSpeed { get { return relSpeed; } }
	}
	public sealed class SliderJoint2D : AnchoredJoint2D
	{
		[field: SerializeField] public bool useMotor { get; set; }
		[field: SerializeField] public JointMotor2D motor { get; set; }
		/// <summary>
		/// This gives the unsigned distance between the two world anchors, where Unity's
		/// jointTranslation is signed and measured along the slider's axis.
		/// </summary>
		public float jointTranslation { get { return distance; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Rigidbody2D rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		public static bool queriesStartInColliders { get; set; } = true;
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D(); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return new RaycastHit2D(); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return null; }
	}
}
