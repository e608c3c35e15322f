/*
 * Builds the AdMob entry for the ad-network factory on Android, supporting banners and
 * interstitials through the Prime31 AdMob plugin. Init turns the configured publisher, banner and
 * interstitial ids into full unit ids held in AdMobData. That data is passed to the banner and
 * interstitial setup steps. Banner type maps to a size and screen position through two helper
 * methods that throw on any type other than Top or Bottom. Interstitials are requested on refresh
 * only when none is loaded, and shown only when one is ready.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Logger = com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.ObroVia.AdNetworks {
  class AdMobAdNet : AdNetworkProviderHelpers {
    public static readonly AdNetworkProvider.Factory<AdMobData> factory = new AdNetworkProvider.Factory<AdMobData>(
      AdNetwork.AdMob, new [] { RuntimePlatform.Android },
      config => {
        var data = new AdMobData(
          publisherId: config.admob.publisherId,
          bannerId: config.admob.bannerId,
          interstitialId: config.admob.interstitialId
        );

        if (Logger.Log.isDebug) {
          Prime31.AdMob.receivedAdEvent +=
            logger0(AdNetwork.AdMob, "receivedAdEvent");
          Prime31.AdMob.failedToReceiveAdEvent +=
            logger<string>(AdNetwork.AdMob, "failedToReceiveAdEvent");

          Prime31.AdMob.interstitialReceivedAdEvent +=
            logger0(AdNetwork.AdMob, "interstitialReceivedAdEvent");
          Prime31.AdMob.interstitialFailedToReceiveAdEvent +=
            logger<string>(AdNetwork.AdMob, "interstitialFailedToReceiveAdEvent");
        }

        // childDirected is optional; when it is absent, the child-directed tag is not set here.
        config.admob.childDirected.each(childDirected => {
          if (Logger.Log.isDebug) Logger.Log.rdebug("Admob setTagForChildDirectedTreatment: " + childDirected);
          Prime31.AdMob.setTagForChildDirectedTreatment(childDirected);
        });

        if (DConsole.enabled) {
          var registrar = DConsole.instance.registrarFor(AdNetwork.AdMob.ToString());
          // One console entry per value in bools, so the child-directed tag can be switched at
          // runtime.
          foreach (var b in bools)
            registrar.register($"ChildDirected={b}", () => Prime31.AdMob.setTagForChildDirectedTreatment(b));
          foreach (var type in bannerTypes)
            registrar.register($"Create {type} Banner", () => {
              // The same full banner id is passed for both id arguments.
              Prime31.AdMob.createBanner(
                data.bannerId, data.bannerId,
                getBannerSize(type), getBannerPosition(type)
              );
            });
          registrar.register("Destroy banner", Prime31.AdMob.destroyBanner);
          registrar.register(
            "Request interstitial",
            () => Prime31.AdMob.requestInterstital(data.interstitialId, data.interstitialId)
          );
          registrar.register("Interstitial ready?", Prime31.AdMob.isInterstitalReady);
          registrar.register("Display interstitial", Prime31.AdMob.displayInterstital);
        }

        return createData(data);
      },
      setupBanners: (d, type) => {
        var size = getBannerSize(type);
        var position = getBannerPosition(type);

        return new BannerFns(
          AdNetwork.AdMob,
          show: () => {
            if (Logger.Log.isDebug) Logger.Log.rdebug($"Showing admob banner [size:{size}] [position:{position}] [id:{d.bannerId}]");
            // Reports success as soon as the create call is made, without waiting for an ad to
            // load.
            Prime31.AdMob.createBanner(d.bannerId, d.bannerId, size, position);
            return true;
          },
          hide: Prime31.AdMob.destroyBanner
        );
      },
      setupInterstitials: d => {
        return new InterstitialFns(
          AdNetwork.AdMob,
          refresh: () => {
            if (Logger.Log.isDebug) Logger.Log.rdebug($"Requesting admob interstitial: {d.interstitialId}");
            // Skips the request when an interstitial is already loaded, so repeated refresh calls
            // do not request again.
            if (Prime31.AdMob.isInterstitalReady()) {
              if (Logger.Log.isDebug) Logger.Log.rdebug("Admob interstitial is already loaded");
            } else Prime31.AdMob.requestInterstital(d.interstitialId, d.interstitialId);
          },
          show: () => {
            // The future is true when display was started and false when nothing was loaded; it
            // does not wait for the ad to close.
            if (Prime31.AdMob.isInterstitalReady()) {
              Prime31.AdMob.displayInterstital();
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
    /// Top picks a fixed size by device class, 728x90 on tablets and 320x50 on phones; Bottom uses
    /// a smart banner; any other value throws IllegalStateException.
    /// </summary>
    static Prime31.AdMobBanner getBannerSize(BannerCfg.Type type) {
      if (type == BannerCfg.Type.Top)
        return isTablet ? Prime31.AdMobBanner.Tablet_728x90 : Prime31.AdMobBanner.Phone_320x50;
      if (type == BannerCfg.Type.Bottom)
        return Prime31.AdMobBanner.SmartBanner;
      throw new IllegalStateException("Unknown banner type: " + type);
    }

    static Prime31.AdMobLocation getBannerPosition(BannerCfg.Type type) {
      if (type == BannerCfg.Type.Top)
        return Prime31.AdMobLocation.TopCenter;
      if (type == BannerCfg.Type.Bottom)
        return Prime31.AdMobLocation.BottomCenter;
      throw new IllegalStateException("Unknown banner type: " + type);
    }

    /// <summary>
    /// Holds full ad-unit ids; publisherId is used only to build them and is not stored.
    /// </summary>
    internal struct AdMobData {
      public readonly string bannerId, interstitialId;

      public AdMobData(string publisherId, string bannerId, string interstitialId) {
        this.bannerId = fullId(publisherId, bannerId);
        this.interstitialId = fullId(publisherId, interstitialId);
      }

      /// <summary>
      /// Example: publisherId "pub-1" and id "22" give "ca-app-pub-1/22".
      /// </summary>
      static string fullId(string publisherId, string id) => $"ca-app-{publisherId}/{id}";
    }
  }
}
