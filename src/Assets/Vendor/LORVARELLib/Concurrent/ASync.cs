/*
 * Work spread over engine frames. A hidden GameObject that survives scene loads carries the
 * behaviour that runs the coroutines, drains the OnMainThread queue every frame and reports
 * application pauses. Calls that name a MonoBehaviour or GameObject run their coroutine on it, so
 * they stop with it.
 */
using System;
using System.Collections;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  public static class ASync {
    static ASyncHelperBehaviour helper;
    static readonly Subject<bool> _onAppPause = new Subject<bool>();

    /// true when the application is paused, false when it resumes.
    public static Reactive.IObservable<bool> onAppPause => _onAppPause;

    static ASyncHelperBehaviour behaviour { get { init(); return helper; } }

    public static void init() {
      if (helper != null) return;
      var go = new GameObject("ASync Helper");
      go.hideFlags = HideFlags.HideInHierarchy;
      UnityEngine.Object.DontDestroyOnLoad(go);
      helper = go.AddComponent<ASyncHelperBehaviour>();
    }

    internal static void appPaused(bool paused) => _onAppPause.push(paused);

    public static Coroutine StartCoroutine(IEnumerator coroutine) => new Coroutine(behaviour, coroutine);

    public static Coroutine WithDelay(float seconds, Act act) => WithDelay(seconds, behaviour, act);
    public static Coroutine WithDelay(float seconds, MonoBehaviour behaviour, Act act) =>
      new Coroutine(behaviour, delayEnum(seconds, act));

    /// Runs act after `seconds` of fixed updates, on a behaviour of go.
    public static Coroutine WithDelayFixedUpdate(GameObject go, float seconds, Act act) =>
      new Coroutine(go.EnsureComponent<ASyncCoroutineHost>(), fixedDelayEnum(seconds, act));

    public static Coroutine NextFrame(MonoBehaviour behaviour, Act act) =>
      new Coroutine(behaviour, nextFrameEnum(act));

    /// Calls f every `seconds` (first after `seconds`) while it returns true.
    public static Coroutine EveryXSeconds(float seconds, Fn<bool> f) => EveryXSeconds(seconds, behaviour, f);
    public static Coroutine EveryXSeconds(float seconds, GameObject go, Fn<bool> f) =>
      EveryXSeconds(seconds, go.EnsureComponent<ASyncCoroutineHost>(), f);
    public static Coroutine EveryXSeconds(float seconds, MonoBehaviour behaviour, Fn<bool> f) =>
      new Coroutine(behaviour, everyXSecondsEnum(seconds, f));

    /// Calls f every frame while it returns true.
    public static Coroutine EveryFrame(Fn<bool> f) => new Coroutine(behaviour, everyFrameEnum(f));

    public static void OnMainThread(Act act) => Threads.OnMainThread.run(act);

    /// Completes when the request is done; fails with a WWWException when it has an error.
    public static Future<WWW> wwwFuture(WWW www) {
      var f = new FutureImpl<WWW>(www.url);
      StartCoroutine(wwwEnum(www, f));
      return f;
    }

    static IEnumerator wwwEnum(WWW www, Promise<WWW> promise) {
      yield return www;
      if (string.IsNullOrEmpty(www.error)) promise.completeSuccess(www);
      else promise.completeError(new WWWException(www));
    }

    static IEnumerator delayEnum(float seconds, Act act) {
      yield return new WaitForSeconds(seconds);
      act();
    }

    static IEnumerator fixedDelayEnum(float seconds, Act act) {
      for (var t = 0f; t < seconds; t += Time.fixedDeltaTime) yield return new WaitForFixedUpdate();
      act();
    }

    static IEnumerator nextFrameEnum(Act act) {
      yield return null;
      act();
    }

    static IEnumerator everyXSecondsEnum(float seconds, Fn<bool> f) {
      var wait = new WaitForSeconds(seconds);
      do yield return wait; while (f());
    }

    static IEnumerator everyFrameEnum(Fn<bool> f) {
      while (f()) yield return null;
    }
  }

  /// A coroutine started through ASync.
  public class Coroutine {
    readonly MonoBehaviour behaviour;
    readonly UnityEngine.Coroutine coroutine;

    public Coroutine(MonoBehaviour behaviour, IEnumerator enumerator) {
      this.behaviour = behaviour;
      coroutine = behaviour.StartCoroutine(enumerator);
    }

    public void stop() {
      if (behaviour != null && coroutine != null) behaviour.StopCoroutine(coroutine);
    }
  }

  public class WWWException : Exception {
    public WWWException(WWW www) : base($"{www.url}: {www.error}") {}
  }

  class ASyncHelperBehaviour : MonoBehaviour {
    void Update() => Threads.OnMainThread.runQueue();
    void OnApplicationPause(bool paused) => ASync.appPaused(paused);
  }

  /// Runs coroutines on objects that are not behaviours.
  class ASyncCoroutineHost : MonoBehaviour {}

  public static partial class Future {
    /// Completes with f() after `seconds`.
    public static Future<A> delay<A>(float seconds, Fn<A> f) =>
      a<A>(p => ASync.WithDelay(seconds, () => p.completeSuccess(f())));
  }

  public static class FutureTimeExts {
    /// Fails with onTimeout() unless the future completes within `seconds`.
    public static Future<A> timeout<A>(this Future<A> future, float seconds, Fn<Exception> onTimeout) =>
      Future.a<A>(p => {
        future.onComplete(t => p.tryComplete(t));
        ASync.WithDelay(seconds, () => { if (future.value.isEmpty) p.tryCompleteError(onTimeout()); });
      }, future.name);
  }
}
