using UnityEngine;

namespace Assets.Code.Spine {
  [RequireComponent(typeof(SkeletonRenderer))]
  public class SpineSlotColor : MonoBehaviour {
    [SpineSlot]
    public string targetSlot;
    public Color color = Color.white;

    void Start() {
      var skeletonAnimation = GetComponent<SkeletonRenderer>();
      var slot = skeletonAnimation.skeleton.FindSlot(targetSlot);

      slot.SetColor(color);
      skeletonAnimation.LateUpdate();
    }
  }
}
