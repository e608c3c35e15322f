/*
 * Builds the AdColony entry for the ad-network factory, offering only interstitial video on
 * Android. Init configures the SDK with the app version, app id and zone id. It can also log SDK
 * events and registers debug-console actions. Interstitial setup tracks availability from the
 * SDK's availability event and shows a video only when the last reported state was available.
 */
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Logger = com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.ObroVia.AdNetworks {
  class AdColonyAdNet : AdNetworkProviderHelpers {
    public static readonly AdNetworkProvider.Factory<Unit> factory = new AdNetworkProvider.Factory<Unit>(
      AdNetwork.AdColony,
      new [] { RuntimePlatform.Android },
      cfg => {
        if (Logger.Log.isDebug) {
          AdColony.OnAdAvailabilityChange += (available, zoneId) =>
            log(AdNetwork.AdColony, "OnAdAvailabilityChange", $"[available:{available}] [zone id:{zoneId}]");
          AdColony.OnV4VCResult += (s, name, amount) =>
            log(AdNetwork.AdColony, "OnV4VCResult", $"[success:{s}] [name:{name}] [amount:{amount}]");
          AdColony.OnVideoStarted += () => log0(AdNetwork.AdColony, "OnVideoStarted");
          AdColony.OnVideoFinished += adShown => log(AdNetwork.AdColony, "OnVideoFinished", $"[ad shown:{adShown}]");
        }

        AdColony.Configure(
          ObroVia.appVersion, cfg.adColony.appId, cfg.adColony.zoneId
        );

        if (DConsole.enabled) {
          var registrar = DConsole.instance.registrarFor(AdNetwork.AdColony.ToString());
          registrar.register("Has Video?", AdColony.IsVideoAvailable);
          registrar.register("Show Video", AdColony.ShowVideoAd);
        }

        return createData(F.unit);
      },
      setupBanners: null,
      setupInterstitials: _ => {
        var isAvailable = false;
        // The zone id is ignored, so an availability change for any zone overwrites the flag; it
        // stays false until the first event arrives.
        AdColony.OnAdAvailabilityChange += (available, __) => {
          isAvailable = available;
        };

        return new InterstitialFns(
          AdNetwork.AdColony,
          refresh: () => { },
          show: () => {
            // The returned future completes at once with whether a show was attempted, not with
            // the outcome of the video.
            if (isAvailable) AdColony.ShowVideoAd();
            return Future.successful(isAvailable);
          }
        );
      },
      setupIncentivized: null,
      setupOfferwall: null
    );
  }
}
