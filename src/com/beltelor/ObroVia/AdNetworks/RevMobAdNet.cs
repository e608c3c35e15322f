/*
 * Connects the RevMob SDK on Android. Setup starts the SDK, attaches a RevMobCallbacks component
 * on a new GameObject as its listener, and packs config, SDK and callbacks into RevMobFactoryData.
 * The banner, interstitial and rewarded setups then drive the SDK object directly. They read
 * readiness from the callbacks' streams, which each setup subscribes to and keeps in its own
 * closure state.
 */
using System;
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using static com.beltelor.ObroVia.AdNetworks.BannerFns;

namespace com.beltelor.ObroVia.AdNetworks {
  class RevMobAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.RevMob;

    public static readonly AdNetworkProvider.Factory<RevMobFactoryData> factory =
      new AdNetworkProvider.Factory<RevMobFactoryData>(
        NETWORK, new[] { RuntimePlatform.Android },
        config => {
          RevMob.Active = true;
          var revmob = RevMob.Start(null);
          var callbacksGO = new GameObject("revmob callbacks");
          var callbacks = callbacksGO.AddComponent<RevMobCallbacks>();
          revmob.SetListener(callbacks);
          
          revmob.SetTimeoutInSeconds(2);
          if (Log.isDebug) RevMob.EnableLogs();
          // Test mode commands exist only when the debug console is enabled, and each one captures
          // the same started SDK object.
          if (DConsole.enabled) {
            var registrar = DConsole.instance.registrarFor(NETWORK.ToString());
            foreach (var test in F.arr(
              RevMob.Test.Enabled, RevMob.Test.Enabled_With_Fill, 
              RevMob.Test.Disabled
            ))
              registrar.register(
                $"Set testing mode {test}",
                () => revmob.SetTestingMode(test)
              );
          }

          return createData(new RevMobFactoryData(
            config.revmob, revmob, callbacks
          ));
        },
        setupBanners: (data, type) => {
          // The rect and position are resolved once per banner type, so an unknown type throws
          // here at setup, not when showing.
          var rect = rectSolver(type, data.config);
          var pos = convert(type);

          return new BannerFns(
            NETWORK,
            () => {
              // Rect coordinates are truncated to ints, so an xMin of 10.7 becomes 10; show always
              // reports true, without a loaded check.
              data.revmob.ShowBanner(pos, (int) rect.xMin, (int) rect.yMin, (int) rect.width, (int) rect.height);
              return true;
            },
            () => {
              data.revmob.HideBanner();
            }
          );
        },
        setupInterstitials: data => {
          var interstitialReady = false;
          data.callbacks.interstitialReceived
            .subscribe(_ => interstitialReady = true);
          data.callbacks.interstitialShown
            .subscribe(_ => interstitialReady = false);

          Option<RevMobFullscreen> interstitial = F.none<RevMobFullscreen>();
          
          return new InterstitialFns(
            NETWORK, 
            () => {
              // A new fullscreen ad is created only when none is ready, and the previous one is
              // released first, so at most one is held.
              if (!interstitialReady) {
                interstitial.each(a => a.Release());
                interstitial = F.opt(data.revmob.CreateFullscreen());
              }
            },
            () => Future.successful(
              interstitialReady 
              && interstitial.tap(ad => {
                ad.Show();
              }).isDefined
            )
          );
        },
        setupIncentivized: data => {
          var hasRewarded = RxRef.a(false);
          data.callbacks.incentivizedReceived
            .subscribe(_ => hasRewarded.value = true);

          // Created whenever the session reports started, and recreated after each show so the
          // next one is prepared.
          RevMobFullscreen rewarded = null; 
          data.callbacks.sessionStarted.subscribe(started => {
            if (started) rewarded = data.revmob.CreateRewardedVideo();
          });
          
          return new IncentivizedFns(
            NETWORK, hasRewarded,
            () => {
              // A finished event resolves true and a close without finishing resolves false;
              // whichever completes the promise first decides.
              var future = Future.a<bool>(p => {
                data.callbacks.incentivizedFinished.toFuture().onSuccess(_ => p.tryCompleteSuccess(true));
                data.callbacks.incentivizedClosed.toFuture().onSuccess(_ => p.tryCompleteSuccess(false));
              });
              rewarded.ShowRewardedVideo();
              // The reward flag is cleared right after showing, so hasRewarded stays false until
              // the new video reports received.
              hasRewarded.value = false;
              rewarded = data.revmob.CreateRewardedVideo();
              return future;
            }
          );
        },
        setupOfferwall: null
      );

    /// <summary>
    /// Carries what setup produced to the other setups: the config for banner rects, the started
    /// SDK, and the listener component.
    /// </summary>
    internal struct RevMobFactoryData {
      public readonly RevMobCfg config;
      public readonly RevMob revmob;
      public readonly RevMobCallbacks callbacks;

      public RevMobFactoryData(
        RevMobCfg config, RevMob revmob, RevMobCallbacks callbacks
      ) {
        this.config = config;
        this.revmob = revmob;
        this.callbacks = callbacks;
      }
    }

    /// <summary>
    /// Top and Bottom use the configured rects; any other type throws an ArgumentException.
    /// </summary>
    static Rect rectSolver(BannerCfg.Type type, RevMobCfg config) {
      switch (type) {
        case BannerCfg.Type.Top: return config.topBannerRect;
        case BannerCfg.Type.Bottom: return config.bottomBannerRect;
        default: return F.throws<Rect>(new ArgumentException($"Unknown banner type: {type}"));
      }
    }
    
    static RevMob.Position convert(BannerCfg.Type type) {
      switch (type) {
        case BannerCfg.Type.Top: return RevMob.Position.TOP_CENTER;
        case BannerCfg.Type.Bottom: return RevMob.Position.BOTTOM_CENTER;
        default: return F.throws<RevMob.Position>(new ArgumentException($"Unknown banner type: {type}"));
      }
    }
  }
}
