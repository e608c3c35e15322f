/*
 * Immutable settings records for the ad networks: each struct holds only readonly fields that its
 * constructor sets once, without any validation. Optional settings are wrapped in Option, so a
 * missing value is kept apart from a default such as false or 0. Every struct except AppLovinCfg
 * overrides ToString to print its values. The types are plain values with no shared state and no
 * required call order.
 */
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.ObroVia.Extensions;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using com.beltelor.LORVARELLib.Data;
using Debug = System.Diagnostics.Debug;

namespace com.beltelor.ObroVia.Config {
  /// <summary>
  /// Stores the publisher, interstitial and banner ids as strings. childDirected is an Option, so
  /// "not set" stays distinct from an explicit false, and ToString prints it through Option's own
  /// formatting.
  /// </summary>
  public struct AdmobCfg {
    public readonly string publisherId, interstitialId, bannerId;
    public readonly Option<bool> childDirected;

    public AdmobCfg(
      string publisherId, string interstitialId, string bannerId,
      Option<bool> childDirected
    ) {
      this.publisherId = publisherId;
      this.interstitialId = interstitialId;
      this.bannerId = bannerId;
      this.childDirected = childDirected;
    }

    public override string ToString() {
      return string.Format(
        "publisherId: {0}, interstitialId: {1}, bannerId: {2}, childDirected: {3}",
        publisherId, interstitialId, bannerId, childDirected
      );
    }
  }

  public struct AdBuddizCfg {
    public readonly string publisherKey;

    public AdBuddizCfg(string publisherKey) {
      this.publisherKey = publisherKey;
    }

    public override string ToString() {
      return string.Format("AdBuddiz[publisherKey: {0}]", publisherKey);
    }
  }
  
  /// <summary>
  /// eulaAtInit and maxWaitForAdSeconds are stored as given with no range check, so a zero or
  /// negative wait passes through unchanged. ToString takes its labels from nameof, so renaming a
  /// field also renames its printed label.
  /// </summary>
  public struct OGuryCfg {
    public readonly bool eulaAtInit;
    public readonly float maxWaitForAdSeconds;

    public OGuryCfg(
      bool eulaAtInit, float maxWaitForAdSeconds
    ) {
      this.eulaAtInit = eulaAtInit;
      this.maxWaitForAdSeconds = maxWaitForAdSeconds;
    }

    public override string ToString() {
      return (
        "OGury["
        + $"{nameof(eulaAtInit)}: {eulaAtInit}"
        + $"{nameof(maxWaitForAdSeconds)}: {maxWaitForAdSeconds}"
        + "]"
      );
    }
  }

  /// <summary>
  /// Holds four string ids. The constructor assigns them in the reverse of parameter order, which
  /// has no effect because each field is set exactly once.
  /// </summary>
  public struct UnityAdsCfg {
    public readonly string gameId, zoneId, incZoneId, incRewardKey;

    public UnityAdsCfg(string gameId, string zoneId, string incZoneId, string incRewardKey) {
      this.incRewardKey = incRewardKey;
      this.incZoneId = incZoneId;
      this.zoneId = zoneId;
      this.gameId = gameId;
    }

    public override string ToString() {
      return string.Format(
        "UnityAds[gameId: {0}, zoneId: {1}, incZoneId: {2}, incRewardKey: {3}]",
        gameId, zoneId, incZoneId, incRewardKey
      );
    }
  }

  /// <summary>
  /// Has no ToString override, so formatting it yields the struct's type name rather than sdkKey.
  /// </summary>
  public struct AppLovinCfg {
    public readonly string sdkKey;

    public AppLovinCfg(string sdkKey) {
      this.sdkKey = sdkKey;
    }
  }

  /// <summary>
  /// appId and appSignature are kept as separate fields, and both appear in the ToString output.
  /// </summary>
  public struct ChartboostCfg {
    public readonly string appId;
    public readonly string appSignature;

    public ChartboostCfg(string appId, string appSignature) {
      this.appId = appId;
      this.appSignature = appSignature;
    }

    public override string ToString() {
      return string.Format(
        "Chartboost[appId: {0}, appSignature: {1}]",
        appId, appSignature
      );
    }
  }
  
  /// <summary>
  /// topBannerRect and bottomBannerRect are UnityEngine.Rect values copied into the struct. The
  /// constructor does not check them, so a zero-size Rect is kept as is.
  /// </summary>
  public struct RevMobCfg {
    public readonly string appId;
    public readonly Rect topBannerRect;
    public readonly Rect bottomBannerRect;

    public RevMobCfg(string appId, Rect topBannerRect, Rect bottomBannerRect) {
      this.appId = appId;
      this.topBannerRect = topBannerRect;
      this.bottomBannerRect = bottomBannerRect;
    }

    public override string ToString() {
      return string.Format(
        "RevMob[appId: {0}, topBannerRect: {1}, bottomBannerRect: {2}]",
        appId, topBannerRect, bottomBannerRect
      );
    }
  }

  public struct VungleCfg {
    public readonly string appId;

    public VungleCfg(string appId) {
      this.appId = appId;
    }

    public override string ToString() {
      return string.Format("Vungle[appId: {0}]", appId);
    }
  }

  public struct AdColonyCfg {
    public readonly string appId, zoneId;

    public AdColonyCfg(string appId, string zoneId) {
      this.appId = appId;
      this.zoneId = zoneId;
    }

    public override string ToString() {
      return string.Format("AdColony[appId: {0}, zoneId: {1}]", appId, zoneId);
    }
  }

  /// <summary>
  /// Placement ids are longs and banner sizes use the Size type. interstitialForceReloadIntervalS,
  /// ageGroup and gender are Options, so each can be left out without a sentinel value.
  /// </summary>
  public struct InMobiCfg {
    public readonly string accountId;
    public readonly long bannerPlacementId, interstitialPlacementId, incentivizedPlacementId;
    public readonly int bannerRefreshInterval;
    public readonly Size topBannerSize, bottomBannerSize;
    public readonly Option<float> interstitialForceReloadIntervalS;

    public readonly Option<InMobiBridge.AgeGroup> ageGroup;
    public readonly Option<InMobiBridge.Gender> gender;

    public InMobiCfg(
      string accountId,
      long bannerPlacementId,
      long interstitialPlacementId,
      long incentivizedPlacementId,
      int bannerRefreshInterval,
      Size topBannerSize, Size bottomBannerSize,
      Option<float> interstitialForceReloadIntervalS,
      Option<InMobiBridge.AgeGroup> ageGroup,
      Option<InMobiBridge.Gender> gender
    ) {
      this.accountId = accountId;
      this.bannerPlacementId = bannerPlacementId;
      this.interstitialPlacementId = interstitialPlacementId;
      this.incentivizedPlacementId = incentivizedPlacementId;
      this.bannerRefreshInterval = bannerRefreshInterval;
      this.topBannerSize = topBannerSize;
      this.bottomBannerSize = bottomBannerSize;
      this.interstitialForceReloadIntervalS = interstitialForceReloadIntervalS;
      this.ageGroup = ageGroup;
      this.gender = gender;
    }


    /// <summary>
    /// Prints all ten fields with labels taken from nameof, so the labels follow field renames. The
    /// sizes are printed before the placement ids, which differs from the declaration order.
    /// </summary>
    public override string ToString() {
      return (
        $"{nameof(InMobiCfg)}[" +
        $"{nameof(accountId)}: {accountId}, " +
        $"{nameof(topBannerSize)}: {topBannerSize}, " +
        $"{nameof(bottomBannerSize)}: {bottomBannerSize}, " +
        $"{nameof(bannerPlacementId)}: {bannerPlacementId}, " +
        $"{nameof(bannerRefreshInterval)}: {bannerRefreshInterval}, " +
        $"{nameof(interstitialPlacementId)}: {interstitialPlacementId}" +
        $"{nameof(incentivizedPlacementId)}: {incentivizedPlacementId}" +
        $"{nameof(interstitialForceReloadIntervalS)}: {interstitialForceReloadIntervalS}" +
        $"{nameof(ageGroup)}: {ageGroup}" +
        $"{nameof(gender)}: {gender}" +
        $"]"
      );
    }
  }
}
