// Stands in for the Prime31 AdMob plugin (Google AdMob banners and interstitials on Android); no ad server.
using System;
using Stubs;

namespace Prime31 {
  public enum AdMobBanner { Phone_320x50, Tablet_728x90, SmartBanner }
  public enum AdMobLocation { TopCenter, BottomCenter }

  public static class AdMob {
    const string NAME = "AdMob";
    public static event Action receivedAdEvent;
    public static event Action<string> failedToReceiveAdEvent;
    public static event Action interstitialReceivedAdEvent;
    public static event Action<string> interstitialFailedToReceiveAdEvent;

    static bool bannerWanted, interstitialReady;

    public static void setTagForChildDirectedTreatment(bool childDirected) =>
      AdStandIn.record(NAME, "childDirected=" + childDirected);

    // The plugin shows a created banner as soon as it has loaded.
    public static void createBanner(string androidId, string iosId, AdMobBanner type, AdMobLocation position) {
      bannerWanted = true;
      AdStandIn.load(NAME, $"banner {androidId} {type} {position}", () => {
        if (bannerWanted) AdStandIn.showView(NAME);
        receivedAdEvent?.Invoke();
      }, () => failedToReceiveAdEvent?.Invoke("No fill"));
    }

    public static void destroyBanner() {
      bannerWanted = false;
      AdStandIn.hideView(NAME);
    }

    public static void requestInterstital(string androidId, string iosId) =>
      AdStandIn.load(NAME, "interstitial " + androidId, () => {
        interstitialReady = true;
        interstitialReceivedAdEvent?.Invoke();
      }, () => interstitialFailedToReceiveAdEvent?.Invoke("No fill"));

    public static bool isInterstitalReady() => interstitialReady;

    public static void displayInterstital() {
      if (!interstitialReady) return;
      interstitialReady = false;
      AdStandIn.show(NAME, "interstitial", null, null);
    }
  }
}
