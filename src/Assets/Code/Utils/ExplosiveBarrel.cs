/*
 * Each time it is enabled, plays the particle system and its children, then hides the renderer 0.1
 * seconds later.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
	public class ExplosiveBarrel : MonoBehaviour {
		public Renderer renderer;
		public ParticleSystem particles;

		public void OnEnable() {
			if (particles != null) particles.Play(true);
			ASync.WithDelay(0.1f, () => { if (renderer != null) renderer.enabled = false; });
		}
	}
}
