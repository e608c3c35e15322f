// Stands in for the AdBuddiz Unity plugin (interstitials and rewarded videos on Android); no ad server. After an
// interstitial it caches the next one by itself, as the SDK does.
using System;
using Stubs;

public static class AdBuddizBinding {
  const string NAME = "AdBuddiz";
  public enum ABLogLevel { Info, Error, None }
  static bool ready;

  public static void SetLogLevel(ABLogLevel level) => AdStandIn.record(NAME, "log level " + level);
  public static void SetAndroidPublisherKey(string key) => AdStandIn.record(NAME, "publisher key " + key);
  public static void SetIOSPublisherKey(string key) { }
  public static void SetTestModeActive() => AdStandIn.record(NAME, "test mode");

  public static void CacheAds() => AdStandIn.load(NAME, "interstitial",
    () => { ready = true; AdBuddizManager.cacheAd(); },
    () => AdBuddizManager.failToShowAd("NO_MORE_AVAILABLE_ADS"));

  public static bool IsReadyToShowAd() => ready;

  public static void ShowAd() {
    if (!ready) { AdStandIn.later(() => AdBuddizManager.failToShowAd("NOT_READY")); return; }
    ready = false;
    AdStandIn.show(NAME, "interstitial", AdBuddizManager.showAd, () => { AdBuddizManager.hideAd(); CacheAds(); });
  }

  public static class RewardedVideo {
    static bool fetched;

    public static void Fetch() => AdStandIn.load(NAME, "rewarded",
      () => { fetched = true; AdBuddizRewardedVideoManager.fetch(); },
      () => AdBuddizRewardedVideoManager.fail("NO_MORE_AVAILABLE_ADS"));

    public static bool IsReadyToShow() => fetched;

    public static void Show() {
      if (!fetched) { AdStandIn.later(() => AdBuddizRewardedVideoManager.fail("NOT_READY")); return; }
      fetched = false;
      AdStandIn.show(NAME, "rewarded", null, null, AdBuddizRewardedVideoManager.complete);
    }
  }
}

public static class AdBuddizManager {
  public static event Action didCacheAd, didClick, didHideAd, didShowAd;
  public static event Action<string> didFailToShowAd;
  internal static void cacheAd() => didCacheAd?.Invoke();
  internal static void showAd() => didShowAd?.Invoke();
  internal static void hideAd() => didHideAd?.Invoke();
  internal static void failToShowAd(string error) => didFailToShowAd?.Invoke(error);
}

public static class AdBuddizRewardedVideoManager {
  /// <summary>
  /// didNotComplete is never raised in this stub, so a rewarded video closed early
  /// (ADS_CLOSED_EARLY) signals nothing, whereas the AdBuddiz SDK reports it through
  /// didNotComplete.
  /// </summary>
  public static event Action didFetch, didComplete, didNotComplete;
  public static event Action<string> didFail;
  internal static void fetch() => didFetch?.Invoke();
  internal static void complete() => didComplete?.Invoke();
  internal static void fail(string error) => didFail?.Invoke(error);
}
