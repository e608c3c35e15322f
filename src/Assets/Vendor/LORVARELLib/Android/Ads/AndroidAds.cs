/*
 * Bases for ad networks reached through a Java adapter: the adapter's banner and interstitial
 * objects, and listeners whose Java callbacks raise C# events on the main thread.
 */
using System;
using com.beltelor.LORVARELLib.Threads;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android.Ads {
  public abstract class BaseAdListener : AndroidJavaProxy {
    protected BaseAdListener(string javaInterface) : base(javaInterface) {}

    /// Raises the event on the main thread, if it has handlers.
    public static void invoke(Action a) {
      if (a != null) OnMainThread.run(() => a());
    }

    public static void invoke<A>(Action<A> a, A arg) {
      if (a != null) OnMainThread.run(() => a(arg));
    }
  }

  public class StandardBanner {
    protected readonly AndroidJavaObject java;

    public StandardBanner(AndroidJavaObject java) { this.java = java; }

    public void load() => java.Call("load");
    public void setVisibility(bool visible) => java.Call("setVisibility", visible);
    public void destroy() => java.Call("destroy");
  }

  public class StandardInterstitial {
    protected readonly AndroidJavaObject java;

    public StandardInterstitial(AndroidJavaObject java) { this.java = java; }

    public bool ready => java.Call<bool>("isReady");
    public void load() => java.Call("load");
    public void show() => java.Call("show");
  }
}
