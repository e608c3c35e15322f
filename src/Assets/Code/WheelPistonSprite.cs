/*
 * A wheel sprite that slides only along the line from its start position toward anchor. It follows
 * the physics wheel's offset from its start, projected onto that line, and never rotates.
 */
using UnityEngine;

namespace Assets.Code
{
	public class WheelPistonSprite : WheelSprite  {
		public Transform anchor;

		private Vector3 direction;

		public override void init(Rigidbody2D carWheel, BaseCar car) {
			base.init(carWheel, car);
			direction = Vector3.Normalize(anchor.localPosition - initialPos);
		}

		public override void rotateWheelsInMenu(float ammount) {
		}

		public override void onLateUpdate(bool wheelPositionsLocked) {
			var worldToLocalCarMatrix = car.body.transform.worldToLocalMatrix;
			var localWheelPos = worldToLocalCarMatrix.MultiplyVector(currentWheelRelativePos());
			var relativeWheelPos = localWheelPos - initialPhysicsPos;
			// Example: a wheel moved (0.3, 0.4) in body space, with direction (0, 1), puts the
			// sprite 0.4 along that line from initialPos.
			float projectionDistance = Vector2.Dot(relativeWheelPos, direction);
			transform.localPosition = initialPos + direction * projectionDistance;
		}
	}
}
