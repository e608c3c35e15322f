// Stand-in for DOTween (DG.Tweening, Demigiant): tweens, tweeners, sequences, eases and the hidden updater
// object that advances them each frame (Update for UpdateType.Normal, FixedUpdate for UpdateType.Fixed).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening {
  public delegate void TweenCallback();

  /// <summary>
  /// Only three eases exist here; DOTween's Ease has many more, and any value other than Linear or
  /// OutBounce is evaluated as OutQuad.
  /// </summary>
  public enum Ease { Linear, OutQuad, OutBounce }
  /// <summary>
  /// There is no Incremental here, unlike DOTween's LoopType.
  /// </summary>
  public enum LoopType { Restart, Yoyo }
  /// <summary>
  /// There are no Late or Manual update types here, unlike DOTween's UpdateType.
  /// </summary>
  public enum UpdateType { Normal, Fixed }

  public abstract class Tween {
    internal float duration, delay, delayLeft, position;
    internal int loops = 1, loop;
    internal LoopType loopType;
    internal UpdateType updateType;
    internal bool autoKill = true, playing = true, complete, killed, started, nested;
    internal object target;
    internal TweenCallback onComplete;

    internal Tween() { DOTweenComponent.add(this); }

    internal float fullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

    /// <summary>
    /// Advances by dt exactly as given: this stub has no per-tween or global timeScale, while
    /// DOTween multiplies the frame's delta by both.
    /// </summary>
    internal void update(float dt) {
      if (target is UnityEngine.Object o && o == null) { kill(); return; }
      if (!playing || killed) return;
      if (delayLeft > 0) {
        delayLeft -= dt;
        if (delayLeft > 0) return;
        dt = -delayLeft;
        delayLeft = 0;
      }
      goTo(position + dt, true);
    }

    int loopAt(float p) {
      if (duration <= 0) return 0;
      var l = (int) (p / duration);
      return loops > 0 ? Math.Min(l, loops - 1) : l;
    }

    // Moves to a position in time (loops included); forward moves pass every loop they cross.
    internal void goTo(float to, bool fire) {
      if (killed) return;
      if (!started) { started = true; startup(); }
      var full = fullDuration;
      to = Math.Max(0, Math.Min(to, full));
      int toLoop = loopAt(to);
      float prev = position - loop * duration;
      if (to >= position) {
        for (; loop < toLoop; loop++, prev = 0) renderLoop(loop, prev, duration, fire);
      } else {
        if (toLoop < loop) prev = duration;
        loop = toLoop;
      }
      renderLoop(loop, prev, to - loop * duration, fire);
      position = to;
      if (to < full) { complete = false; return; }
      if (complete) return;
      complete = true;
      playing = false;
      if (fire && onComplete != null) onComplete();
      if (autoKill && !nested) kill();
    }

    void renderLoop(int l, float prev, float t, bool fire) {
      if (loopType == LoopType.Yoyo && l % 2 == 1) {
        prev = duration - prev;
        t = duration - t;
      }
      render(prev, t, fire);
    }

    internal virtual void startup() {}
    internal abstract void render(float prev, float t, bool fire);

    internal virtual void kill() {
      killed = true;
      playing = false;
      DOTweenComponent.active.Remove(this);
    }
  }

  public abstract class Tweener : Tween {
    internal Ease ease = Ease.OutQuad;
    internal bool isFrom;

    internal override void render(float prev, float t, bool fire) {
      apply(evaluate(ease, duration > 0 ? t / duration : 1));
    }

    internal abstract void apply(float k);

    internal void from() {
      isFrom = true;
      started = true;
      startup();
      apply(0);
    }

    internal static float evaluate(Ease ease, float k) {
      switch (ease) {
        case Ease.Linear: return k;
        case Ease.OutBounce:
          const float s = 7.5625f, d = 2.75f;
          if (k < 1 / d) return s * k * k;
          if (k < 2 / d) { k -= 1.5f / d; return s * k * k + 0.75f; }
          if (k < 2.5f / d) { k -= 2.25f / d; return s * k * k + 0.9375f; }
          k -= 2.625f / d;
          return s * k * k + 0.984375f;
        default: return -k * (k - 2);
      }
    }
  }

  public sealed class Sequence : Tween {
    struct Item {
      public float at;
      public Tween tween;
      public TweenCallback callback;
    }

    readonly List<Item> items = new List<Item>();

    public Sequence Append(Tween t) {
      DOTweenComponent.active.Remove(t);
      t.nested = true;
      if (t.loops < 0) t.loops = 1;
      items.Add(new Item { at = duration, tween = t });
      duration += t.delay + t.fullDuration;
      return this;
    }

    public Sequence AppendCallback(TweenCallback callback) {
      items.Add(new Item { at = duration, callback = callback });
      return this;
    }

    public Sequence AppendInterval(float interval) {
      duration += interval;
      return this;
    }

    internal override void render(float prev, float t, bool fire) {
      if (t >= prev) {
        foreach (var item in items) {
          if (item.tween != null) {
            var end = item.at + item.tween.delay + item.tween.fullDuration;
            if (t >= item.at && prev <= end) item.tween.goTo(t - item.at - item.tween.delay, fire);
          } else if (fire && item.at <= t && (item.at > prev || item.at == 0 && prev == 0) && (t > prev || duration == 0)) {
            item.callback();
          }
        }
      } else {
        for (var i = items.Count - 1; i >= 0; i--) {
          var tw = items[i].tween;
          if (tw != null && tw.started && prev > items[i].at) tw.goTo(t - items[i].at - tw.delay, false);
        }
      }
    }

    internal override void kill() {
      base.kill();
      foreach (var item in items) if (item.tween != null) item.tween.kill();
    }
  }

  public static class DOTween {
    public static Sequence Sequence() {
      return new Sequence();
    }

    public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
      return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
    }

    public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
      return new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
    }
  }
}

namespace DG.Tweening.Core {
  public delegate T DOGetter<out T>();
  public delegate void DOSetter<in T>(T pNewValue);

  // A tweener of one value: start is read from the getter when the tween starts (or at From()).
  public sealed class TweenerCore<T> : Tweener {
    readonly DOGetter<T> getter;
    readonly DOSetter<T> setter;
    readonly Func<T, T, float, T> lerp;
    T start, end;

    internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp) {
      this.getter = getter;
      this.setter = setter;
      this.end = end;
      this.duration = duration;
      this.lerp = lerp;
    }

    internal override void startup() {
      start = getter();
      if (isFrom) {
        var e = end;
        end = start;
        start = e;
      }
    }

    internal override void apply(float k) {
      setter(lerp(start, end, k));
    }
  }

  // The hidden "[DOTween]" object (DontDestroyOnLoad) whose messages advance the active tweens.
  public class DOTweenComponent : MonoBehaviour {
    static DOTweenComponent instance;
    internal static readonly List<Tween> active = new List<Tween>();

    internal static void add(Tween t) {
      if (instance == null) {
        if ((object) instance != null) active.Clear(); // the old updater was destroyed with its world
        var go = new GameObject("[DOTween]");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<DOTweenComponent>();
      }
      active.Add(t);
    }

    void Update() { step(UpdateType.Normal, Time.deltaTime); }

    void FixedUpdate() { step(UpdateType.Fixed, Time.fixedDeltaTime); }

    static void step(UpdateType type, float dt) {
      foreach (var t in active.ToArray()) {
        if (t.updateType == type && !t.killed) t.update(dt);
      }
    }
  }
}
