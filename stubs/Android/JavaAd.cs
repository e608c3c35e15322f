// Shared part of the Java ad bridge stand-ins (InMobi, Inneractive, WapStart): stands in for the banner or
// interstitial Java object a bridge creates (a rewarded one when the bridge says so). It loads, shows and hides
// through AdStandIn and calls the listener proxy's Java-side methods, named per network.
using Stubs;
using UnityEngine;

namespace Stubs.Android {
  public class JavaAd {
    // Listener method names per event; null when the network has none.
    public struct Events {
      public string loaded, failed, shown, rewarded, closed;
      public object[] failedArgs;
      public string[] alsoNoFill; // other network names that share this SDK
    }

    readonly string network, kind;
    readonly bool banner;
    readonly AndroidJavaProxy listener;
    readonly Events events;
    bool ready, visible;

    public JavaAd(string network, bool banner, string what, AndroidJavaProxy listener, Events events, bool rewarded = false) {
      this.network = network;
      this.banner = banner;
      kind = banner ? "banner" : rewarded ? "rewarded" : "interstitial";
      this.listener = listener;
      this.events = events;
      AdStandIn.record(network, $"create {kind} {what}");
    }

    public void load() => AdStandIn.load(network, kind, () => {
      ready = true;
      if (banner && visible) AdStandIn.showView(network);
      fire(events.loaded);
    }, () => fire(events.failed, events.failedArgs), events.alsoNoFill ?? new string[0]);

    public bool isReady() => ready;

    public void show() {
      if (banner) { setVisibility(true); return; }
      if (!ready) return;
      ready = false;
      AdStandIn.show(network, kind, () => fire(events.shown), () => fire(events.closed), () => fire(events.rewarded));
    }

    public void setVisibility(bool visible) {
      this.visible = visible;
      if (banner && visible && ready) AdStandIn.showView(network); else if (banner) AdStandIn.hideView(network);
    }

    public void destroy() {
      ready = false;
      setVisibility(false);
    }

    void fire(string method, params object[] args) {
      if (method != null) listener?.Invoke(method, args ?? new object[0]);
    }
  }
}
