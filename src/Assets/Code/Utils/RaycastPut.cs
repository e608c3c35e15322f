/*
 * One frame after Start, casts a ray straight down from 4 units above the object and moves it to
 * the first collider hit, if any.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
	class RaycastPut : MonoBehaviour {
		void Start() {
			ASync.NextFrame(this, run);
		}

		void run() {
			var hit = Physics2D.Raycast(transform.position + Vector3.up*4, -Vector2.up);
			if (hit.collider != null) {
				transform.position = hit.point;
			}
		}
	}
}
