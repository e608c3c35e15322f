/*
 * Registers Smaato as an Android-only ad network through one factory. A setup lambda turns the
 * config into FactoryData, and banner and interstitial builder lambdas then turn that data into
 * show/hide and request/show functions. Setup creates a single interstitial listener and a
 * reactive flag, interstitialShowing. The SDK's landing-page events write that flag, and so do the
 * listener's show and close events once interstitial functions are built. In debug builds, setup
 * logs the same events, and with the debug console on it registers manual commands for a banner
 * and an interstitial of its own.
 */
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using F = com.beltelor.LORVARELLib.Functional.F;

// ReSharper disable once CheckNamespace
namespace com.beltelor.ObroVia.AdNetworks {
  class SmaatoAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.Smaato;

    /// <summary>
    /// The second and third lambdas read cfg, interstitialListener and interstitialShowing from the
    /// FactoryData that the first lambda passes to createData.
    /// </summary>
    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK, new[] { RuntimePlatform.Android },
        config => {
          var cfg = config.smaato;
          // The local manager is not read again; the subscriptions below go through
          // SomaEventManager's static events.
          var manager = new GameObject().AddComponent<SomaEventManager>();
          var interstitialListener = new SmaatoInterstitialAdListener();

          // Log handlers are attached only if debug logging is on when setup runs; the
          // interstitial labels come out as, for example, "interstitial readyToShow".
          if (Log.isDebug) {
            SomaEventManager.onReceiveBannerEvent += logger0(AdNetwork.Smaato, "onReceiveBannerEvent");
            SomaEventManager.noAdAvailableEvent += logger0(AdNetwork.Smaato, "noAdAvailableEvent");
            SomaEventManager.onWillOpenLandingPageEvent += logger0(AdNetwork.Smaato, "onWillOpenLandingPageEvent");
            SomaEventManager.onWillCloseLandingPageEvent += logger0(AdNetwork.Smaato, "onWillCloseLandingPageEvent");
      
            interstitialListener.failedToLoadAd     += logger0(AdNetwork.Smaato, "interstitial {0}".F("failedToLoadAd"));
            interstitialListener.readyToShow        += logger0(AdNetwork.Smaato, "interstitial {0}".F("readyToShow"));
            interstitialListener.willOpenLandingPage+= logger0(AdNetwork.Smaato, "interstitial {0}".F("willOpenLandingPage"));
            interstitialListener.willClose          += logger0(AdNetwork.Smaato, "interstitial {0}".F("willClose"));
            interstitialListener.willShow           += logger0(AdNetwork.Smaato, "interstitial {0}".F("willShow"));
          }
          // The flag starts false and follows the landing page opening and closing; the
          // interstitial builder later adds willShow and willClose writes to the same ref.
          var interstitialShowing = RxRef.a(false);
          SomaEventManager.onWillOpenLandingPageEvent += () => interstitialShowing.value = true;
          SomaEventManager.onWillCloseLandingPageEvent += () => interstitialShowing.value = false;

          // The console commands act on the banner and interstitial held in these locals, not on
          // those the builders create; each Create command replaces its local, so later Show, Hide
          // and Load commands act on the newest object.
          if (DConsole.enabled) {
            var console = DConsole.instance.registrarFor(NETWORK.ToString());
            SmaatoBanner banner = null;
            SmaatoInterstitial interstitial = null;
            HasObjFn<SmaatoBanner> haveBanner = () => F.opt(banner);
            HasObjFn<SmaatoInterstitial> haveInter = () => F.opt(interstitial);

            foreach (var type in bannerTypes)
              console.register($"Create banner {type}", () => banner = new SmaatoBanner(config.smaato, type));
            console.register("Show banner", haveBanner,     n => n.show());
            console.register("Hide banner", haveBanner,     o => o.hide());
            // Adds one command per value in bools, each calling the plugin's auto-reload switch
            // directly.
            foreach (var enabled in bools)
              console.register($"autoReloadEnabled({enabled})",
                () => SomaUnityPlugin.setAutoReloadEnabled(enabled)
              );
            console.register($"Create interstitial",
              () => interstitial = new SmaatoInterstitial(config.smaato, interstitialListener)
            );
            console.register("Load interstitial",     haveInter, i => i.load());
            console.register("Has interstitial?",    haveInter, i => i.isInterstitialReady);
            console.register("Show interstitial",     haveInter, i => i.show());
          }

          // The same ref is passed as both values of AdNetworkSignals.
          return createData(
            new FactoryData(cfg, interstitialListener, interstitialShowing),
            new AdNetworkSignals(interstitialShowing, interstitialShowing)
          );
        },
        (data, type) => {
          var cfg = data.cfg;
          // This state is kept per banner position and captured by the closures below. Any
          // non-zero bannerReloadFrequency turns autoReload on: 30 gives frequency 30 with reload
          // enabled, while 0 leaves reload disabled.
          var bannerInited = false;
          var autoReload = cfg.bannerReloadFrequency != 0;
          var hasBanner = false;
          var banner = new SmaatoBanner(data.cfg, type);

          // These static subscriptions follow the latest SDK event: a received banner sets
          // hasBanner, and no ad or an opening landing page clears it.
          SomaEventManager.onReceiveBannerEvent += () => hasBanner = true;
          SomaEventManager.noAdAvailableEvent += () => hasBanner = false;
          SomaEventManager.onWillOpenLandingPageEvent += () => hasBanner = false;

          return new BannerFns(
            NETWORK,
            () => {
              if (Log.isDebug) Log.rdebug("Smaato: showing banner [position:{0}]".F(type));
              // The first call only sets bannerInited and returns false. Later calls show the
              // banner only if hasBanner is set, reapply the reload settings on the UI thread and
              // return true. For example, call 1 returns false, and call 2 after
              // onReceiveBannerEvent returns true.
              if (!bannerInited) bannerInited = true;
              else if (hasBanner) {
                banner.show();
                AndroidActivity.runOnUI(() => {
                  SomaUnityPlugin.setAutoReloadFrequency((int) cfg.bannerReloadFrequency);
                  SomaUnityPlugin.setAutoReloadEnabled(autoReload);
                });
                return true;
              }
              return false;
            },
            () => {
              // Hiding turns auto-reload off, so the show branch above has to switch it back on.
              banner.hide();
              AndroidActivity.runOnUI(() => {
                SomaUnityPlugin.setAutoReloadEnabled(false);
              });
            }
          );
        },
        data => {
          // Each run of this builder adds another pair of handlers to the one shared listener.
          data.interstitialListener.willClose += () => data.interstitialShowing.value = false;
          data.interstitialListener.willShow += () => data.interstitialShowing.value = true;
          var interstitial = new SmaatoInterstitial(data.cfg, data.interstitialListener);
          return new InterstitialFns(
            NETWORK, 
            () => {
              // A load is requested only when no ad is ready, so repeated calls while an ad waits
              // trigger no reload.
              if (!interstitial.isInterstitialReady) {
                Log.rdebug("Smaato: requesting interstitial");
                interstitial.load();
              }
            },
            () => {
              // Readiness is checked synchronously, and the future comes back already completed
              // with whether show was called.
              var ready = interstitial.isInterstitialReady;
              if (Log.isDebug) Log.rdebug("Smaato isInterstitialReady={0}".F(ready));
              if (ready) {
                Log.rdebug("Smaato: trying to show a ready interstitial");
                interstitial.show();
                return Future.successful(true);
              }
              return Future.successful(false);
            }
          );
        },
        null,
        null
      );
    
    /// <summary>
    /// Holds the setup output shared by both builders: the config, the single interstitial listener
    /// and the showing flag.
    /// </summary>
    internal struct FactoryData {
      public readonly SmaatoCfg cfg;
      public readonly SmaatoInterstitialAdListener interstitialListener;
      public readonly IRxRef<bool> interstitialShowing;
      public FactoryData(SmaatoCfg cfg, SmaatoInterstitialAdListener interstitialListener, IRxRef<bool> interstitialShowing) {
        this.cfg = cfg;
        this.interstitialListener = interstitialListener;
        this.interstitialShowing = interstitialShowing;
      }
    }
  }
}
