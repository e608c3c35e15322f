/*
 * Unity Ads: video interstitials from the zone and rewarded videos from the incentivized zone.
 */
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.Advertisements;

namespace com.beltelor.ObroVia.AdNetworks {
  class UnityAdsAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.UnityAds;

    /// <summary>
    /// Android only, with null where a provider has no banner functions.
    /// </summary>
    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<UnityAdsCfg>(
        NETWORK, new[] { RuntimePlatform.Android },
        config => {
          // The second argument is Unity Ads' test mode, so debug builds get test ads.
          Advertisement.Initialize(config.unityAds.gameId, Log.isDebug);
          return createData(config.unityAds);
        },
        null,
        cfg => new InterstitialFns(
          NETWORK,
          () => Advertisement.IsReady(cfg.zoneId),
          () => {
            if (!Advertisement.IsReady(cfg.zoneId)) return Future.successful(false);
            Advertisement.Show(cfg.zoneId, new ShowOptions { resultCallback = logger<ShowResult>(NETWORK, "interstitial result") });
            // Completes true as soon as Show is asked for; the show result is only logged.
            return Future.successful(true);
          }
        ),
        cfg => new IncentivizedFns(
          NETWORK,
          intervalChecker(() => Advertisement.IsReady(cfg.incZoneId))._1,
          () => Future.a<bool>(p => Advertisement.Show(cfg.incZoneId, new ShowOptions {
            resultCallback = result => {
              log(NETWORK, $"incentivized result ({cfg.incRewardKey})", result);
              // Only Finished counts as watched; Skipped and Failed complete the future with
              // false.
              p.completeSuccess(result == ShowResult.Finished);
            }
          }))
        ),
        null
      );
  }
}
