/*
 * Each frame, copies the chosen axes of the main camera's position, and optionally its rotation,
 * onto this object.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class FollowCamera : MonoBehaviour {
		Transform cameraTransform;
		public bool x;
		public bool y;
		public bool z;
		public bool rotation;

		void Update () {
			// The camera is found lazily and cached; until a main camera exists, nothing moves.
			if (cameraTransform == null) {
				if (Camera.main == null) return;
				cameraTransform = Camera.main.transform;
			}

			Vector3 position = transform.position;
			Vector3 cameraPosition = cameraTransform.position;

			if (x) position.x = cameraPosition.x;
			if (y) position.y = cameraPosition.y;
			if (z) position.z = cameraPosition.z;

			transform.position = position;
			if (rotation) {
				transform.rotation = cameraTransform.rotation;
			}
		}
	}
}
