/*
 * Each frame, shifts this object's local x by the camera's horizontal travel times parallaxFactor.
 * For example, a factor of 0.5 and a camera move of 4 shift it by 2.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class Parallax : MonoBehaviour {
		public float parallaxFactor = 1;
		Transform cameraTransform;
		float prevX;

		void LateUpdate () {
			if (cameraTransform == null) {
				if (Camera.main == null) return;
				cameraTransform = Camera.main.transform;
				if (cameraTransform == null) {
					return;
				}
				// Seeding from the camera's current x keeps the first frame from jumping.
				prevX = cameraTransform.position.x;
			}
			float cameraX = cameraTransform.position.x;
			Vector3 position = transform.localPosition;
			position.x += (cameraX - prevX)*parallaxFactor;
			transform.localPosition = position;
			prevX = cameraX;
		}
	}
}
