// Stands in for the maker's Inneractive Java bridge, com.beltelor.inneractive.UnityBridge (Inneractive SDK banners
// and interstitials over JNI); no ad server. Its ads call the banner/interstitial IUnityAdListener proxies.
using UnityEngine;

namespace Stubs.Android {
  [JavaClass("com.beltelor.inneractive.UnityBridge")]
  public static class InneractiveBridgeJava {
    const string NAME = "Inneractive";
    const int NO_FILL = 0;
    static readonly JavaAd.Events events = new JavaAd.Events {
      loaded = "loaded", failed = "failed", failedArgs = new object[] { NO_FILL },
      shown = "shown", rewarded = "videoCompleted", closed = "dismissed"
    };

    public static void init() => AdStandIn.record(NAME, "init");
    public static void setLogLevel(int level) => AdStandIn.record(NAME, "log level " + level);
    public static void setVideoTestMode(bool enabled) => AdStandIn.record(NAME, "video test mode=" + enabled);

    public static JavaAd createBanner(string appId, bool isTopBanner, AndroidJavaProxy listener, int refreshInterval,
      int age, int gender, string zipCode, string keywords) =>
      new JavaAd(NAME, true, $"{appId} top={isTopBanner} refresh={refreshInterval} age={age} gender={gender} zip={zipCode} keywords={keywords}",
        listener, events);

    public static JavaAd createInterstitial(string appId, int age, int gender, string zipCode, string keywords,
      bool showMuteButton, AndroidJavaProxy listener) =>
      new JavaAd(NAME, false, $"{appId} age={age} gender={gender} zip={zipCode} keywords={keywords} mute={showMuteButton}",
        listener, events);
  }
}
