// Stand-in for DOTween Pro's animation component (DOTweenAnimation : ABSAnimationComponent): a tween of this
// object's transform described by serialized fields, created in Awake and kept in `tween`.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core {
  /// <summary>
  /// Only transform types exist here. DOTween Pro's enum also has others, such as Color, Fade and
  /// the punch and shake types, which this stub cannot build.
  /// </summary>
  public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale }

  public abstract class ABSAnimationComponent : MonoBehaviour {
    [NonSerialized] public Tween tween;
  }
}

namespace DG.Tweening {
  public class DOTweenAnimation : ABSAnimationComponent {
    public DOTweenAnimationType animationType;
    public float delay;
    public float duration = 1;
    public Ease easeType = Ease.OutQuad;
    public int loops = 1;
    public LoopType loopType;
    public bool isFrom;
    public bool autoPlay = true;
    public bool autoKill = true;
    public Vector3 endValueV3;

    void Awake() {
      var t = transform;
      Tweener tw;
      switch (animationType) {
        case DOTweenAnimationType.Move: tw = DOTween.To(() => t.position, v => t.position = v, endValueV3, duration); break;
        case DOTweenAnimationType.LocalMove: tw = DOTween.To(() => t.localPosition, v => t.localPosition = v, endValueV3, duration); break;
        case DOTweenAnimationType.Rotate: tw = DOTween.To(() => t.eulerAngles, v => t.eulerAngles = v, endValueV3, duration); break;
        case DOTweenAnimationType.LocalRotate: tw = DOTween.To(() => t.localEulerAngles, v => t.localEulerAngles = v, endValueV3, duration); break;
        case DOTweenAnimationType.Scale: tw = DOTween.To(() => t.localScale, v => t.localScale = v, endValueV3, duration); break;
        default: return;
      }
      tw.target = t;
      tw.delay = tw.delayLeft = delay;
      tween = tw.SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill);
      if (isFrom) tw.From();
      if (!autoPlay) tw.Pause();
    }
  }
}
