/*
 * Registers StartApp as an Android-only ad network through one factory. Its setup step builds the
 * SDK wrapper and four listeners from config, and its later builders produce banner, interstitial
 * and offerwall functions from that FactoryData. Banners are added and removed by position using
 * the configured banner type. Interstitial readiness is a local flag, set by the load listener and
 * cleared on show. The offerwall uses a second wrapper, preloads when built, requests the next
 * wall after each show and exposes readiness as a reactive ref.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using StartApp;
using UnityEngine;
using F = com.beltelor.LORVARELLib.Functional.F;

// ReSharper disable once CheckNamespace
namespace com.beltelor.ObroVia.AdNetworks {
  class StartAppAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.StartApp;

    /// offerwallLoadListener and offerwallShowListener are needed to keep a strong references for listeners.
    /// Otherwise they could be garbage collected and you will get the exception
    /// "receiving message from a Thread that is not running Looper" in android.
    internal struct FactoryData {
      public readonly StartAppWrapper ads;
      public readonly StartAppCfg cfg;
      /// <summary>
      /// There is one load and display listener pair for interstitials and one for the offerwall,
      /// and the builders subscribe to them.
      /// </summary>
      public readonly StartAppAdEventListener interstitialLoadListener;
      public readonly StartAppAdDisplayListener intersitialShowListener;
      public readonly StartAppAdEventListener offerwallLoadListener;
      public readonly StartAppAdDisplayListener offerwallShowListener;

      public FactoryData(
        StartAppWrapper ads, StartAppCfg cfg, StartAppAdEventListener interstitialLoadListener,
        StartAppAdDisplayListener intersitialShowListener, StartAppAdEventListener offerwallLoadListener,
        StartAppAdDisplayListener offerwallShowListener
      ) {
        this.ads = ads;
        this.cfg = cfg;
        this.interstitialLoadListener = interstitialLoadListener;
        this.intersitialShowListener = intersitialShowListener;
        this.offerwallLoadListener = offerwallLoadListener;
        this.offerwallShowListener = offerwallShowListener;
      }
    }

    /// <summary>
    /// Maps a banner position to the wrapper's position; any value other than Top or Bottom throws.
    /// </summary>
    static StartAppWrapper.BannerPosition convert(BannerCfg.Type type) {
      switch (type) {
        case BannerCfg.Type.Top: return StartAppWrapper.BannerPosition.TOP;
        case BannerCfg.Type.Bottom: return StartAppWrapper.BannerPosition.BOTTOM;
        default: throw new ArgumentException("Unknown banner type: " + type);
      }
    }

    /// <summary>
    /// These arrays hold every value of the wrapper enums and are used only to list console
    /// commands.
    /// </summary>
    static readonly StartAppWrapper.BannerType[] startAppBannerTypes =
      (StartAppWrapper.BannerType[]) Enum.GetValues(typeof(StartAppWrapper.BannerType));
    static readonly StartAppWrapper.InterstitialMode[] interstitialModes =
      (StartAppWrapper.InterstitialMode[]) Enum.GetValues(typeof(StartAppWrapper.InterstitialMode));

    public static readonly AdNetworkProvider.IFactory factory = 
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK,
        RuntimePlatform.Android.Yield(),
        config => {
          var cfg = config.startApp;
          // Banners and interstitials share this wrapper; the offerwall builder creates a separate
          // one from the same ids.
          var ads = new StartAppWrapper(cfg.ids.appId, cfg.ids.developerId, cfg.enableReturnAds);

          var interstitialLoadListener = new StartAppAdEventListener();
          var intersitialShowListener = new StartAppAdDisplayListener();
          var offerwallLoadListener = new StartAppAdEventListener();
          var offerwallShowListener = new StartAppAdDisplayListener();

          if (Log.isDebug) {
            // Each tuple holds a prefix with its load and display listeners, so the log labels
            // read, for example, "offerwall receiveAd".
            foreach (var t in new[] {
              F.t("interstitial", interstitialLoadListener, intersitialShowListener),
              F.t("offerwall", offerwallLoadListener, offerwallShowListener)
            }) {
              t.ua((prefix, loadListener, showListener) => {
                loadListener.receiveAd += logger0(NETWORK, "{0} {1}".F(prefix, "receiveAd"));
                loadListener.failedToReceiveAd += logger0(NETWORK, "{0} {1}".F(prefix, "failedToReceiveAd"));

                showListener.onAdClicked += logger0(NETWORK, "{0} {1}".F(prefix, "onAdClicked"));
                showListener.onAdDisplayed += logger0(NETWORK, "{0} {1}".F(prefix, "onAdDisplayed"));
                showListener.onAdHidden += logger0(NETWORK, "{0} {1}".F(prefix, "onAdHidden"));
              });
            }
          }

          if (DConsole.enabled) {
            var console = DConsole.instance.registrarFor(
              NETWORK.ToString()
            );

            // For each position, the console gets one show command per StartApp banner type plus
            // one hide command. If bannerTypes held 2 positions and the enum 3 values, that would
            // make 2×(3+1)=8 commands.
            foreach (var type in bannerTypes) {
              foreach (var startAppType in startAppBannerTypes)
                console.register(
                  "Show Banner {0} {1}".F(startAppType, type), () => ads.addBanner(startAppType, convert(type))
                );
              console.register(
                "Hide Banner {0}".F(type), () => ads.removeBanner(convert(type))
              );
            }

            // Console loads use the interstitial load listener, so a resulting receiveAd also sets
            // the builder's hasInterstitial flag once that builder has subscribed.
            foreach (var mode in interstitialModes)
              console.register(
                "Load Interstitial {0}".F(mode), 
                () => ads.loadAd(mode, interstitialLoadListener)
              );
          }

          return createData(new FactoryData(
            ads, cfg, interstitialLoadListener, intersitialShowListener, 
            offerwallLoadListener, offerwallShowListener
          ));
        },

        (data, type) => new BannerFns(
          NETWORK,
          () => {
            if (Log.isDebug) Log.rdebug("StartApp: showing banner [type:{0}, position:{1}]".F(
              data.cfg.bannerType, type
            ));
            // Banner show reports true at once, without waiting for an ad to load.
            data.ads.addBanner(data.cfg.bannerType, convert(type));
            return true;
          },
          () => data.ads.removeBanner(convert(type))
        ),
        data => {
          // Any receiveAd on the shared load listener sets this flag; a failed load leaves it
          // unchanged.
          var hasInterstitial = false;
          data.interstitialLoadListener.receiveAd += () => hasInterstitial = true;

          return new InterstitialFns(
            NETWORK,
            () => {
              if (Log.isDebug) Log.rdebug("StartApp: requesting interstitial: {0}".F(data.cfg.interstitialMode));
              data.ads.loadAd(data.cfg.interstitialMode, data.interstitialLoadListener);
            },
            () => {
              // The flag is cleared before showAd, so a second show returns false until another ad
              // arrives: load then show gives true, and showing again gives false.
              if (hasInterstitial) {
                hasInterstitial = false;
                data.ads.showAd(data.intersitialShowListener);
                return Future.successful(true);
              }
              return Future.successful(false);
            }
          );
        },
        null,
        data => {
          // Offerwall readiness starts false and turns true on a receiveAd from the offerwall load
          // listener.
          var ready = RxRef.a(false);
          var cfg = data.cfg;
          var wrapper = new StartAppWrapper(cfg.ids.appId, cfg.ids.developerId, cfg.enableReturnAds);

          data.offerwallLoadListener.receiveAd += () => ready.value = true;

          Action requestAd = () => wrapper.loadAd(
            StartAppWrapper.InterstitialMode.OfferWall, 
            data.offerwallLoadListener
          );
          // Preloads one offer wall when this builder runs.
          requestAd();

          return new LorvarelOfferwall(new GameHandledOfferwallFns(
            NETWORK, ready,
            () => {
              // Show marks the wall not ready, shows it and requests the next one, so ready turns
              // true again only after the following receiveAd.
              ready.value = false;
              wrapper.showAd(data.offerwallShowListener);
              requestAd();
            }
          ));
        }
      );
  }
}
