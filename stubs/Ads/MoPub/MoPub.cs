// Stands in for the MoPub Unity plugin (MoPub, MoPubAndroid, MoPubManager events: banner and interstitials on
// Android); no ad server.
using System;
using System.Collections.Generic;
using Stubs;

public enum MoPubAdPosition { TopCenter, BottomCenter }

public class MoPubAndroid {
  const string NAME = "MoPub";
  static bool bannerLoaded, bannerVisible;
  static readonly HashSet<string> interstitials = new HashSet<string>();

  // A created banner is visible as soon as it has loaded, unless hidden with showBanner(false).
  public static void createBanner(string adUnitId, MoPubAdPosition position) {
    bannerLoaded = false;
    bannerVisible = true;
    AdStandIn.hideView(NAME);
    AdStandIn.load(NAME, $"banner {adUnitId} {position}", () => {
      bannerLoaded = true;
      showBanner(bannerVisible);
      // The banner height reported here is a fixed 50, whereas the real plugin passes the height
      // of the banner that loaded.
      MoPubManager.adLoaded(50);
    }, MoPubManager.adFailed);
  }

  public static void showBanner(bool show) {
    bannerVisible = show;
    if (show && bannerLoaded) AdStandIn.showView(NAME); else AdStandIn.hideView(NAME);
  }

  public static void requestInterstitialAd(string adUnitId, string keywords) =>
    AdStandIn.load(NAME, "interstitial " + adUnitId, () => {
      interstitials.Add(adUnitId);
      MoPubManager.interstitialLoaded();
    }, MoPubManager.interstitialFailed);

  public static void showInterstitialAd(string adUnitId) {
    if (!interstitials.Remove(adUnitId)) return;
    AdStandIn.show(NAME, "interstitial", MoPubManager.interstitialShown, MoPubManager.interstitialDismissed);
  }
}

public class MoPub : MoPubAndroid { }

public static class MoPubManager {
  public class RewardedVideoData { }

  public static event Action onAdClickedEvent, onAdCollapsedEvent, onAdExpandedEvent, onAdFailedEvent;
  public static event Action<float> onAdLoadedEvent;
  public static event Action onInterstitialClickedEvent, onInterstitialDismissedEvent, onInterstitialFailedEvent,
    onInterstitialLoadedEvent, onInterstitialShownEvent;
  public static event Action<string> onRewardedVideoLoadedEvent, onRewardedVideoFailedEvent, onRewardedVideoExpiredEvent,
    onRewardedVideoFailedToPlayEvent;
  public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;

  internal static void adLoaded(float height) => onAdLoadedEvent?.Invoke(height);
  internal static void adFailed() => onAdFailedEvent?.Invoke();
  internal static void interstitialLoaded() => onInterstitialLoadedEvent?.Invoke();
  internal static void interstitialFailed() => onInterstitialFailedEvent?.Invoke();
  internal static void interstitialShown() => onInterstitialShownEvent?.Invoke();
  internal static void interstitialDismissed() => onInterstitialDismissedEvent?.Invoke();
}
