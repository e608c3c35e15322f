/*
 * On Awake, spawns toInstantiate as a sibling of this object with the same local position,
 * rotation and scale.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class InstantiateOnAwake : MonoBehaviour {
		public GameObject toInstantiate;

		void Awake () {
			GameObject gameObject = Instantiate(toInstantiate);
			// Parenting first makes the copied local values describe the same place.
			gameObject.transform.parent = transform.parent;
			gameObject.transform.localPosition = transform.localPosition;
			gameObject.transform.localRotation = transform.localRotation;
			gameObject.transform.localScale = transform.localScale;
		}
	}
}
