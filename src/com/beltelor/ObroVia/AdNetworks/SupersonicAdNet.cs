/*
 * Registers two Android-only providers on the Supersonic SDK. One offers interstitials and
 * rewarded video, and the other plays rewarded video through the interstitial slot. Shared helpers
 * hold a lazy agent start and Once wrappers around each init call, which take the app key. Both
 * factories build SupersonicFactoryData from the supersonic config section. Each show asks
 * Supersonic.Agent directly whether an ad is ready, while availability changes and rewards arrive
 * through static SupersonicEvents events.
 */
using System.Linq;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  static class SupersonicAdNetHelpers {
    /// <summary>
    /// Lazy, so creating the GameObject and starting the agent happen on the first getM call rather
    /// than at class load; the Unit result only records that it ran.
    /// </summary>
    public static readonly Lazy<Unit> startAgent = F.lazy(() => {
      if (Log.isDebug) Log.rdebug("Initializing SuperSonic AdNet");
      // SupersonicEvents is the component whose static events the incentivized setup below
      // subscribes to.
      new GameObject().AddComponent<SupersonicEvents>();
      Supersonic.Agent.start();
      return F.unit;
    });

    /// <summary>
    /// Each init call passes the config's app key together with ObroVia.analyticsClientId, and the
    /// setups below reach it through run.
    /// </summary>
    public static readonly Once<string, Unit> initializeInterstitials =
      Once.from<string>().to<Unit>(appKey => {
        Supersonic.Agent.initInterstitial(appKey, ObroVia.analyticsClientId);
        return F.unit;
      });

    public static readonly Once<string, Unit> initializeRewardedVideo =
      Once.from<string>().to<Unit>(appKey => {
        Supersonic.Agent.initRewardedVideo(appKey, ObroVia.analyticsClientId);
        return F.unit;
      });

    public static readonly Once<string, Unit> initializeOfferwall =
      Once.from<string>().to<Unit>(appKey => {
        Supersonic.Agent.initOfferwall(appKey, ObroVia.analyticsClientId);
        return F.unit;
      });
  }

  /// <summary>
  /// Wraps the supersonic config so it can serve as the factory's data type.
  /// </summary>
  struct SupersonicFactoryData {
    public readonly SupersonicCfg cfg;

    public SupersonicFactoryData(SupersonicCfg cfg) {
      this.cfg = cfg;
    }
  }

  class SupersonicAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.Supersonic;

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<SupersonicFactoryData>(
        NETWORK, 
        new []{ RuntimePlatform.Android },
        config => createData(new SupersonicFactoryData(config.supersonic)),
        setupBanners: null,
        setupInterstitials: data => {
          // Interstitials are initialized during setup, before any show; refresh does nothing
          // because readiness is checked with the agent at show time.
          SupersonicAdNetHelpers.initializeInterstitials.run(data.cfg.appKey);
          return new InterstitialFns(
            NETWORK,
            refresh: () => { },
            show: () => {
              if (Supersonic.Agent.isInterstitialAdAvailable()) {
                Supersonic.Agent.showInterstitial();
                // true only means the show call was issued, not that the ad finished; with no ad
                // ready, show returns false without calling the agent.
                return Future.successful(true);
              }
              else return Future.successful(false);
            }
          );
        },
        setupIncentivized: data => {
          SupersonicAdNetHelpers.initializeRewardedVideo.run(data.cfg.appKey);
          // hasAd mirrors the agent's availability events, so IncentivizedFns can observe
          // readiness without polling.
          var hasAd = RxRef.a(false);
          SupersonicEvents.onVideoAvailabilityChangedEvent += 
            available => hasAd.value = available;

          // Holds the future of the rewarded show in progress, or none when nothing is pending.
          Option<FutureImpl<bool>> incentivizedVideoWatched = F.none<FutureImpl<bool>>();
          SupersonicEvents.onRewardedVideoAdRewardedEvent += placement => {
            // A reward completes the pending future with true and then clears it, so a later
            // reward event with no new show does nothing.
            incentivizedVideoWatched.each(f => f.completeSuccess(true));
            incentivizedVideoWatched = F.none<FutureImpl<bool>>();
          };

          return new IncentivizedFns(
            NETWORK,
            hasAd,
            show: () => {
              if (Supersonic.Agent.isRewardedVideoAvailable()) {
                // This future completes only through the reward event above, and stays pending if
                // no reward arrives.
                var f = new FutureImpl<bool>("SupersonicIncentivized");
                incentivizedVideoWatched = F.some(f);
                Supersonic.Agent.showRewardedVideo(data.cfg.incentivizedName);
                return f;
              }
              else return Future.successful(false);
            }
          );
        },
        setupOfferwall: null
      );
  }

  class SupersonicVideoAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.SupersonicVideo;

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<SupersonicFactoryData>(
        NETWORK, 
        new []{ RuntimePlatform.Android },
        config => {
          // Forces the lazy agent start while the data is created, so the agent is running before
          // setupInterstitials initializes rewarded video.
          SupersonicAdNetHelpers.startAgent.getM();
          return createData(new SupersonicFactoryData(config.supersonic));
        },
        setupBanners: null,
        setupInterstitials: data => {
          SupersonicAdNetHelpers.initializeRewardedVideo.run(data.cfg.appKey);
          return new InterstitialFns(
            NETWORK,
            refresh: () => { },
            show: () => {
              // Rewarded video is shown as a plain interstitial under cfg.videoName; show reports
              // true once the call is issued, and no reward is tracked.
              if (Supersonic.Agent.isRewardedVideoAvailable()) {
                Supersonic.Agent.showRewardedVideo(data.cfg.videoName);
                return Future.successful(true);
              }
              else return Future.successful(false);
            }
          );
        },
        setupIncentivized: null,
        setupOfferwall: null
      );
  }
}
