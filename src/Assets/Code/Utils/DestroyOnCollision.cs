/*
 * On the first contact with a layer in mask, waits delay seconds of fixed updates and then does
 * several things. It emits pooled particles, destroys the object, pushes nearby bodies away and
 * optionally spawns a replacement that inherits its sprite material.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
	public class DestroyOnCollision : MonoBehaviour {
		public PooledParticles particlesPrefab;
		public GameObject instantiatePrefabOnDestoy;
		public bool doNotTransferMaterial;
		public float explosionStrength;
		public float explosionDistance;
		public float delay = 1;
		public LayerMask mask = 1 << Layer.TERRAIN;
		bool exploded;

		void OnEnable() {
		}

		void OnCollisionEnter2D(Collision2D collision) {
			if (!enabled) return;
			// Tests the contact layer's bit against the mask; layer 18 is bit 1 << 18, which the
			// default mask has set.
			if (((1 << collision.gameObject.layer) & mask) != 0) {
				if(exploded) return;
				// Set before scheduling, so further contacts during the delay schedule nothing.
				exploded = true;

				ASync.WithDelayFixedUpdate(
					gameObject, delay,
					() => {
						if (particlesPrefab) {
							particlesPrefab.emit(transform.position, transform.rotation);
						}
						// Destroy completes at the end of the frame, so the lines below can still
						// read transform and gameObject.
						Destroy(gameObject);
						explode();
						if (instantiatePrefabOnDestoy != null) {
							GameObject instantiatedPrefab = Instantiate(instantiatePrefabOnDestoy, transform.position, transform.rotation);
							if(!doNotTransferMaterial) transferMaterial(gameObject, instantiatedPrefab);
						}
					}
				);
			}
		}

		static void transferMaterial(GameObject thiz, GameObject that) {
			if(thiz == null || that == null) return;
			SpriteRenderer thizRenderer = thiz.GetComponent<SpriteRenderer>();
			SpriteRenderer thatRenderer = that.GetComponent<SpriteRenderer>();
			if(thizRenderer == null || thatRenderer == null) return;
			thatRenderer.sharedMaterial = thizRenderer.sharedMaterial;
		}

		void explode() {
			const int raycastCount = 15;
			if(explosionStrength < 0.0001f) return;
			Vector2 src = transform.position;
			float distance = explosionDistance;
			for(int i = 0; i < raycastCount; i++) {
				float angle = Mathf.PI*2*i/raycastCount;
				Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
				var hit = Physics2D.Raycast(src, direction, distance);
				if(hit.rigidbody != null && !hit.rigidbody.isKinematic) {
					float hitDistance = hit.distance;
					// Force falls off linearly with hit distance and is shared across the 15 rays.
					// For example, distance 10, strength 30 and a hit at 4 give 6/10*30/15 = 1.2.
					float forceCoefficient = ((distance - hitDistance)/distance)*explosionStrength/raycastCount;
					hit.rigidbody.AddForceAtPosition(direction*forceCoefficient, hit.point, ForceMode2D.Impulse);
				}
			}
		}
	}
}
