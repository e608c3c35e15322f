/*
 * Pulses the local scale between from and to on a sine wave of the given period in seconds.
 * setTimeShift moves the phase by that many seconds, so neighbouring objects can pulse in sequence.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class SinusoidScale : MonoBehaviour {
		public Vector3 from = Vector3.one;
		public Vector3 to = Vector3.one * 1.1f;
		public float period = 1;
		float timeShift;

		public void setTimeShift(float shift) {
			timeShift = shift;
		}

		void Update() {
			var t = (Mathf.Sin((Time.time + timeShift) * 2 * Mathf.PI / period) + 1) / 2;
			transform.localScale = Vector3.Lerp(from, to, t);
		}
	}
}
