/*
 * Scatters count random prefabs across the box spanned from corner by forward, side and up. Each
 * is scaled between scaleFrom and scaleTo, larger further along forward, and its x is mirrored
 * with probability flipXProbability.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class PutRandomly3D : PutRandomlyBase {
		public Vector3 scaleFrom = Vector3.one;
		public Vector3 scaleTo = Vector3.one;
		public float forwardScaleFactor = 0;
		public Transform corner;
		public Transform forward;
		public Transform side;
		public Transform up;
		public float flipXProbability = 0.5f;

		protected override bool isValid() {
			// Without all four anchors, the base class places nothing.
			if (corner == null || forward == null || side == null || up == null) return false;
			return base.isValid();
		}

		protected override void run() {
			for (int i = 0; i < count; i++) {
				GameObject go = instantiate();
				go.transform.parent = transform;

				// The same f sets both the forward position and the scale boost.
				float f = Random.value;
				go.transform.position = (
					(forward.position - corner.position)*f +
					(side.position - corner.position)*Random.value +
					(up.position - corner.position)*Random.value + corner.position
				);
				Vector3 scale = Vector3.Lerp(scaleFrom, scaleTo, Random.value)*(1 + forwardScaleFactor*f);
				if (Random.value < flipXProbability) scale.x = -scale.x;
				go.transform.localScale = scale;
			}
		}
	}
}
