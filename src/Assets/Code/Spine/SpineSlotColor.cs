/*
 * Tints one named slot once at Start. It then calls the renderer's LateUpdate so the mesh is
 * rebuilt with the colour without waiting a frame.
 */
using UnityEngine;

namespace Assets.Code.Spine {
  [RequireComponent(typeof(SkeletonRenderer))]
  public class SpineSlotColor : MonoBehaviour {
    [SpineSlot]
    public string targetSlot;
    public Color color = Color.white;

    void Start() {
      var skeletonRenderer = GetComponent<SkeletonRenderer>();
      var slot = skeletonRenderer.skeleton.FindSlot(targetSlot);

      slot.SetColor(color);
      skeletonRenderer.LateUpdate();
    }
  }
}
