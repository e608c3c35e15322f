/*
 * On each contact with layer 18, waits delay seconds of fixed updates, then shows smoke at the
 * object's position and destroys it.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
	class DestroyOnCollisionWithGround : MonoBehaviour {
		public float delay = 1;

		void OnCollisionEnter2D(Collision2D collision) {
			if(collision.gameObject.layer == Layer.TERRAIN)
				ASync.WithDelayFixedUpdate(
					gameObject, delay,
					() => {
						WaterSplash.smoke(transform.position);
						Destroy(gameObject);
					}
				);
		}
	}
}
