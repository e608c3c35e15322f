// Shared part of the ad SDK stand-ins (stubs/Ads/*, stubs/Android/*): stands in for the ad servers and the
// full-screen/banner views of every ad network. Requests are recorded, answers come a frame later on the engine's
// main thread. A network listed in ADS_NO_FILL (comma-separated names as in the AdNetwork enum or AdNetworkNames)
// gets no fill: its loads fail. The user closes the rewarded ads of a network listed in ADS_CLOSED_EARLY before the
// reward.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs {
  public static class AdStandIn {
    /// What the code asked of the SDKs, in order: "<Network> <what>", e.g. "AdMob load interstitial ca-app-x/y".
    public static readonly List<string> asked = new List<string>();
    static readonly Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();

    public static bool noFill(params string[] networks) => listedIn("ADS_NO_FILL", networks);

    static bool listedIn(string variable, params string[] networks) {
      foreach (var listed in (Environment.GetEnvironmentVariable(variable) ?? "").Split(','))
        foreach (var n in networks)
          if (norm(listed) != "" && norm(listed) == norm(n)) return true;
      return false;
    }

    static string norm(string s) => s.Trim().Replace("-", "").ToLowerInvariant();

    public static void record(string network, string what) { lock (asked) asked.Add(network + " " + what); }

    public static void later(Action a) => EngineHost.post(a);

    /// A load: a frame later `loaded`, or `failed` when one of the names is listed in ADS_NO_FILL.
    public static void load(string network, string what, Action loaded, Action failed, params string[] noFillNames) {
      record(network, "load " + what);
      var fail = noFill(network) || noFill(noFillNames);
      later(() => (fail ? failed : loaded)?.Invoke());
    }

    /// A full-screen ad: a frame later it opens (GameObject "<network> <kind> ad", a stdout line, `shown`), a frame
    /// after that it closes by itself (`rewarded` for a rewarded ad unless closed early, then `closed`).
    public static void show(string network, string kind, Action shown, Action closed, Action rewarded = null) {
      record(network, "show " + kind);
      later(() => {
        var go = new GameObject(network + " " + kind + " ad");
        Object.DontDestroyOnLoad(go);
        Console.WriteLine("[ads stand-in] " + network + " " + kind + " shown");
        shown?.Invoke();
        later(() => {
          Object.Destroy(go);
          if (!listedIn("ADS_CLOSED_EARLY", network)) rewarded?.Invoke();
          closed?.Invoke();
        });
      });
    }

    /// A view that stays on screen until hidden: GameObject "<network> <kind>" (a banner by default); a stdout line
    /// when it is shown and when it is hidden.
    public static void showView(string network, string kind = "banner") {
      var key = network + " " + kind;
      if (views.TryGetValue(key, out var go) && go != null) return;
      record(network, "show " + kind);
      go = new GameObject(key);
      Object.DontDestroyOnLoad(go);
      views[key] = go;
      Console.WriteLine("[ads stand-in] " + key + " shown");
    }

    public static void hideView(string network, string kind = "banner") {
      var key = network + " " + kind;
      if (!views.TryGetValue(key, out var go)) return;
      record(network, "hide " + kind);
      views.Remove(key);
      Object.Destroy(go);
      Console.WriteLine("[ads stand-in] " + key + " hidden");
    }

    /// Calls a method of a Java stand-in object, whether it reaches us wrapped in an AndroidJavaObject or as itself.
    public static void callJava(object target, string method, params object[] args) {
      if (target is AndroidJavaObject jo) jo.Call(method, args);
      else target?.GetType().GetMethod(method)?.Invoke(target, args);
    }
  }
}
