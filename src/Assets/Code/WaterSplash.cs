/*
 * Pools three particle prefabs and plays short bursts from them at given positions. init must run
 * first to build the pools. splash and smoke both go through emitParticles, which maps types 1, 2
 * and 3 to the water, mud and smoke pools. It borrows an object, moves it, emits the particles and
 * disposes the borrow five seconds later.
 */
using System;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code {
  public static class WaterSplash {
    /// <summary>
    /// Index 0 is water, 1 is mud and 2 is smoke; the field is null until init runs.
    /// </summary>
    static GameObjectPool<GameObject>[] pools;

    public static void init(GameObject prefabWater, GameObject prefabMud, GameObject prefabSmoke) {
      pools = new GameObjectPool<GameObject>[3];
      pools[0] = createPool(prefabWater, "Splash pool");
      pools[1] = createPool(prefabMud, "Splash mud pool");
      pools[2] = createPool(prefabSmoke, "Smoke pool");
    }

    static GameObjectPool<GameObject> createPool(GameObject prefab, string poolName) {
      // Instances survive scene loads; the two other callbacks given to the pool are empty.
      return new GameObjectPool<GameObject>(poolName, () => {
        var go = UnityEngine.Object.Instantiate(prefab);
        UnityEngine.Object.DontDestroyOnLoad(go);
        return go;
      }, go => {
      }, go => {
      });
    }
    
    public static void smoke(Vector3 position) {
      // Always emits 5 particles from the smoke pool.
      emitParticles(position, 3, 5);
    }

    public static void splash(Vector3 position, float strength, int type = 1) {
      // Ten particles per unit of strength. For example, strength 0.44 rounds to 4 and emits
      // nothing, while 0.8 emits 8.
      int n = Mathf.RoundToInt(strength * 10);
      if (n < 5) return;
      emitParticles(position, type, n);
    }

    static void emitParticles(Vector3 position, int type, int count) {
      Smooth.Dispose.Disposable<GameObject> go;
      // Any type other than 1, 2 or 3 logs a warning and emits nothing.
      if (type == 1) go = pools[0].BorrowDisposable();
      else if (type == 2) go = pools[1].BorrowDisposable();
      else if (type == 3) go = pools[2].BorrowDisposable();
      else {
        Log.warn("WaterSplash particle not found");
        return;
      }
      
      go.value.transform.position = position;
      var particles = go.value.GetComponentInChildren<ParticleSystem>();
      particles.Emit(count);
      // Each call borrows its own object and disposes it after five seconds, so overlapping bursts
      // don't share an instance.
      ASync.WithDelay(5.0f, () => go.Dispose());
    }
  }
}
