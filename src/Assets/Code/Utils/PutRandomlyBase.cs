/*
 * Works in edit mode too: each enable destroys the previous run's objects. Then, if isValid, it
 * lets the subclass place new ones through instantiate, which records them for the next cleanup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Code.Utils {
	[ExecuteInEditMode]
	public abstract class PutRandomlyBase : ReenableOnChange {
		public bool useFixedSeed = false;
		public int fixedSeed = 0;
		public GameObject[] prefabs;
		public int count = 0;

		const HideFlags flags =
			HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.DontSaveInEditor |
			HideFlags.NotEditable | HideFlags.DontSaveInBuild;

		readonly List<GameObject> goList = new List<GameObject>();

		protected abstract void run();
		protected virtual void onEnable() {}

		protected virtual bool isValid() {
			return true;
		}

		internal void OnEnable() {
			// Runs first so subclasses can fetch the components that isValid and run depend on.
			onEnable();
			clean();
			if (isValid()) {
				runBase();
			}
		}

		void clean() {
			foreach (GameObject go in goList)
			{
				destroySafe(go);
			}
			goList.Clear();
		}

		void runBase() {
			int oldSeed = Random.seed;
			// In the editor outside play mode the seed is always fixed, so the preview layout
			// repeats; the old seed is restored after run.
			if (useFixedSeed || Application.isEditor && !Application.isPlaying) {
				Random.seed = fixedSeed;
			}
			run();
			Random.seed = oldSeed;
		}

		protected GameObject instantiate() {
			GameObject go = Instantiate(prefabs[Random.Range(0, prefabs.Length)]);
			go.transform.parent = transform;
			setFlags(go);
			goList.Add(go);
			return go;
		}

		static void setFlags(GameObject go) {
		}
	}
}
