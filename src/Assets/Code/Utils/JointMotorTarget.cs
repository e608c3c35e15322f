/*
 * Each physics step, sets the hinge motor speed to turn the joint toward targetAngle. It runs at
 * maxSpeed when far off and slows linearly within lerpThreshold degrees.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	[RequireComponent(typeof(HingeJoint2D))]
	public class JointMotorTarget : MonoBehaviour {
		public float targetAngle = 0;
		public HingeJoint2D joint;
		public float maxSpeed = 50;
		public float lerpThreshold = 20;

		public void Start() {
			if (joint == null) joint = GetComponent<HingeJoint2D>();
			joint.useMotor = true;
		}

		public void FixedUpdate() {
			float delta = joint.jointAngle - targetAngle;
			// For example, a threshold of 20 with the joint 10 degrees past the target gives a
			// speed of -0.5*maxSpeed.
			float lerp = Mathf.Clamp01(Mathf.Abs(delta)/lerpThreshold);
			if(delta > 0) lerp = -lerp;
			var motor = joint.motor;
			motor.motorSpeed = lerp*maxSpeed;
			joint.motor = motor;
		}
	}
}
