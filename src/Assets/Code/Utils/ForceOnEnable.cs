/*
 * Each time it is enabled, kicks the rigidbody with a movement impulse. When repeatEveryXSeconds
 * is positive, it repeats the kick at that interval.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
	[RequireComponent(typeof (Rigidbody2D))]
	public class ForceOnEnable : MonoBehaviour {
		[SerializeField] Vector2 movement = Vector2.right;
		[SerializeField] float repeatEveryXSeconds = 0f;
		Rigidbody2D body;

		void Awake () {
			// Cached in Awake, which runs before the first OnEnable that uses it.
			body = GetComponent<Rigidbody2D>();
		}

		void OnEnable () {
			body.AddForce(movement, ForceMode2D.Impulse);
			if(repeatEveryXSeconds > 0) ASync.EveryXSeconds(repeatEveryXSeconds, this, () => {
				body.AddForce(movement, ForceMode2D.Impulse);
				return enabled;
			});
		}
	}
}
