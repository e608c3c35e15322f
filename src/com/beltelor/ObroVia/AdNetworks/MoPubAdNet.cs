/*
 * Wires the MoPub SDK into the ad network provider on Android. A factory setup step attaches debug
 * loggers, registers debug console actions and builds the config data. Banner and interstitial
 * setups then turn that data into BannerFns and InterstitialFns. Each setup keeps its own loaded
 * flag in a closure, set and cleared by MoPubManager events, so show calls can report whether an
 * ad was actually displayed. Ad unit ids are chosen per device through isTablet, in createBanner
 * and interstitialAdUnitId.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using static com.beltelor.LORVARELLib.Components.DebugConsole.DConsole;
using static com.beltelor.ObroVia.AdNetworks.BannerFns;

namespace com.beltelor.ObroVia.AdNetworks {
  class MoPubAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.MoPub;

    public static readonly AdNetworkProvider.Factory<MoPubCfg> factory =
      new AdNetworkProvider.Factory<MoPubCfg>(
        NETWORK, new[] { RuntimePlatform.Android },
        config => {
          // Logging handlers are attached only when debug logging is on at setup time; turning it
          // on later adds none.
          if (Log.isDebug) {
            MoPubManager.onAdClickedEvent += logger0(NETWORK, "onAdClickedEvent");
            MoPubManager.onAdCollapsedEvent += logger0(NETWORK, "onAdCollapsedEvent");
            MoPubManager.onAdExpandedEvent += logger0(NETWORK, "onAdExpandedEvent");
            MoPubManager.onAdFailedEvent += logger0(NETWORK, "onAdFailedEvent");
            MoPubManager.onAdLoadedEvent += logger<float>(NETWORK, "onAdLoadedEvent");
                
            MoPubManager.onInterstitialClickedEvent += logger0(NETWORK, "onInterstitialClickedEvent");
            MoPubManager.onInterstitialDismissedEvent += logger0(NETWORK, "onInterstitialDismissedEvent");
            MoPubManager.onInterstitialFailedEvent += logger0(NETWORK, "onInterstitialFailedEvent");
            MoPubManager.onInterstitialLoadedEvent += logger0(NETWORK, "onInterstitialLoadedEvent");
            MoPubManager.onInterstitialShownEvent += logger0(NETWORK, "onInterstitialShownEvent");

            MoPubManager.onRewardedVideoLoadedEvent += logger<string>(NETWORK, "onRewardedVideoLoadedEvent");
            MoPubManager.onRewardedVideoFailedEvent += logger<string>(NETWORK, "onRewardedVideoFailedEvent");
            MoPubManager.onRewardedVideoExpiredEvent += logger<string>(NETWORK, "onRewardedVideoExpiredEvent");
            MoPubManager.onRewardedVideoFailedToPlayEvent += logger<string>(NETWORK, "onRewardedVideoFailedToPlayEvent");
            MoPubManager.onRewardedVideoReceivedRewardEvent += logger<MoPubManager.RewardedVideoData>(NETWORK, "onRewardedVideoReceivedRewardEvent");
          }

          // The console commands capture config.moPub and the interstitial id computed once here,
          // so they use the id for the device type at setup.
          if (enabled) {
            var registrar = instance.registrarFor(NETWORK.ToString());

            foreach (var type in bannerTypes)
              registrar.register(
                $"Create banner {type}", 
                () => createBanner(type, config.moPub)
              );

            foreach (var b in bools)
              registrar.register(
                $"showBanner({b})", 
                () => MoPubAndroid.showBanner(b)
              );
            
            var interstitialId = interstitialAdUnitId(config.moPub);
            registrar.register("Request interstitial", () => MoPub.requestInterstitialAd(interstitialId, ""));
            registrar.register("Show interstitial", () => MoPub.showInterstitialAd(interstitialId));
          }
          return createData(config.moPub);
        },
        (data, type) => {
          // The flag lives in this closure: a loaded event sets it, a failed event clears it, and
          // the show function below reads it, so showing before any load event reports false.
          var bannerLoaded = false;
          MoPubManager.onAdLoadedEvent += _ => { bannerLoaded = true; };
          MoPubManager.onAdFailedEvent += () => { bannerLoaded = false; } ;
          createBanner(type, data);

          // The banner is created and then hidden on the UI thread, so it stays out of sight until
          // the show function runs.
          AndroidActivity.runOnUI(() => MoPubAndroid.showBanner(false));
          return new BannerFns(
            NETWORK,
            () => {
              if (bannerLoaded) {
                MoPubAndroid.showBanner(true);
                return true;
              }
              return false;
            },
            () => MoPubAndroid.showBanner(false)
          );
        },
        data => {
          var adUnitId = interstitialAdUnitId(data);
            
          // The loaded event sets this and the shown event clears it, so after a show the next
          // request fetches again.
          var interstitialLoaded = false;
          MoPubManager.onInterstitialLoadedEvent += () => { interstitialLoaded = true; };
          MoPubManager.onInterstitialShownEvent += () => { interstitialLoaded = false; };

          return new InterstitialFns(
            NETWORK,
            () => {
              if (Log.isDebug)
                Log.rdebug($"Requesting mopub interstitial: tablet={isTablet}");
              // Skipping the request while an ad is loaded avoids fetching over one that has not
              // been shown yet.
              if (interstitialLoaded) {
                Log.rdebug("Mopub interstitial already loaded");
                return;
              }
              MoPub.requestInterstitialAd(adUnitId, "");
            },
            () => {
              // Returns false without showing when no load event has arrived since the last show.
              if (interstitialLoaded) {
                MoPubAndroid.showInterstitialAd(adUnitId);
                return Future.successful(true);
              }
              return Future.successful(false);
            }
          );
        },
        setupIncentivized: null,
        setupOfferwall: null
      );

    /// <summary>
    /// Picks the tablet or phone banner id by isTablet and places the banner at the centre position
    /// that convert maps from the banner type.
    /// </summary>
    static void createBanner(BannerCfg.Type type, MoPubCfg data) {
      var pos = convert(type);
      if (Log.isDebug) Log.rdebug($"Creating mopub banner [type:{pos}, tablet:{isTablet}]");
      MoPubAndroid.createBanner(isTablet ? data.tabletBannerAdId : data.bannerAdId, pos);
    }

    /// <summary>
    /// Top maps to TopCenter and Bottom to BottomCenter; any other type throws an
    /// ArgumentException, with F.throws typed so it fits as a return value.
    /// </summary>
    static MoPubAdPosition convert(BannerCfg.Type type) {
      switch (type) {
        case BannerCfg.Type.Top: return MoPubAdPosition.TopCenter;
        case BannerCfg.Type.Bottom: return MoPubAdPosition.BottomCenter;
        default: return F.throws<MoPubAdPosition>(new ArgumentException($"Unknown banner type: {type}"));
      }
    }

    /// <summary>
    /// Tablets use tabletInterstitialAdId, other devices interstitialAdId.
    /// </summary>
    static string interstitialAdUnitId(MoPubCfg data) =>
      isTablet ? data.tabletInterstitialAdId : data.interstitialAdId;
  }
}
