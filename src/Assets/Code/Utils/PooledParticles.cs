/*
 * Plays particle effects from pooled prefab copies. ParticlePool creates one pool per prefab on
 * first use, and emit borrows an instance, places and fires it, then returns it after duration
 * seconds.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using Smooth.Dispose;
using UnityEngine;

namespace Assets.Code.Utils {
	static class ParticlePool {
		static System.Collections.Generic.Dictionary<PooledParticles, GameObjectPool<PooledParticles>> dict = new System.Collections.Generic.Dictionary<PooledParticles, GameObjectPool<PooledParticles>>();

		public static Disposable<PooledParticles> borrow(PooledParticles prefab) {
			GameObjectPool<PooledParticles> pool;
			if (!dict.TryGetValue(prefab, out pool)) {
				pool = new GameObjectPool<PooledParticles>(
					"Particle pool",
					() => {
						PooledParticles copy = Object.Instantiate(prefab);
						// Pooled copies survive scene loads, so a pool can be reused across
						// scenes.
						Object.DontDestroyOnLoad(copy.gameObject);
						return copy;
					},
					go => {},
					go => {}
				);
				dict[prefab] = pool;
			}
			return pool.BorrowDisposable();
		}
	}

	public class PooledParticles : MonoBehaviour {
		// in seconds
		public float duration = 1;
		public int particlesToEmit = 0;
		public bool rotateWithObject = false;

		public void emit(Vector3 position, Quaternion rotation) {
			var borrowed = ParticlePool.borrow(this);
			borrowed.value.transform.position = position;
			if (rotateWithObject) {
				borrowed.value.transform.rotation = rotation;
			}
			ParticleSystem particleSystem = borrowed.value.GetComponentInChildren<ParticleSystem>();
			// A nonzero particlesToEmit emits that burst at once; zero plays the system with its
			// children.
			if (particlesToEmit != 0) {
				particleSystem.Emit(particlesToEmit);
			}
			else {
				particleSystem.Play(true);
			}

			// The copy returns to the pool after duration whether or not its particles have
			// finished.
			ASync.WithDelay(duration, () => borrowed.Dispose());
		}
	}
}
