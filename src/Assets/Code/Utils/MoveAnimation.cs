/*
 * Moves the object along its local axes by movement units per second, stepping in Update or
 * FixedUpdate as updateOn selects.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class MoveAnimation : MonoBehaviour {
		public enum UpdateOn { UPDATE, FIXED_UPDATE }
		[SerializeField] Vector3 movement = Vector3.right;
		[SerializeField] UpdateOn updateOn = UpdateOn.UPDATE;

		void Update() {
			if (updateOn != UpdateOn.UPDATE) return;
			transform.Translate(movement*Time.deltaTime);
		}

		void FixedUpdate() {
			if (!(updateOn == UpdateOn.FIXED_UPDATE)) return;
			transform.Translate(movement*Time.fixedDeltaTime);
		}
	}
}
