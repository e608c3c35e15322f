/*
 * Registers the InLocoMedia network for Android as a factory with an init step, a banner builder
 * and an interstitial builder, leaving the last two slots null. Init sets the SDK options (ads
 * key, secret, log flag) and calls init on the UI thread. When the debug console is enabled, it
 * also registers actions that create and drive a test banner and interstitial. The banner builder
 * makes one InLocoMediaBanner per call and wraps show and hide. The interstitial builder keeps one
 * captured interstitial that refresh replaces when it is missing or failed, and that show
 * consumes.
 */
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  class InLocoMediaAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.InLocoMedia;

    public static readonly AdNetworkProvider.Factory<Unit> factory =
      new AdNetworkProvider.Factory<Unit>(
        AdNetwork.InLocoMedia, new[] { RuntimePlatform.Android },
        config => {
          // The options object is built and configured before it is passed to init, all inside the
          // same runOnUI block.
          AndroidActivity.runOnUI(() => {
            var options = Droid.csjo(
              Droid.jc("in.ubee.api.UbeeOptions"), "getInstance", AndroidActivity.current
            );
            options.Call("setAdsKey", config.inLocoMedia.appId, config.inLocoMedia.appSecret);
            options.Call("setLogEnabled", Log.isDebug);
            
            //Initialization
            var ubee = Droid.jc("in.ubee.api.Ubee");
            ubee.CallStatic("init", AndroidActivity.current, options);
          });

          if (DConsole.enabled) {
            var d = DConsole.instance.registrarFor(AdNetwork.InLocoMedia.ToString());
            InLocoMediaBanner banner = null;
            // The lambda reads the captured variable on each call, so every console action targets
            // the most recently created banner; it stays null until a create action runs.
            HasObjFn<InLocoMediaBanner> bannerOpt = () => F.opt(banner);
            
            foreach (var type in bannerTypes)
              d.register($"Create Banner {type}", () => banner = new InLocoMediaBanner(type));

            d.register("Banner Loaded?", bannerOpt, a => a.loaded);
            d.register("Show banner", bannerOpt, a => a.onResume());
            d.register("Hide banner", bannerOpt, a => a.onPause());
            
            InLocoMediaInterstitial interstitial = null;
            HasObjFn<InLocoMediaInterstitial> interstitialOpt = () => F.opt(interstitial);
            
            d.register(
              "Create interstitial", () => interstitial = new InLocoMediaInterstitial()
            );
            d.register("Interstitial failed?", interstitialOpt, a => a.hasFailed());
            d.register("Interstitial ready?", interstitialOpt, a => a.isReady());
            d.register("Interstitial show", interstitialOpt, a => a.show());
          }

          // This network needs no shared per-builder data, so the factory data is just F.unit.
          return createData(F.unit);
        },
        (data, type) => {
          if (Log.isDebug) Log.rdebug("inlocomedia banners opt");
          var banner = new InLocoMediaBanner(type);
          return new BannerFns(
            AdNetwork.InLocoMedia,
            new ShowBannerFn(() => {
              // Show reports false and leaves the view hidden until the banner says it is loaded.
              if (banner.loaded) {
                banner.onResume();
                return true;
              }
              else return false;
            }),
            new HideBannerFn(banner.onPause)
          );
        },
        data => {
          // One interstitial reference is shared by the refresh and show closures of this
          // InterstitialFns; null means nothing was requested yet or the last ad was already
          // shown.
          InLocoMediaInterstitial interstitial = null;
          return new InterstitialFns(
            AdNetwork.InLocoMedia,
            new RefreshInterstitialFn(() => {
              // An existing interstitial that has not failed is kept even while still loading, so
              // repeated refreshes do not start new requests; only a failed one is replaced.
              if (interstitial != null && !interstitial.hasFailed()) {
                Log.rdebug("InLocoMedia interstitial already loaded");
                return;
              }
              if (Log.isDebug) Log.rdebug("Requesting InLocoMedia interstitial");
              interstitial = new InLocoMediaInterstitial();
            }),
            new ShowInterstitialFn(() => {
              if (interstitial != null && interstitial.isReady()) {
                interstitial.show();
                // Clearing after show makes the next refresh request a fresh ad instead of reusing
                // the shown one.
                interstitial = null;
                return Future.successful(true);
              }
              return Future.successful(false);
            })
          );
        },
        null,
        null
     );
  }
}
