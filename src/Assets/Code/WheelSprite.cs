/*
 * Keeps a wheel sprite on its physics wheel. init records the sprite's start position and its
 * offset from the wheel relative to the body. onLateUpdate copies the wheel's rotation and places
 * the sprite at the wheel's body-local offset plus that difference, kept within maxWheelDist of
 * the start, or pinned to the start when locked.
 */
using UnityEngine;

namespace Assets.Code
{
	public class WheelSprite : MonoBehaviour {
		protected Rigidbody2D carWheel;
		protected Vector3 spriteToRealDiff;
		protected const float maxWheelDist = 0.8f;
		protected Vector3 initialPos;
		protected Vector3 initialPhysicsPos;
		protected BaseCar car;

		public virtual void init(Rigidbody2D carWheel, BaseCar car) {
			this.carWheel = carWheel;
			this.car = car;
			initialPos = transform.localPosition;
			initialPhysicsPos = car.body.transform.worldToLocalMatrix.MultiplyVector(currentWheelRelativePos());
			spriteToRealDiff = transform.localPosition - initialPhysicsPos;
		}

		public virtual void rotateWheelsInMenu(float ammount) {
			transform.Rotate(new Vector3(0, 0, ammount));
		}

		protected Vector3 currentWheelRelativePos() {
			return carWheel.transform.position - car.body.transform.position;
		}

		public virtual void onLateUpdate(bool wheelPositionsLocked) {
			transform.localRotation = carWheel.transform.localRotation;

			// MultiplyVector ignores translation, so the world offset from body to wheel is turned
			// into body-local axes only.
			var localWheelPos = car.body.transform.worldToLocalMatrix.MultiplyVector(currentWheelRelativePos());
			transform.localPosition = spriteToRealDiff + localWheelPos;
			// Example: an offset of 1.0 from the start is cut to 0.8, and locking cuts it to 0,
			// keeping the sprite at initialPos.
			transform.localPosition = initialPos + Vector3.ClampMagnitude(transform.localPosition - initialPos, wheelPositionsLocked ? 0 : maxWheelDist);
		}
	}
}
