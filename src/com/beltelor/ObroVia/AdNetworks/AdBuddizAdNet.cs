/*
 * Builds the AdBuddiz entry for the ad-network factory, offering interstitials and rewarded videos
 * on Android. The init step can wire debug logging for SDK events. It also sets the publisher key
 * and registers debug-console actions, passing no data (Unit) on to later steps. Interstitial
 * setup starts ad caching and shows only an ad that is already ready. Incentivized setup keeps
 * fetched-ad readiness in a reactive flag and turns the rewarded-video events into a boolean
 * result for each show call.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Logger = com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.ObroVia.AdNetworks {
  class AdBuddizAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.AdBuddiz;

    /// <summary>
    /// Banners and offerwalls are null, so only interstitial and incentivized setup exist for this
    /// network.
    /// </summary>
    public static readonly AdNetworkProvider.Factory<Unit> factory = new AdNetworkProvider.Factory<Unit>(
      AdNetwork.AdBuddiz,
      new [] { RuntimePlatform.Android },
      config => {
        // Logging handlers are attached only when debug logging is on at init time, and they are
        // never removed.
        if (Logger.Log.isDebug) {
          AdBuddizManager.didCacheAd += () => log0(AdNetwork.AdBuddiz, "didCacheAd");
          AdBuddizManager.didClick += () => log0(AdNetwork.AdBuddiz, "didClick");
          AdBuddizManager.didFailToShowAd += err => log(AdNetwork.AdBuddiz, "didFailToShowAd", err);
          AdBuddizManager.didHideAd += () => log0(AdNetwork.AdBuddiz, "didHideAd");
          AdBuddizManager.didShowAd += () => log0(AdNetwork.AdBuddiz, "didShowAd");

          const string rewardedVideoClass = nameof(AdBuddizRewardedVideoManager);
          AdBuddizRewardedVideoManager.didFetch += () => log0(AdNetwork.AdBuddiz, $"{rewardedVideoClass}.{nameof(AdBuddizRewardedVideoManager.didFetch)}");
          AdBuddizRewardedVideoManager.didFail += err => log(AdNetwork.AdBuddiz, $"{rewardedVideoClass}.{nameof(AdBuddizRewardedVideoManager.didFail)}", err);
          AdBuddizRewardedVideoManager.didComplete += () => log0(AdNetwork.AdBuddiz, $"{rewardedVideoClass}.{nameof(AdBuddizRewardedVideoManager.didComplete)}");
          AdBuddizRewardedVideoManager.didNotComplete += () => log0(AdNetwork.AdBuddiz, $"{rewardedVideoClass}.{nameof(AdBuddizRewardedVideoManager.didNotComplete)}");
        }

        // The SDK's own logging starts silenced; the console entries below can raise it later.
        AdBuddizBinding.SetLogLevel(AdBuddizBinding.ABLogLevel.None);
        AdBuddizBinding.SetAndroidPublisherKey(config.adBuddiz.publisherKey);
        // The same key is also passed for iOS, though the platform list names only Android.
        AdBuddizBinding.SetIOSPublisherKey(config.adBuddiz.publisherKey);

        if (DConsole.enabled) {
          var registrar = DConsole.instance.registrarFor(NETWORK.ToString());
          registrar.register("Test Mode On", AdBuddizBinding.SetTestModeActive);
          // foreach gives each iteration a fresh level variable, so each lambda sets the level it
          // was registered with; the Info entry sets Info.
          foreach (var level in new[] {
            AdBuddizBinding.ABLogLevel.Error,
            AdBuddizBinding.ABLogLevel.None,
            AdBuddizBinding.ABLogLevel.Info
          })
            registrar.register($"Log Level={level}", () => AdBuddizBinding.SetLogLevel(level));

          registrar.register("Has Interstitial?", AdBuddizBinding.IsReadyToShowAd);
          registrar.register("Show Interstitial", AdBuddizBinding.ShowAd);

          registrar.register("Fetch Rewarded", AdBuddizBinding.RewardedVideo.Fetch);
          registrar.register("Has Rewarded?", AdBuddizBinding.RewardedVideo.IsReadyToShow);
          registrar.register("Show Rewarded", AdBuddizBinding.RewardedVideo.Show);
        }

        return createData(F.unit);
      },
      setupBanners: null,
      setupInterstitials: _ => {
        // Caching is requested once at setup; refresh below does nothing, so this is the only
        // explicit cache request made here.
        AdBuddizBinding.CacheAds();

        return new InterstitialFns(
          AdNetwork.AdBuddiz,
          refresh: () => { },
          show: () => {
            // Completes at once: true means the SDK was asked to show an ad, not that the ad was
            // watched or closed.
            if (AdBuddizBinding.IsReadyToShowAd()) {
              AdBuddizBinding.ShowAd();
              return Future.successful(true);
            }

            return Future.successful(false);
          }
        );
      },
      setupIncentivized: _ => {
        // Readiness flag handed to callers through IncentivizedFns; it stays false until the SDK
        // reports a fetch.
        var hasAd = RxRef.a(false);
        AdBuddizRewardedVideoManager.didFetch += () => hasAd.value = true;

        // Clears readiness before each fetch, so an ad that was already used is not reported as
        // available.
        Act fetchAd = () => {
          hasAd.value = false;
          AdBuddizBinding.RewardedVideo.Fetch();
        };
        fetchAd();

        // Holds the future of the latest show call. The handlers below read this captured variable
        // when they fire, so they complete the most recent future.
        Option<FutureImpl<bool>> futureOpt = F.none<FutureImpl<bool>>();
        // tryComplete is used because one show can raise more than one of these events, and a
        // finished future stays stored until the next show replaces it.
        AdBuddizRewardedVideoManager.didFail += error =>
          futureOpt.each(f => f.tryCompleteSuccess(false));
        AdBuddizRewardedVideoManager.didComplete += () =>
          futureOpt.each(f => f.tryCompleteSuccess(true));
        AdBuddizRewardedVideoManager.didNotComplete += () =>
          futureOpt.each(f => f.tryCompleteSuccess(false));

        return new IncentivizedFns(
          NETWORK,
          hasAd,
          show: () => {
            var f = new FutureImpl<bool>("AdBuddiz incentivized");
            // Stored before Show is called, so events raised during that call find the new future.
            futureOpt = f.some();
            AdBuddizBinding.RewardedVideo.Show();
            // Starts fetching the next ad right after asking for display, which also resets hasAd
            // to false.
            fetchAd();
            return f;
          }
        );
      },
      setupOfferwall: null
    );
  }
}
