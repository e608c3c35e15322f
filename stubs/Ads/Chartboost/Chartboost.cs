// Stands in for the Chartboost Unity SDK (interstitials, rewarded videos, More Apps on Android); no ad server.
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace ChartboostSDK {
  public class CBLocation {
    public static readonly CBLocation Default = new CBLocation("Default");
    readonly string name;
    CBLocation(string name) { this.name = name; }
    public override string ToString() => name;
  }

  public enum CBImpressionError { NoAdFound }
  public enum CBClickError { Internal }

  public class CBSettings {
    public static readonly CBSettings Instance = new CBSettings();
    public string iOSAppId, iOSAppSecret, androidAppId, androidAppSecret, amazonAppId, amazonAppSecret;
    public int androidPlatformIndex;
    public void SetIOSAppId(string v) => iOSAppId = v;
    public void SetIOSAppSecret(string v) => iOSAppSecret = v;
    public void SetAndroidAppId(string v) => androidAppId = v;
    public void SetAndroidAppSecret(string v) => androidAppSecret = v;
    public void SetAmazonAppId(string v) => amazonAppId = v;
    public void SetAmazonAppSecret(string v) => amazonAppSecret = v;
    public void SetAndroidPlatformIndex(int v) => androidPlatformIndex = v;
  }

  public class Chartboost : MonoBehaviour {
    const string NAME = "Chartboost";
    public static event Action<CBLocation> didCacheInterstitial, didDismissInterstitial, didCloseInterstitial, didClickInterstitial, didDisplayInterstitial;
    public static event Action<CBLocation> didCacheMoreApps, didDismissMoreApps, didCloseMoreApps, didClickMoreApps, didDisplayMoreApps;
    public static event Action<CBLocation> didCacheRewardedVideo, didDismissRewardedVideo, didCloseRewardedVideo, didClickRewardedVideo, didDisplayRewardedVideo;
    public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadMoreApps, didFailToLoadRewardedVideo, didFailToLoadInPlay;
    public static event Action<CBLocation> didCacheInPlay;
    public static event Action<CBLocation, CBClickError> didFailToRecordClick;
    public static event Action<CBLocation, int> didCompleteRewardedVideo;
    public static event Action didPauseClickForConfirmation;

    static bool autoCache = true;
    static readonly HashSet<string> cached = new HashSet<string>();

    public static void setAutoCacheAds(bool autoCacheAds) => autoCache = autoCacheAds;
    public static void setShouldDisplayLoadingViewForMoreApps(bool shouldDisplay) =>
      AdStandIn.record(NAME, "loading view for more apps=" + shouldDisplay);

    public static void cacheInterstitial(CBLocation l) =>
      cache("interstitial", l, () => didCacheInterstitial?.Invoke(l), e => didFailToLoadInterstitial?.Invoke(l, e));
    public static bool hasInterstitial(CBLocation l) => cached.Contains("interstitial " + l);
    public static void showInterstitial(CBLocation l) {
      if (!take("interstitial", l)) return;
      AdStandIn.show(NAME, "interstitial", () => didDisplayInterstitial?.Invoke(l), () => {
        didDismissInterstitial?.Invoke(l);
        didCloseInterstitial?.Invoke(l);
        if (autoCache) cacheInterstitial(l);
      });
    }

    public static void cacheRewardedVideo(CBLocation l) =>
      cache("rewarded", l, () => didCacheRewardedVideo?.Invoke(l), e => didFailToLoadRewardedVideo?.Invoke(l, e));
    public static bool hasRewardedVideo(CBLocation l) => cached.Contains("rewarded " + l);
    /// <summary>
    /// Completion always reports a reward of 1 here, whereas the real SDK passes the reward amount
    /// configured for the location.
    /// </summary>
    public static void showRewardedVideo(CBLocation l) {
      if (!take("rewarded", l)) return;
      AdStandIn.show(NAME, "rewarded", () => didDisplayRewardedVideo?.Invoke(l), () => {
        didDismissRewardedVideo?.Invoke(l);
        didCloseRewardedVideo?.Invoke(l);
        if (autoCache) cacheRewardedVideo(l);
      }, () => didCompleteRewardedVideo?.Invoke(l, 1));
    }

    public static void cacheMoreApps(CBLocation l) =>
      cache("more apps", l, () => didCacheMoreApps?.Invoke(l), e => didFailToLoadMoreApps?.Invoke(l, e));
    public static bool hasMoreApps(CBLocation l) => cached.Contains("more apps " + l);
    public static void showMoreApps(CBLocation l) {
      if (!take("more apps", l)) return;
      AdStandIn.show(NAME, "more apps", () => didDisplayMoreApps?.Invoke(l), () => {
        didDismissMoreApps?.Invoke(l);
        didCloseMoreApps?.Invoke(l);
        if (autoCache) cacheMoreApps(l);
      });
    }

    static void cache(string kind, CBLocation l, Action cachedFn, Action<CBImpressionError> failed) =>
      AdStandIn.load(NAME, kind + " " + l, () => { cached.Add(kind + " " + l); cachedFn(); }, () => failed(CBImpressionError.NoAdFound));

    static bool take(string kind, CBLocation l) => cached.Remove(kind + " " + l);
  }
}
