// Stands in for a WapStart (Plus1) Java bridge, com.beltelor.wapstart.UnityBridge: banners and interstitials over
// JNI; no ad server. Its ads call the com.beltelor.wapstart.IUnityAdListener proxy (onAdLoaded, onAdFailed,
// onAdShown, onAdClosed). One SDK serves both WapStart networks: ADS_NO_FILL naming either stops its loads.
using UnityEngine;

namespace Stubs.Android {
  [JavaClass("com.beltelor.wapstart.UnityBridge")]
  public static class WapStartBridgeJava {
    const string NAME = "WapStart";
    static readonly JavaAd.Events events = new JavaAd.Events {
      loaded = "onAdLoaded", failed = "onAdFailed", shown = "onAdShown", closed = "onAdClosed", alsoNoFill = new[] { "WapStart2" }
    };

    public static JavaAd createBanner(int appId, bool isTopBanner, int width, int height, AndroidJavaProxy listener) =>
      new JavaAd(NAME, true, $"{appId} top={isTopBanner} {width}x{height}", listener, events);

    public static JavaAd createInterstitial(int appId, int width, int height, AndroidJavaProxy listener) =>
      new JavaAd(NAME, false, $"{appId} {width}x{height}", listener, events);
  }
}
