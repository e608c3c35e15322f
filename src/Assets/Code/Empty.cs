/*
 * On awake, places the main camera and keeps the terrain path's material matched to the world
 * selected in Main, unsubscribing when destroyed.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Extensions;
using Assets.Code.Models;

namespace Assets.Code {
  public class Empty : MonoBehaviour {
    [SerializeField] Ferr2DT_PathTerrain path = null;
    private ISubscription sub;

    void Awake(){
      var cam = Camera.main;
      cam.transform.localPosition = new Vector3(0, 0, -20);

      // Update terrain based on world
      var main = FindObjectOfType<Main>();
      // Requires a Main object in the scene at Awake; the material updates on every world
      // selection until OnDestroy.
      sub = main.selectedWorld.subscribe(w => {
        path.TerrainMaterial = w.binding.terrain;
      });

    }
    
    void OnDestroy() {
      sub.unsubscribe();
    }

  }
}
