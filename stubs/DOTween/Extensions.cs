// Stand-in for DOTween's extension methods (DG.Tweening): the Transform shortcuts, tween settings
// (TweenSettingsExtensions) and tween control (TweenExtensions) the game calls.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening {
  public static class ShortcutExtensions {
    public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
      return axis(target, endValue, duration, snapping, false);
    }

    public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
      return axis(target, endValue, duration, snapping, true);
    }

    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
      var t = DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);
      t.target = target;
      return t;
    }

    static Tweener axis(Transform target, float endValue, float duration, bool snapping, bool y) {
      var t = DOTween.To(() => y ? target.localPosition.y : target.localPosition.x, v => {
        var p = target.localPosition;
        if (snapping) v = (float) Math.Round(v);
        if (y) p.y = v; else p.x = v;
        target.localPosition = p;
      }, endValue, duration);
      t.target = target;
      return t;
    }
  }

  public static class TweenSettingsExtensions {
    /// <summary>
    /// This setter and every one below it throw on a null tween, whereas DOTween's settings return
    /// a null or killed tween untouched.
    /// </summary>
    public static T SetEase<T>(this T t, Ease ease) where T : Tweener {
      t.ease = ease;
      return t;
    }

    // loops -1 is infinite; 0 counts as 1.
    public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
      // A count below -1 is kept as given here, while DOTween turns it into -1, which means
      // infinite.
      t.loops = loops == 0 ? 1 : loops;
      t.loopType = loopType;
      return t;
    }

    public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween {
      t.autoKill = autoKillOnCompletion;
      return t;
    }

    public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween {
      t.updateType = updateType;
      return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
      t.onComplete = action;
      return t;
    }

    // Turns a TO tween into a FROM tween: the target jumps to the end value now and tweens back.
    public static T From<T>(this T t) where T : Tweener {
      t.from();
      return t;
    }
  }

  public static class TweenExtensions {
    public static T Pause<T>(this T t) where T : Tween {
      t.playing = false;
      return t;
    }

    public static T Play<T>(this T t) where T : Tween {
      if (!t.killed && !t.complete) t.playing = true;
      return t;
    }

    public static void Restart(this Tween t, bool includeDelay = true) {
      if (t.killed) return;
      t.goTo(0, false);
      t.delayLeft = includeDelay ? t.delay : 0;
      t.playing = true;
    }

    public static void Rewind(this Tween t, bool includeDelay = true) {
      if (t.killed) return;
      t.goTo(0, false);
      t.delayLeft = includeDelay ? t.delay : 0;
      t.playing = false;
    }

    public static void Goto(this Tween t, float to, bool andPlay = false) {
      if (t.killed) return;
      t.delayLeft = 0;
      t.goTo(to, false);
      t.playing = andPlay && !t.complete;
    }
  }
}
