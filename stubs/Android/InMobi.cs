// Stands in for the maker's InMobi Java bridge, com.beltelor.inmobi.UnityBridge (InMobi SDK banners and
// interstitials over JNI); no ad server. Its ads call the com.beltelor.inmobi.IUnityAdListener proxy. A placement's
// type is the InMobi account's: in this stand-in's account an id ending in 3 is a rewarded placement.
using UnityEngine;

namespace Stubs.Android {
  [JavaClass("com.beltelor.inmobi.UnityBridge")]
  public static class InMobiBridgeJava {
    const string NAME = "InMobi";
    const int NO_FILL = 1;
    static readonly JavaAd.Events events = new JavaAd.Events {
      loaded = "onAdLoadSucceeded", failed = "onAdLoadFailed", failedArgs = new object[] { NO_FILL, "No fill" },
      shown = "onAdDisplayed", rewarded = "onAdRewardActionCompleted", closed = "onAdDismissed"
    };

    public static void init(string accountId) => AdStandIn.record(NAME, "init " + accountId);
    public static string getVersion() => "stand-in";
    public static void setLogLevel(int level) => AdStandIn.record(NAME, "log level " + level);
    public static void setAgeGroup(int ageGroup) => AdStandIn.record(NAME, "age group " + ageGroup);
    public static void setGender(int gender) => AdStandIn.record(NAME, "gender " + gender);

    public static JavaAd createBanner(long placementId, bool isTop, int width, int height, int refreshInterval, AndroidJavaProxy listener) =>
      new JavaAd(NAME, true, $"{placementId} top={isTop} {width}x{height} refresh={refreshInterval}", listener, events);

    public static JavaAd createInterstitial(long placementId, AndroidJavaProxy listener) =>
      new JavaAd(NAME, false, placementId.ToString(), listener, events, placementId % 10 == 3);
  }
}
