/*
 * Scatters count prefabs over a WavyMeshGenerator surface by picking normalized coordinates inside
 * limits and converting them to world positions. With useStacks, each pick becomes a cluster of
 * stackSize objects jittered within an ellipse of radii stackWidth and stackLength.
 */
using System;
using UnityEngine;

namespace Assets.Code.Utils {
	[RequireComponent(typeof(WavyMeshGenerator))]
	[ExecuteInEditMode]
	public class PutRandomlyOnWavyMesh : PutRandomlyBase {
		public Vector3 scaleFrom = Vector3.one;
		public Vector3 scaleTo = Vector3.one;
		public float forwardScaleFactor = 0;
		public Rect limits = new Rect(0, 0, 1, 1);
		public int rotateBySlope = 0;

		public bool useStacks;
		public com.beltelor.LORVARELLib.Data.Range stackSize;
		public float stackWidth;
		public float stackLength;

		WavyMeshGenerator mesh;

		protected override void onEnable() {
			// The base calls this before run, so putElement has the mesh.
			mesh = GetComponent<WavyMeshGenerator>();
		}

		protected override void run() {
			for (int i = 0; i < count; i++) {
				float horizontalValue = Mathf.Lerp(limits.xMin, limits.xMax, UnityEngine.Random.value);
				float forwardValue = Mathf.Lerp(limits.yMin, limits.yMax, UnityEngine.Random.value);

				if (!useStacks) {
					putElement(horizontalValue, forwardValue);
				}
				else {
					int stackObjectsCount = stackSize.random;
					for (int stackIdx = 0; stackIdx < stackObjectsCount; stackIdx++) {
						Vector2 shift = UnityEngine.Random.insideUnitCircle;
						putElement(horizontalValue + shift.x*stackWidth, forwardValue + shift.y*stackLength);
					}
				}
			}
		}

		void putElement(float horizontalValue, float forwardValue) {
			Vector3 pos = mesh.normalizedToGlobal(horizontalValue, forwardValue);
			// A point a tiny step further along the horizontal coordinate gives the surface
			// direction at that spot.
			Vector3 nextPos = mesh.normalizedToGlobal(horizontalValue + 0.000001f, forwardValue);
			GameObject go = instantiate();
			go.transform.parent = transform;
			go.transform.position = pos;
			// rotateBySlope acts as the Slerp weight: 0 keeps the prefab rotation, and 1 or more
			// turns local x along the slope.
			go.transform.rotation = Quaternion.Slerp(go.transform.rotation, Quaternion.FromToRotation(Vector3.right, nextPos - pos), rotateBySlope);
			// The forward coordinate boosts scale: a factor of 1 at forwardValue 0.5 multiplies it
			// by 1.5.
			Vector3 scale = Vector3.Lerp(scaleFrom, scaleTo, UnityEngine.Random.value)*(1 + forwardScaleFactor*forwardValue);
			if (UnityEngine.Random.value < 0.5f) scale.x = -scale.x;
			go.transform.localScale = scale;
		}
	}
}
