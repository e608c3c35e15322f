/*
 * Connects the Chartboost SDK to the ad provider factory on Android through its static API, so the
 * factory carries Unit as its data. The init step copies config credentials into CBSettings for
 * each store, creates a persistent Chartboost component and turns off auto-caching. It also
 * attaches debug loggers and console commands when those are enabled. No banner builder is given.
 * Interstitial, rewarded video and a game-handled "more apps" offerwall use static calls and
 * static events at one location. With auto-caching off, each ad kind requests its own cache.
 */
using System;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using ChartboostSDK;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  class ChartboostAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.Chartboost;

    /// <summary>
    /// Every call uses this one location, so the cache and show calls here all refer to the same
    /// slot.
    /// </summary>
    static readonly CBLocation location = CBLocation.Default;

    /// <summary>
    /// The registrar is created when the class is initialized; the enabled check further down
    /// decides whether any commands get registered.
    /// </summary>
    static readonly DConsoleRegistrar debugR =
      DConsole.instance.registrarFor(NETWORK.ToString());

    /// <summary>
    /// Adapts two-argument SDK events (location plus error or amount) to the one-string logger,
    /// formatted as "location: detail".
    /// </summary>
    static Action<CBLocation, A> create2PLog<A>(string prefix) {
      var l = logger<string>(NETWORK, prefix);
      return (loc, err) => l($"{loc}: {err}");
    }

    public static readonly AdNetworkProvider.Factory<Unit> factory =
      new AdNetworkProvider.Factory<Unit>(
        NETWORK, new [] { RuntimePlatform.Android }, 
        config => {
          // The same app id and signature are used for iOS, Android and Amazon.
          CBSettings.Instance.SetIOSAppId(config.chartboost.appId);
          CBSettings.Instance.SetIOSAppSecret(config.chartboost.appSignature);
          CBSettings.Instance.SetAndroidAppId(config.chartboost.appId);
          CBSettings.Instance.SetAndroidAppSecret(config.chartboost.appSignature);
          CBSettings.Instance.SetAmazonAppId(config.chartboost.appId);
          CBSettings.Instance.SetAmazonAppSecret(config.chartboost.appSignature);
          // The Android platform index is 1 when Platform.subname is "amazon" and 0 otherwise.
          CBSettings.Instance.SetAndroidPlatformIndex(
            Platform.subname == "amazon" ? 1 : 0
          );

          var go = new GameObject("Chartboost");
          var chartboost = go.AddComponent<global::ChartboostSDK.Chartboost>();

          // Keeps the Chartboost component alive across scene loads.
          UnityEngine.Object.DontDestroyOnLoad(chartboost.gameObject);

          // Handlers in this block only log, and they are attached only in debug builds.
          if (Log.isDebug) {
            Fn<string, Action<CBLocation>> logger = prefix => 
              AdNetworkProviderHelpers.logger<CBLocation>(NETWORK, prefix);
            global::ChartboostSDK.Chartboost.didFailToLoadInterstitial +=
              create2PLog<CBImpressionError>("didFailToLoadInterstitial");
            global::ChartboostSDK.Chartboost.didDismissInterstitial +=
              logger("didDismissInterstitial");
            global::ChartboostSDK.Chartboost.didCloseInterstitial +=
              logger("didCloseInterstitial");
            global::ChartboostSDK.Chartboost.didClickInterstitial +=
              logger("didClickInterstitial");
            global::ChartboostSDK.Chartboost.didCacheInterstitial +=
              logger("didCacheInterstitial");
            global::ChartboostSDK.Chartboost.didDisplayInterstitial +=
              logger("didDisplayInterstitial");

            global::ChartboostSDK.Chartboost.didFailToLoadMoreApps +=
              create2PLog<CBImpressionError>("didFailToLoadMoreApps");
            global::ChartboostSDK.Chartboost.didDismissMoreApps +=
              logger("didDismissMoreApps");
            global::ChartboostSDK.Chartboost.didCloseMoreApps +=
              logger("didCloseMoreApps");
            global::ChartboostSDK.Chartboost.didClickMoreApps +=
              logger("didClickMoreApps");
            global::ChartboostSDK.Chartboost.didCacheMoreApps +=
              logger("didCacheMoreApps");
            global::ChartboostSDK.Chartboost.didDisplayMoreApps +=
              logger("didDisplayMoreApps");

            global::ChartboostSDK.Chartboost.didFailToRecordClick +=
              create2PLog<CBClickError>("didFailToRecordClick");

            global::ChartboostSDK.Chartboost.didFailToLoadRewardedVideo +=
              create2PLog<CBImpressionError>("didFailToLoadRewardedVideo");
            global::ChartboostSDK.Chartboost.didDismissRewardedVideo +=
              logger("didDismissRewardedVideo");
            global::ChartboostSDK.Chartboost.didCloseRewardedVideo +=
              logger("didCloseRewardedVideo");
            global::ChartboostSDK.Chartboost.didClickRewardedVideo +=
              logger("didClickRewardedVideo");
            global::ChartboostSDK.Chartboost.didCacheRewardedVideo +=
              logger("didCacheRewardedVideo");
            global::ChartboostSDK.Chartboost.didCompleteRewardedVideo +=
              create2PLog<int>("didCompleteRewardedVideo");
            global::ChartboostSDK.Chartboost.didDisplayRewardedVideo +=
              logger("didDisplayRewardedVideo");

            global::ChartboostSDK.Chartboost.didCacheInPlay +=
              logger("didCacheInPlay");
            global::ChartboostSDK.Chartboost.didFailToLoadInPlay +=
              create2PLog<CBImpressionError>("didFailToLoadInPlay");

            global::ChartboostSDK.Chartboost.didPauseClickForConfirmation +=
              AdNetworkProviderHelpers.logger0(NETWORK, "didPauseClickForConfirmation");
          }

          // With auto-caching off, the SDK caches nothing on its own, so each builder below calls
          // cacheInterstitial, cacheRewardedVideo or cacheMoreApps itself.
          global::ChartboostSDK.Chartboost.setAutoCacheAds(false);

          if (debugR.enabled) {
            debugR.register(
              "Cache Interstitial",
              () => global::ChartboostSDK.Chartboost.cacheInterstitial(location)
            );
            debugR.register(
              "Has Interstitial?",
              () => global::ChartboostSDK.Chartboost.hasInterstitial(location)
            );
            debugR.register(
              "Show Interstitial",
              () => global::ChartboostSDK.Chartboost.showInterstitial(location)
            );
            debugR.register(
              "Cache Rewarded Video",
              () => global::ChartboostSDK.Chartboost.cacheRewardedVideo(location)
            );
            debugR.register(
              "Has Rewarded Video?",
              () => global::ChartboostSDK.Chartboost.hasRewardedVideo(location)
            );
            debugR.register(
              "Show Rewarded Video",
              () => global::ChartboostSDK.Chartboost.showRewardedVideo(location)
            );
            debugR.register(
              "Cache More Apps",
              () => global::ChartboostSDK.Chartboost.cacheMoreApps(location)
            );
            debugR.register(
              "Has More Apps?",
              () => global::ChartboostSDK.Chartboost.hasMoreApps(location)
            );
            debugR.register(
              "Show More Apps",
              () => global::ChartboostSDK.Chartboost.showMoreApps(location)
            );

            // Registers one command for each value in bools, so each setting of the loading view
            // can be tried from the console.
            foreach (var b in bools)
              debugR.register(
                $"setShouldDisplayLoadingViewForMoreApps({b})",
                () => global::ChartboostSDK.Chartboost.setShouldDisplayLoadingViewForMoreApps(b)
              );
          }

          return createData(F.unit);
        },
        null,
        _ => new InterstitialFns(
          AdNetwork.Chartboost,
          refresh: () => {
            // Asks for a cache only when nothing is cached, so repeated refresh calls do not send
            // repeated requests.
            if (!global::ChartboostSDK.Chartboost.hasInterstitial(location))
              global::ChartboostSDK.Chartboost.cacheInterstitial(location);
          },
          show: () => {
            // Returns false when no interstitial is cached, without requesting one. True means
            // only that showInterstitial was called.
            if (!global::ChartboostSDK.Chartboost.hasInterstitial(location))
              return Future.successful(false);
            global::ChartboostSDK.Chartboost.showInterstitial(location);
            return Future.successful(true);
          }
        ),
        data => {
          // hasAd becomes true when a rewarded video is cached. On dismissal it drops to false and
          // the next video is requested at once.
          var hasAd = RxRef.a(false);
          global::ChartboostSDK.Chartboost.didCacheRewardedVideo += _ => hasAd.value = true;
          global::ChartboostSDK.Chartboost.didDismissRewardedVideo += _ => {
            hasAd.value = false;
            global::ChartboostSDK.Chartboost.cacheRewardedVideo(CBLocation.Default);
          };
          // The first cache request comes after both handlers are attached, so the first cache
          // event is not missed.
          global::ChartboostSDK.Chartboost.cacheRewardedVideo(CBLocation.Default);

          // Holds the future of the rewarded show in progress and is shared by the completion
          // handler and show below.
          Option<FutureImpl<bool>> incentivizedVideoWatched = F.none<FutureImpl<bool>>();

          // Completes the pending future with true and then clears the slot, so a second
          // completion event cannot complete the same future again.
          global::ChartboostSDK.Chartboost.didCompleteRewardedVideo += (loc, reward) => {
            incentivizedVideoWatched.each(f => f.completeSuccess(true));
            incentivizedVideoWatched = F.none<FutureImpl<bool>>();
          };

          return new IncentivizedFns(
            AdNetwork.Chartboost,
            show: () => {
              // Each show puts a new future in the shared slot and replaces any earlier one.
              // IncentivizedFns calls this only while hasAd is true.
              var f = new FutureImpl<bool>("ChartboostIncentivized");
              incentivizedVideoWatched = F.some(f);
              global::ChartboostSDK.Chartboost.showRewardedVideo(location);
              return f;
            },
            hasAd: hasAd
          );
        },
        data => {
          // isReady becomes true on the first more-apps cache event; the cache request comes after
          // the handler is attached.
          var isReady = RxRef.a(false);
          global::ChartboostSDK.Chartboost.didCacheMoreApps +=
            _ => isReady.value = true;
          global::ChartboostSDK.Chartboost.cacheMoreApps(location);
          return new LorvarelOfferwall(new GameHandledOfferwallFns(
            AdNetwork.Chartboost,
            show: () => {
              // Does nothing while more apps is not cached; checking isReady first is left to the
              // game.
              if (isReady.value)
                global::ChartboostSDK.Chartboost.showMoreApps(location);
            },
            isReady: isReady
          ));
        }
      );
  }
}
