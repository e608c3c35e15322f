/*
 * On Awake, moves the object to a random local position in the box between start and end, choosing
 * each axis independently.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class RandomPosition : MonoBehaviour {
		public Vector3 start;
		public Vector3 end;

		void Awake () {
			transform.localPosition = new Vector3(
				Mathf.Lerp(start.x, end.x, Random.value),
				Mathf.Lerp(start.y, end.y, Random.value),
				Mathf.Lerp(start.z, end.z, Random.value)
			);
		}
	}
}
