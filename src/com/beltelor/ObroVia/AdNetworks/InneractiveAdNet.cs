/*
 * Registers an Android-only ad network provider that shows banners and interstitials through a
 * Java bridge. The factory's first function initialises the SDK once and creates one banner
 * listener and one interstitial listener. It packs them with the config and the geocoding result
 * into FactoryData. The banner and interstitial functions later build ads from that same data, so
 * every ad of a kind reports through the same shared listener. Expanding a banner turns on the
 * UI-input signal until the banner collapses, and debug builds log every listener callback.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  class InneractiveAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.Inneractive;

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK, new[] { RuntimePlatform.Android },
        config => {
          var cfg = config.inneractive;

          // Verbose logging is set before init so that the init call itself is logged in debug
          // builds.
          if (Log.isDebug)
            InneractiveBridge.setLogLevel(AndroidLogLevel.VERBOSE);
          InneractiveBridge.init();

          var bannerListener = new InneractiveBannerAdListener();
          var interstitialListener = new InneractiveInterstitialAdListener();

          // Log handlers are attached before any ad exists, so the first load of every banner and
          // interstitial is logged.
          if (Log.isDebug) {
            setupDebugListeners(bannerListener);
            setupDebugListeners(interstitialListener);
          }

          var data = new FactoryData(
            bannerListener, interstitialListener, cfg, config.geocodeResult
          );

          if (DConsole.enabled) {
            var c = DConsole.instance.registrarFor(NETWORK.ToString());
            // Each foreach iteration has its own loop variable, so every console entry captures
            // its own level; the same holds for the bool loops below.
            foreach (var level in AndroidLogLevels.levels)
              c.register($"log level={level}", () => InneractiveBridge.setLogLevel(level));
            foreach (var b in bools)
              c.register($"video test mode={b}", () => InneractiveBridge.setVideoTestMode(b));

            // The toggle entries and the console banner entry share this flag, and the banner
            // entry reads it when it runs. Choose the top-banner setting first, then create the
            // banner.
            var isTopBanner = false;
            foreach (bool b in bools)
              c.register($"top banner={b}", () => { isTopBanner = b; });

            registerBannerDConsole(c, "banner", () => createBanner(data, isTopBanner));
            registerInterstitialDConsole(c, "interstitial", () => createInterstitial(data));
          }

          // Only banner expansion drives this flag; the sound signal passed next is a constant
          // false, so this network never mutes sound.
          var disableUiInput = RxRef.a(false);
          bannerListener.onExpanded += () => disableUiInput.value = true;
          bannerListener.onCollapsed += () => disableUiInput.value = false;

          var signals = new AdNetworkSignals(disableUiInput, RxRef.a(false));

          return createData(data, signals);
        },
        (data, type) => {
          // Only the Top banner type is placed at the top; every other type goes to the bottom.
          var ad = createBanner(data, type == BannerCfg.Type.Top);
          ad.load();

          var bannerLoaded = false;
          // The shared banner listener sets this flag, so any loaded banner reported there turns
          // it true, and it is never reset.
          data.bannerListener.onLoaded += () => { bannerLoaded = true; };

          return standardBannerFns(NETWORK, ad, () => bannerLoaded);
        },
        data => {
          var interstitial = createInterstitial(data);
          interstitial.load();

          // Tracks whether a loaded interstitial is waiting; it starts false, so a show before the
          // first load completes shows nothing.
          var adLoaded = false;
          data.interstitialListener.onLoaded += () => { adLoaded = true; };

          // Refresh starts a load only when no ad is waiting, so repeated refreshes do not reload
          // an ad that is already ready.
          return new InterstitialFns(NETWORK,
            new RefreshInterstitialFn(() => { if (!adLoaded) interstitial.load(); }),
            new ShowInterstitialFn(() => {
              // The result is captured before the flag is cleared. With an ad waiting, the future
              // completes with true, the flag goes false and the next load starts at once; with
              // none, it completes with false and nothing else happens.
              var didShow = adLoaded;
              if (adLoaded) {
                interstitial.show();
                adLoaded = false;
                interstitial.load();
              }
              return Future.successful(didShow);
            })
          );
        },
        null, null
      );

    /// <summary>
    /// Immutable bundle built once at init and handed to every banner and interstitial creation.
    /// </summary>
    struct FactoryData {
      public readonly InneractiveBannerAdListener bannerListener;
      public readonly InneractiveInterstitialAdListener interstitialListener;
      public readonly InneractiveCfg cfg;
      public readonly Option<LORVARELConfig.GeocodeResult> geocoding;

      public FactoryData(
        InneractiveBannerAdListener bannerListener, 
        InneractiveInterstitialAdListener interstitialListener, 
        InneractiveCfg cfg, 
        Option<LORVARELConfig.GeocodeResult> geocoding
      ) {
        this.bannerListener = bannerListener;
        this.interstitialListener = interstitialListener;
        this.cfg = cfg;
        this.geocoding = geocoding;
      }
    }
    
    /// <summary>
    /// Attaches logging for the callbacks common to both ad kinds, with each message prefixed by
    /// the ad kind so banner and interstitial lines can be told apart.
    /// </summary>
    static void setupBaseDebugListeners(string prefix, InneractiveBaseAdListener listener) {
      listener.onLoaded += logger0(NETWORK, $"{prefix} onLoaded");
      listener.onDefaultLoaded += logger0(NETWORK, $"{prefix} onDefaultLoaded");
      listener.onClick += logger0(NETWORK, $"{prefix} onClick");
      listener.onAdWillOpenExternalApp +=logger0(NETWORK, $"{prefix} onAdWillOpenExternalApp");
      listener.onInternalBrowserDismissed += logger0(NETWORK, $"{prefix} onInternalBrowserDismissed");
      listener.onFailure += logger<InneractiveBridge.ErrorCode>(NETWORK, $"{prefix} onFailure");
    }
    static void setupDebugListeners(InneractiveBannerAdListener listener) {
      setupBaseDebugListeners("banner", listener);
      var ifcPrefix = "banner";
      listener.onCollapsed += logger0(NETWORK, $"{ifcPrefix} onCollapsed");
      listener.onExpanded += logger0(NETWORK, $"{ifcPrefix} onExpanded");
      listener.onResized += logger0(NETWORK, $"{ifcPrefix} onResized");
    }
    static void setupDebugListeners(InneractiveInterstitialAdListener listener) {
      setupBaseDebugListeners("interstitial", listener);
      var ifcPrefix = "interstitial";
      listener.onShow += logger0(NETWORK, $"{ifcPrefix} onShow");
      listener.onDismiss += logger0(NETWORK, $"{ifcPrefix} onDismiss");
      listener.onVideoCompleted += logger0(NETWORK, $"{ifcPrefix} onVideoCompleted");
    }
    
    /// <summary>
    /// The zip code is empty when there is no geocoding result or the result has no zip code; age,
    /// gender and keywords come straight from config.
    /// </summary>
    static InneractiveBanner createBanner(FactoryData data, bool isTopBanner) => new InneractiveBanner(
      appId: data.cfg.bannerAppId, isTopBanner: isTopBanner,
      listener: data.bannerListener, refreshInterval: data.cfg.bannerRefreshInterval,
      age: data.cfg.age, gender: data.cfg.gender,
      zipCode: data.geocoding.flatMap(_ => _.zipCode), keywords: data.cfg.keywords
    );

    static InneractiveInterstitial createInterstitial(FactoryData data) => new InneractiveInterstitial(
      appId: data.cfg.interstitialAppId, age: data.cfg.age, gender: data.cfg.gender,
      zipCode: data.geocoding.flatMap(_ => _.zipCode), keywords: data.cfg.keywords,
      showMuteButton: data.cfg.interstitialShowMuteButton, listener: data.interstitialListener
    );
  }
}
