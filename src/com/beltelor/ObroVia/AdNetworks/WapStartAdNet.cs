/*
 * WapStart: banners and interstitials through the Java bridge com.beltelor.wapstart.UnityBridge.
 * Two networks (WapStart, WapStart2) share it, each with its own configuration; banners take the
 * tablet size on tablets.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using static com.beltelor.LORVARELLib.Android.Droid;

namespace com.beltelor.ObroVia.AdNetworks {
  class WapStartAdNet : AdNetworkProviderHelpers {
    /// <summary>
    /// One Java class creates both the banners and the interstitials.
    /// </summary>
    static readonly AndroidJavaClass bridge = new AndroidJavaClass("com.beltelor.wapstart.UnityBridge");

    /// <summary>
    /// getCfg picks which configuration section to read, so the same code serves both WapStart and
    /// WapStart2.
    /// </summary>
    public static AdNetworkProvider.IFactory createFactory(AdNetwork network, Fn<LORVARELConfig, WapStartCfg> getCfg) =>
      new AdNetworkProvider.Factory<WapStartCfg>(
        network, new[] { RuntimePlatform.Android },
        config => createData(getCfg(config)),
        (cfg, type) => {
          // Each banner has its own listener and loaded flag; the flag becomes true on the first
          // onAdLoaded and is never set back to false.
          var listener = new WapStartAdListener(network);
          var loaded = false;
          listener.onLoaded += () => loaded = true;
          // Read once at creation, so the banner keeps the phone or tablet size it was created
          // with.
          var tablet = isTablet;
          var banner = new StandardBanner(bridge.csjo(
            "createBanner", cfg.appId, type == BannerCfg.Type.Top,
            tablet ? cfg.bannerTabletWidth : cfg.bannerWidth, tablet ? cfg.bannerTabletHeight : cfg.bannerHeight, listener
          ));
          // Loading at creation means show succeeds as soon as the listener has reported a load,
          // and returns false before that.
          banner.load();
          return standardBannerFns(network, banner, () => loaded);
        },
        cfg => standardInterstitialFns(network, new StandardInterstitial(bridge.csjo(
          "createInterstitial", cfg.appId, cfg.interstitialWidth, cfg.interstitialHeight, new WapStartAdListener(network)
        ))),
        null, null
      );
  }

  public class WapStartAdListener : BaseAdListener {
    readonly AdNetwork network;
    public event Action onLoaded;

    public WapStartAdListener(AdNetwork network) : base("com.beltelor.wapstart.IUnityAdListener") { this.network = network; }

    /// <summary>
    /// Raises onLoaded through the base class's invoke; the other callbacks only log when
    /// Log.isDebug is set.
    /// </summary>
    public void onAdLoaded() => invoke(onLoaded);
    public void onAdFailed() { if (Log.isDebug) Log.rdebug($"{network} ad failed"); }
    public void onAdShown() { if (Log.isDebug) Log.rdebug($"{network} ad shown"); }
    public void onAdClosed() { if (Log.isDebug) Log.rdebug($"{network} ad closed"); }
  }
}
