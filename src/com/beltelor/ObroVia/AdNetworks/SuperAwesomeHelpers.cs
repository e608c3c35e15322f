/*
 * Loads SuperAwesome banner, interstitial and video ads as Future<Option<...>> results, and builds
 * debug-console commands and interstitial refresh/show functions on top of them. Each typed
 * creator passes a builder lambda to createAd, which runs an SALoader and completes the promise
 * with Some(ad) once the ad loads, or with None if it fails. Delegate handlers get logging
 * subscriptions only when isDebug is set. dcRegisterAdShow and createInterstitialFns each keep a
 * captured Option of the current future, which their closures share as mutable state.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using SuperAwesome;
using UnityEngine;
using BannerCfg = com.beltelor.ObroVia.Config.BannerCfg;
using static com.beltelor.LORVARELLib.Logger.Log;

namespace com.beltelor.ObroVia.AdNetworks {
  class SuperAwesomeHelpers : AdNetworkProviderHelpers {
    /// <summary>
    /// Only Top and Bottom are mapped; any other value throws ArgumentException through F.throws,
    /// whose generic return type lets it sit in the ternary chain.
    /// </summary>
    public static SABannerAd.BannerPosition convert(BannerCfg.Type type) {
      return
        type == BannerCfg.Type.Top ? SABannerAd.BannerPosition.Top:
        type == BannerCfg.Type.Bottom ? SABannerAd.BannerPosition.Bottom:
        F.throws<SABannerAd.BannerPosition>(new ArgumentException($"Unknown banner type {type}"));
    }

    /// <summary>
    /// The size comes from the config per position, so Top and Bottom banners can differ; other
    /// types throw as in convert.
    /// </summary>
    public static SABannerAd.BannerSize convertSize(BannerCfg.Type type, SuperAwesomeCfg cfg) {
      return
        type == BannerCfg.Type.Top ? cfg.topBannerSize:
        type == BannerCfg.Type.Bottom ? cfg.bottomBannerSize:
        F.throws<SABannerAd.BannerSize>(new ArgumentException($"Unknown banner type {type}"));
    }

    /// <summary>
    /// The config supplies no color, so the banner gets the default BannerColor value.
    /// </summary>
    public static Future<Option<SABannerAd>> createBanner(
      AdNetwork network, BannerCfg.Type type, SuperAwesomeCfg cfg
    ) => createBanner(
      network, cfg.bannerId, convert(type), convertSize(type, cfg), default(SABannerAd.BannerColor), cfg.isParentalGateEnabled
    );

    public static Future<Option<SABannerAd>> createBanner(
      AdNetwork network, int placementId,
      SABannerAd.BannerPosition positon, SABannerAd.BannerSize size, SABannerAd.BannerColor color,
      bool parentalGateEnabled
    ) => createAd(network, "banner", placementId, ad => {
      // The builder runs only after the loader has delivered an SAAd. DontDestroyOnLoad keeps the
      // banner's GameObject alive across scene loads.
      var banner = SABannerAd.createInstance();
      UnityEngine.Object.DontDestroyOnLoad(banner.gameObject);
      banner.setAd(ad);
      banner.position = positon;
      banner.size = size;
      banner.color = color;
      banner.isParentalGateEnabled = parentalGateEnabled;
      banner.adDelegate = withDebugStatements(network, "banner", new SAAdInterfaceDelegateHandler());
      return banner;
    });

    public static Future<Option<SAInterstitialAd>> createInterstitial(AdNetwork network, SuperAwesomeCfg cfg) =>
      createInterstitial(network, cfg.interstitialId, cfg.isParentalGateEnabled);

    public static Future<Option<SAInterstitialAd>> createInterstitial(AdNetwork network, int placementId, bool parentalGateEnabled) =>
      createAd(network, "interstitial", placementId, ad => {
        var interstitial = SAInterstitialAd.createInstance();
        UnityEngine.Object.DontDestroyOnLoad(interstitial.gameObject);
        interstitial.setAd(ad);
        interstitial.adDelegate = withDebugStatements(network, "interstitial", new SAAdInterfaceDelegateHandler());
        interstitial.isParentalGateEnabled = parentalGateEnabled;
        return interstitial;
      });

    public static Future<Option<SAVideoAd>> createVideo(AdNetwork network, SuperAwesomeCfg cfg) =>
      createVideo(network, cfg.videoId, cfg.isParentalGateEnabled);

    public static Future<Option<SAVideoAd>> createVideo(AdNetwork network, int placementId, bool parentalGateEnabled) =>
      createAd(network, "video", placementId, ad => {
        var video = SAVideoAd.createInstance();
        UnityEngine.Object.DontDestroyOnLoad(video.gameObject);
        video.setAd(ad);
        video.adDelegate = withDebugStatements(network, "video", new SAAdInterfaceDelegateHandler());
        // Videos get a second, video-specific delegate; its overload takes no type label because
        // every event it logs is already video-only.
        video.videoAdDelegate = withDebugStatements(network, new SAVideoAdInterfaceDelegateHandler());
        video.isParentalGateEnabled = parentalGateEnabled;
        return video;
      });

    /// <summary>
    /// A load failure completes the future successfully with None rather than with an error, so
    /// callers see either a ready ad or nothing.
    /// </summary>
    public static Future<Option<A>> createAd<A>(AdNetwork network, string type, int placementId, Fn<SAAd, A> createAd) =>
      Future.a<Option<A>>(p => {
        var adLoader = SALoader.createInstance();
        // The loader's GameObject is also kept across scene loads so its delegate can still fire
        // after a scene change.
        UnityEngine.Object.DontDestroyOnLoad(adLoader.gameObject);
        adLoader.loaderDelegate = new SALoaderDelegateHandler(
          ad => p.completeSuccess(createAd(ad).some()),
          _ => onAdFailedToLoad(network, type, placementId, p)
        );
        adLoader.loadAd(placementId);
      });

    public static void onAdFailedToLoad<A>(
      AdNetwork network, string type, int placementId, Promise<Option<A>> p
    ) {
      // The failure is logged only in debug builds; in every case the promise still completes,
      // with None.
      if (isDebug) rdebug($"{network} {type} ad load failed ({nameof(placementId)}={placementId})");
      p.completeSuccess(F.none<A>());
    }

    /// <summary>
    /// Appends a logger to each event, which receives the placement id as an int. It returns the
    /// same handler so it can be used inline in an assignment.
    /// </summary>
    public static SAAdInterfaceDelegateHandler withDebugStatements(AdNetwork network, string type, SAAdInterfaceDelegateHandler handler) {
      if (isDebug) {
        handler.onAdWasShown +=
          logger<int>(network, $"{type} {nameof(SAAdInterfaceDelegateHandler.onAdWasShown)}, placement id");
        handler.onAdFailedToShow +=
          logger<int>(network, $"{type} {nameof(SAAdInterfaceDelegateHandler.onAdFailedToShow)}, placement id");
        handler.onAdWasClicked +=
          logger<int>(network, $"{type} {nameof(SAAdInterfaceDelegateHandler.onAdWasClicked)}, placement id");
        handler.onAdWasClosed +=
          logger<int>(network, $"{type} {nameof(SAAdInterfaceDelegateHandler.onAdWasClosed)}, placement id");
        handler.onAdHasIncorrectPlacement +=
          logger<int>(network, $"{type} {nameof(SAAdInterfaceDelegateHandler.onAdHasIncorrectPlacement)}, placement id");
      }
      return handler;
    }

    public static SAVideoAdInterfaceDelegateHandler withDebugStatements(AdNetwork network, SAVideoAdInterfaceDelegateHandler handler) {
      if (isDebug) {
        handler.onAdStarted +=
          logger<int>(network, $"{nameof(SAVideoAdInterfaceDelegateHandler.onAdStarted)}, placement id");
        handler.onVideoStarted +=
          logger<int>(network, $"{nameof(SAVideoAdInterfaceDelegateHandler.onVideoStarted)}, placement id");
        handler.onVideoReachedFirstQuartile +=
          logger<int>(network, $"{nameof(SAVideoAdInterfaceDelegateHandler.onVideoReachedFirstQuartile)}, placement id");
        handler.onVideoReachedMidpoint +=
          logger<int>(network, $"{nameof(SAVideoAdInterfaceDelegateHandler.onVideoReachedMidpoint)}, placement id");
        handler.onVideoReachedThirdQuartile +=
          logger<int>(network, $"{nameof(SAVideoAdInterfaceDelegateHandler.onVideoReachedThirdQuartile)}, placement id");
        handler.onVideoEnded +=
          logger<int>(network, $"{nameof(SAVideoAdInterfaceDelegateHandler.onVideoEnded)}, placement id");
        handler.onAdEnded +=
          logger<int>(network, $"{nameof(SAVideoAdInterfaceDelegateHandler.onAdEnded)}, placement id");
        handler.onAllAdsEnded +=
          logger<int>(network, $"{nameof(SAVideoAdInterfaceDelegateHandler.onAllAdsEnded)}, placement id");
      }
      return handler;
    }

    public static void dcRegisterTesting(DConsoleRegistrar r) {
      // The commands act on the SDK singleton, so test mode affects every ad created afterwards.
      var sa = SuperAwesome.SuperAwesome.instance;
      r.register("Enable test mode", sa.enableTestMode);
      r.register("Disable test mode", sa.disableTestMode);
      r.register("Test mode?", sa.isTestingEnabled);
    }

    public static void dcRegisterAdShow<A>(
      string name, DConsoleRegistrar r,
      Fn<Future<Option<A>>> createAd, Act<A> playAd, Act<A> hideAd = null
    ) {
      // None means no ad has been requested. Some holds the pending or completed load.
      var adFOpt = F.none<Future<Option<A>>>();
      // Yields an ad only when the future has completed with Some(ad); a pending, failed or empty
      // load yields nothing for Show or Hide to act on.
      var hasObjFn = new HasObjFn<A>(() => adFOpt.flatMap(f => f.pureValue.flatten()));
      // The cast selects the register overload that takes a function returning a value.
      r.register(
        $"Create {name}",
        (Fn<Option<Future<Option<A>>>>) (() => adFOpt = createAd() .some())
      );
      // This stays true from Create until Clear, even after the load has finished.
      r.register($"Loading {name}?", () => adFOpt.isDefined);
      r.register($"{name} failure?", () => adFOpt.flatMap(f => f.pureError));
      r.register($"{name} loaded?", () => adFOpt.flatMap(f => f.pureValue));
      r.register($"Show {name}", hasObjFn, playAd);
      if (hideAd != null) r.register($"Hide {name}", hasObjFn, hideAd);
      // Clear only drops the reference; the SDK object and its GameObject are not destroyed here.
      r.register($"Clear {name}", () => adFOpt = adFOpt.none);
    }

    public static InterstitialFns createInterstitialFns<A>(AdNetwork NETWORK, Fn<Future<Option<A>>> createAd, Act<A> playAd) {
      var interstitialFOpt = F.none<Future<Option<A>>>();
      return new InterstitialFns(
        NETWORK,
        new RefreshInterstitialFn(() => {
          // The refresh rule works like this: with no future, refresh is true; while the load is
          // pending, value is None, so it is false; once completed with an error or with None, it
          // is true; with Some(ad), it is false. So calling refresh repeatedly never starts a
          // second load while one is in flight or an ad is ready.
          var refresh = interstitialFOpt.fold(true, f => f.value.fold(false, _ => _.isError || _.toOption.flatten().isEmpty));
          if (refresh) interstitialFOpt = createAd().some();
        }),
        new ShowInterstitialFn(() => Future.successful(
          interstitialFOpt
            .flatMap(f => f.pureValue.flatten())
            .fold(
              false,
              ad => {
                // The ad plays synchronously, and the result reports true. If no loaded ad exists,
                // Show returns false and does not start a load.
                playAd(ad);
                // Clearing the reference makes the next refresh call load a fresh interstitial
                // instead of replaying this one.
                interstitialFOpt = interstitialFOpt.none;
                return true;
              }
            )
        ))
      );
    }
  }
}
