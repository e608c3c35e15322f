/*
 * Sets a random skin at Start. Integer Random.Range excludes its upper bound, so the index runs
 * from 1 to Count-1 and index 0 is never picked.
 */
using UnityEngine;

namespace Assets.Code.Spine {
  [RequireComponent(typeof(SkeletonAnimation))]
  public class SpineRandomSkin : MonoBehaviour {
    void Start() {
      var anim = GetComponent<SkeletonAnimation>();
      var skins = anim.skeleton.data.skins;
      var key = Random.Range(1, skins.Count);
      anim.skeleton.SetSkin(skins.Items[key]);
    }
  }
}
