/*
 * Each time it is enabled, kicks the rigidbody with a movement impulse. When repeatEveryXSeconds
 * is positive, it repeats the kick at that interval; a new enable ends the previous repeat.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using Coroutine = com.beltelor.LORVARELLib.Concurrent.Coroutine;

namespace Assets.Code.Utils {
	[RequireComponent(typeof (Rigidbody2D))]
	public class ForceOnEnable : MonoBehaviour {
		[SerializeField] Vector2 movement = Vector2.right;
		[SerializeField] float repeatEveryXSeconds = 0f;
		Rigidbody2D body;
		Coroutine repeat;

		void Awake () {
			// Cached in Awake, which runs before the first OnEnable that uses it.
			body = GetComponent<Rigidbody2D>();
		}

		void OnEnable () {
			body.AddForce(movement, ForceMode2D.Impulse);
			repeat?.stop();
			if(repeatEveryXSeconds > 0) repeat = ASync.EveryXSeconds(repeatEveryXSeconds, this, () => {
				body.AddForce(movement, ForceMode2D.Impulse);
				return enabled;
			});
		}
	}
}
