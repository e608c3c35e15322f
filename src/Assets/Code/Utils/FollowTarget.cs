/*
 * Copies the selected position axes, and optionally the rotation, of a target onto this object, in
 * FixedUpdate or Update as type selects.
 */
using AdvancedInspector;
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Utils {
	[AdvancedInspector(true)]
	public class FollowTarget : MonoBehaviour {
		public enum TargetType { TRANSFORM, PLAYER_CAR }
		public TargetType targetType = TargetType.TRANSFORM;

		/// <summary>
		/// Lets the inspector show the target field only in TRANSFORM mode.
		/// </summary>
		bool targetIsTransform { get { return targetType == TargetType.TRANSFORM; } }

		[Inspect("targetIsTransform"), Expandable(false)]
		public Transform target;
		public UpdateType type = UpdateType.FIXED_UPDATE;
		public bool x;
		public bool y;
		public bool z;
		public bool rotation;

		public enum UpdateType { FIXED_UPDATE, UPDATE }

		void follow() {
			// Unity treats destroyed objects as false here, so in PLAYER_CAR mode a lost target is
			// looked up again from the play screen's current car.
			if (!target) {
				if (targetType == TargetType.PLAYER_CAR) {
					BaseCar car = PlayScreen.instance.car;
					if (car) {
						target = car.body.transform;
					}
				}
				if (!target) return;
			}

			Vector3 position = transform.position;
			Vector3 targetPosition = target.position;

			if (x) position.x = targetPosition.x;
			if (y) position.y = targetPosition.y;
			if (z) position.z = targetPosition.z;

			transform.position = position;
			if (rotation) {
				transform.rotation = target.rotation;
			}
		}

		void FixedUpdate() {
			if (type == UpdateType.FIXED_UPDATE) {
				follow();
			}
		}

		void Update() {
			if (type == UpdateType.UPDATE) {
				follow();
			}
		}
	}
}
