/*
 * Each physics step, pushes the squared velocity change since the previous step to collisionForce.
 * This happens on every step touching layer 18 and on the step after a contact begins.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
	public class MotorcycleCollision2DForce : MonoBehaviour {
		public readonly Subject<float> collisionForce = new Subject<float>();
		bool active;
		bool previousTouching = false;
		Vector2 previousVelocity;
		Rigidbody2D body;

		void Start() {
			body = GetComponent<Rigidbody2D>();
		}

		public void FixedUpdate() {
			var velocity = body.velocity;
			var touching = body.IsTouchingLayers(1 << Layer.TERRAIN);
			if (active | touching) {
				active = false;
				var delta = velocity - previousVelocity;
				// For example, velocity going from (3,-8) to (3,-2) gives energy 36.
				var energy = delta.sqrMagnitude;
				collisionForce.push(energy);
			}
			if (previousTouching == false && touching == true) {
				active = true;
			}
			previousTouching = touching;
			previousVelocity = velocity;
		}
	}
}
