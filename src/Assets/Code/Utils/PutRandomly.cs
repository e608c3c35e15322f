/*
 * On Start, scatters count random prefabs as children across the parallelogram spanned from corner
 * toward forward and side. Each gets a random scale and a coin-flip horizontal mirror.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Utils {
	public class PutRandomly : MonoBehaviour {
		public bool useFixedSeed = false;
		public int fixedSeed = 0;
		public GameObject[] prefabs;
		public Transform corner;
		public Transform forward;
		public Transform side;
		public int count = 0;
		public Vector3 scaleFrom = Vector3.one;
		public Vector3 scaleTo = Vector3.one;
		public float forwardScaleFactor = 0;

		void Start() {
			if (prefabs == null || prefabs.Length == 0) return;
			if (corner == null || forward == null || side == null) return;
			run();
		}

		void run() {
			// The global seed is restored afterwards so a fixed seed does not make later random
			// calls repeat.
			int oldSeed = Random.seed;
			if (useFixedSeed) {
				Random.seed = fixedSeed;
			}
			for (int i = 0; i < count; i++) {
				GameObject go = Instantiate(prefabs[Random.Range(0, prefabs.Length)]);
				go.transform.parent = transform;

				float f = Random.value;
				go.transform.position = (forward.position - corner.position)*f + (side.position - corner.position)*Random.value + corner.position;
				// Scale grows along forward: a forwardScaleFactor of 0.5 at the far edge (f = 1)
				// multiplies it by 1.5.
				Vector3 scale = Vector3.Lerp(scaleFrom, scaleTo, Random.value)*(1 + forwardScaleFactor*f);
				if(Random.value < 0.5f) scale.x = -scale.x;
				go.transform.localScale = scale;
			}
			Random.seed = oldSeed;
		}
	}
}
