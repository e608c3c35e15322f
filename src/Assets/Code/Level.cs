/*
 * Prepares a level scene. On awake, if no Main object exists, it loads the Main scene additively
 * and queues test mode for when Main loads. On start, it moves Ferr2D terrains from the default
 * layer to the terrain layer and flattens the rotation of collider terrains. It then runs the
 * static onLoad callback once and clears it.
 */
using UnityEngine;
using System;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code {
  public class Level : MonoBehaviour {
    public static Action onLoad;

    public float bottomLineZ = 0;
    
    public bool useFinishDelay = false;
    public float finishDelaySeconds = .5f;

    void Awake() {
      var main = FindObjectOfType<Main>();
      if (main == null) {
        testMode();
      }
    }

    void Start() {
      var terrains = FindObjectsOfType<Ferr2DT_PathTerrain>();
      foreach (var terrain in terrains) {
        if (terrain.gameObject.layer == Layer.DEFAULT) terrain.gameObject.layer = Layer.TERRAIN;
        if (!terrain.createCollider) continue;
        var terrainRot = terrain.transform.localRotation.eulerAngles;
        // Colliding terrains keep only their z rotation; any x or y tilt is logged and removed.
        if (terrainRot.x != 0 || terrainRot.y != 0) {
          if (Log.isInfo) Log.info("Bad terrain rotation: " + terrain.name + ", x=" + terrainRot.x + " y=" + terrainRot.y);
          terrain.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, terrainRot.z));
        }
      }

      if (onLoad != null) {
        onLoad();
        // Cleared so that a callback queued for one load does not run again on a later level
        // start.
        onLoad = null;
      }
    }

    void testMode() {
      // The callback looks Main up when it runs, since none existed when it was created.
      Main.onLoad = () => {
        var main = FindObjectOfType<Main>();
        main.testMode();
      };
      UnityEngine.SceneManagement.SceneManager.LoadScene("Main", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

  }
}
