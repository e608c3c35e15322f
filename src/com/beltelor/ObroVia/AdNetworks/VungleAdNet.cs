/*
 * Vungle: one video at a time, shown as an interstitial or as a rewarded video.
 */
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  class VungleAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.Vungle;

    /// <summary>
    /// Set by adPlayableEvent and handed to IncentivizedFns as the readiness value.
    /// </summary>
    static readonly IRxRef<bool> available = RxRef.a(false);
    /// <summary>
    /// The future of the rewarded video now playing, completed by onAdFinishedEvent.
    /// </summary>
    static Option<FutureImpl<bool>> rewarded = F.none<FutureImpl<bool>>();

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<Unit>(
        NETWORK, new[] { RuntimePlatform.Android },
        config => {
          Vungle.adPlayableEvent += playable => available.value = playable;
          Vungle.onAdFinishedEvent += args => {
            log(NETWORK, "onAdFinishedEvent completed", args.IsCompletedView);
            // Any finished ad completes a pending rewarded future with whether it was watched to
            // the end, then clears it; when nothing is pending the event is only logged.
            rewarded.each(f => f.tryCompleteSuccess(args.IsCompletedView));
            rewarded = F.none<FutureImpl<bool>>();
          };
          Vungle.init(config.vungle.appId);
          return createData(F.unit);
        },
        null,
        _ => new InterstitialFns(
          NETWORK,
          () => { },
          () => {
            if (!Vungle.isAdvertAvailable()) return Future.successful(false);
            Vungle.playAd();
            return Future.successful(true);
          }
        ),
        _ => new IncentivizedFns(
          NETWORK,
          available,
          () => {
            var f = new FutureImpl<bool>("Vungle incentivized");
            rewarded = F.some(f);
            // f stays pending until onAdFinishedEvent reports the end of this video.
            Vungle.playAd(incentivized: true);
            return f;
          }
        ),
        null
      );
  }
}
