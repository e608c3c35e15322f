/*
 * On Awake, spawns toInstantiate as a sibling of this object with the same local position,
 * rotation and scale.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class InstantiateOnAwake : MonoBehaviour {
		public GameObject toInstantiate;

		void Awake () {
			GameObject instance = Instantiate(toInstantiate);
			// Parenting first makes the copied local values describe the same place.
			instance.transform.parent = transform.parent;
			instance.transform.localPosition = transform.localPosition;
			instance.transform.localRotation = transform.localRotation;
			instance.transform.localScale = transform.localScale;
		}
	}
}
