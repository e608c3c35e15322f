/*
 * Registers the InMobi network for Android through a factory with init, banner, interstitial and
 * incentivized builders. Init applies the optional age and gender targeting and the log level,
 * starts the SDK with the account id, and creates one listener per ad kind. Those listeners travel
 * with the config in FactoryData to every builder. Each builder creates its ad on the shared
 * listener for its kind and loads it right away, so all ads of one kind share callbacks. The
 * incentivized builder turns the listener's reward and dismiss events into a one-shot boolean
 * future for each show.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  class InMobiAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.InMobi;

    public static readonly AdNetworkProvider.IFactory factory = 
      new AdNetworkProvider.Factory<FactoryData>(
        AdNetwork.InMobi, new[] { RuntimePlatform.Android },
        config => {
          var inMobiCfg= config.inMobi;
          if (Log.isDebug) InMobiBridge.setLogLevel(InMobiBridge.LogLevel.DEBUG);
          // Targeting is passed to the bridge only when the config holds a value.
          inMobiCfg.ageGroup.each(InMobiBridge.setAgeGroup);
          inMobiCfg.gender.each(InMobiBridge.setGender);
          InMobiBridge.init(inMobiCfg.accountId);
          // Separate listeners keep banner, interstitial and incentivized callbacks apart; every
          // ad of one kind built from this data, including those made from the console, reports to
          // the same listener.
          var bannerListener = new InMobiAdListener();
          var interstitialListener = new InMobiAdListener();
          var incentivizedListener = new InMobiAdListener();

          if (Log.isDebug) {
            setupDebugListeners("banner", bannerListener);
            setupDebugListeners("interstitial", interstitialListener);
            setupDebugListeners("incentivized", incentivizedListener);
          }

          if (DConsole.enabled) {
            // These are mutable captures: console entries change them, and the banner creation
            // entry reads their current values, which start as a bottom banner of 320x50.
            var isTopBanner = false;
            var bannerSize = new Size(320, 50);

            var d = DConsole.instance.registrarFor(AdNetwork.InMobi.ToString());
            d.register("SDK version", () => InMobiBridge.version);
            foreach (var level in new[] { InMobiBridge.LogLevel.NONE, InMobiBridge.LogLevel.ERROR, InMobiBridge.LogLevel.DEBUG })
              d.register($"log level={level}", () => InMobiBridge.setLogLevel(level));
            foreach (var gender in new[] { InMobiBridge.Gender.MALE, InMobiBridge.Gender.FEMALE })
              d.register($"gender={gender}", () => InMobiBridge.setGender(gender));
            foreach (var ageGroup in new[] {
              InMobiBridge.AgeGroup.BELOW_18, InMobiBridge.AgeGroup.BETWEEN_18_AND_20,
              InMobiBridge.AgeGroup.BETWEEN_21_AND_24, InMobiBridge.AgeGroup.BETWEEN_25_AND_34,
              InMobiBridge.AgeGroup.BETWEEN_35_AND_54, InMobiBridge.AgeGroup.ABOVE_55
            })
              d.register($"age group={ageGroup}", () => InMobiBridge.setAgeGroup(ageGroup));
            foreach (var top in bools)
              d.register($"top banner={top}", () => isTopBanner = top);
            foreach (var s in new[] { new Size(320, 50), new Size(300, 50), new Size(728, 90) })
              d.register($"size={s}", () => bannerSize = s);
            registerBannerDConsole(d, "banner", () => new InMobiBanner(
              inMobiCfg.bannerPlacementId, isTopBanner, bannerSize,
              inMobiCfg.bannerRefreshInterval, bannerListener
            ));
            registerInterstitialDConsole(d, "interstitial", () => new InMobiInterstitial(inMobiCfg.interstitialPlacementId, interstitialListener));
            registerInterstitialDConsole(d, "incentivized", () => new InMobiInterstitial(inMobiCfg.incentivizedPlacementId, incentivizedListener));
          }

          return createData(new FactoryData(
            bannerListener, interstitialListener, incentivizedListener, inMobiCfg
          ));
        },
        (data, type) => {
          // Top uses topBannerSize; every other type uses bottomBannerSize.
          var isTop = type == BannerCfg.Type.Top;
          var bannerSize = type == BannerCfg.Type.Top ? data.cfg.topBannerSize : data.cfg.bottomBannerSize;
          var banner = new InMobiBanner(
            data.cfg.bannerPlacementId, isTop, bannerSize,
            data.cfg.bannerRefreshInterval, data.bannerListener
          );
          banner.load();
          var bannerLoaded = false;
          // The handlers sit on the shared listener and are never removed, so load events from any
          // banner on that listener update this flag: success sets it and failure clears it.
          data.bannerListener.adLoadSucceeded += () => { bannerLoaded = true; };
          data.bannerListener.adLoadFailed +=
            (_, __) => { bannerLoaded = false; };

          if (Log.isDebug)
            Log.rdebug($"Created inmobi banner [top:{isTop}] [account id:{data.cfg.accountId}] " +
                       $"[placementId: {data.cfg.bannerPlacementId}] " +
                       $"[refresh interval:{data.cfg.bannerRefreshInterval}]");


          // Passing a lambda lets standardBannerFns read the flag's current value rather than its
          // value at this point.
          return standardBannerFns(AdNetwork.InMobi, banner, () => bannerLoaded);
        },
        (data) => {
          var interstitial = new InMobiInterstitial(data.cfg.interstitialPlacementId, data.interstitialListener);
          interstitial.load();
          // voidFold takes the first branch when no interval is configured and otherwise starts a
          // repeating reload.
          data.cfg.interstitialForceReloadIntervalS.voidFold(
            () => {
              if (Log.isDebug) Log.rdebug($"Not starting {AdNetwork.InMobi} interstitial force reload coroutine - disabled.");
            },
            interval => {
              if (Log.isDebug) Log.rdebug($"Starting {AdNetwork.InMobi} interstitial force reload coroutine every {interval} seconds");
              // Every interval seconds, load is called again on the same interstitial, whether or
              // not it already holds an ad.
              ASync.EveryXSeconds(interval, () => {
                if (Log.isDebug) Log.rdebug($"Force reloading {AdNetwork.InMobi} interstitials.");
                interstitial.load();
                return true;
              });
            }
          );
          
          return standardInterstitialFns(AdNetwork.InMobi, interstitial);
        },
        data => {
          // hasAd is a reactive flag handed to IncentivizedFns; it turns true on a load success
          // and false as soon as an ad is shown.
          var hasAd = RxRef.a(false);
          var incentivized = new InMobiInterstitial(data.cfg.incentivizedPlacementId, data.incentivizedListener);
          incentivized.load();
          // Only a load success sets the flag; a load failure leaves it unchanged.
          data.incentivizedListener.adLoadSucceeded += () => hasAd.value = true;
          return new IncentivizedFns(
            AdNetwork.InMobi, hasAd,
            new InternalShowIncentivizedFn(() => {
              // When no ad is ready, the future completes at once with false and nothing is shown.
              if (!incentivized.ready) return Future.successful(false);
              
              return Future.a<bool>(p => {
                // Check if reward was completed before the ad was dismissed.
                Action onRewardCompleted = null, onDismissed = null;
                // A completed reward resolves the promise with true and removes only this handler;
                // the dismiss handler stays so it can remove itself later.
                onRewardCompleted = () => {
                  p.tryCompleteSuccess(true);
                  data.incentivizedListener.adRewardActionCompleted -= onRewardCompleted;
                };
                // Dismissal resolves with false, which tryCompleteSuccess ignores if the reward
                // already won, so reward followed by dismiss still yields true. Both handlers are
                // removed here, and removing an already-removed delegate does nothing.
                onDismissed = () => {
                  p.tryCompleteSuccess(false);
                  data.incentivizedListener.adRewardActionCompleted -= onRewardCompleted;
                  data.incentivizedListener.adDismissed -= onDismissed;
                };
                // Both handlers are attached before show, so callbacks fired during or right after
                // show are caught.
                data.incentivizedListener.adRewardActionCompleted += onRewardCompleted;
                data.incentivizedListener.adDismissed += onDismissed;
                
                // Show the ad
                incentivized.show();
                // hasAd drops as soon as the ad is shown, and a new load starts at once; its
                // success sets hasAd again.
                hasAd.value = false;
                incentivized.load();
              });
            })
          );
        },
        null
     );

    /// <summary>
    /// Carries the three listeners and the InMobi config from init to every builder.
    /// </summary>
    struct FactoryData {
      public readonly InMobiAdListener bannerListener;
      public readonly InMobiAdListener interstitialListener;
      public readonly InMobiAdListener incentivizedListener;
      public readonly InMobiCfg cfg;

      public FactoryData(
        InMobiAdListener bannerListener, InMobiAdListener interstitialListener,
        InMobiAdListener incentivizedListener, InMobiCfg cfg
      ) {
        this.bannerListener = bannerListener;
        this.interstitialListener = interstitialListener;
        this.incentivizedListener = incentivizedListener;
        this.cfg = cfg;
      }
    }

    /// <summary>
    /// Adds a logging handler to every listener event, with the prefix naming the ad kind; load
    /// failures also log the status and message.
    /// </summary>
    static void setupDebugListeners(string prefix, InMobiAdListener listener) {
      listener.adLoadSucceeded += logger0(AdNetwork.InMobi, $"{prefix} {nameof(listener.adLoadSucceeded)}");
      listener.adDismissed += logger0(AdNetwork.InMobi, $"{prefix} {nameof(listener.adDismissed)}");
      listener.adDisplayed += logger0(AdNetwork.InMobi, $"{prefix} {nameof(listener.adDisplayed)}");
      listener.adInteraction += logger0(AdNetwork.InMobi, $"{prefix} {nameof(listener.adInteraction)}");
      listener.adLoadFailed += (status, message) => log(AdNetwork.InMobi, $"{prefix} {nameof(listener.adLoadFailed)}", $"{status}: {message}");
      listener.adRewardActionCompleted += logger0(AdNetwork.InMobi, $"{prefix} {nameof(listener.adRewardActionCompleted)}");
      listener.userLeftApplication += logger0(AdNetwork.InMobi, $"{prefix} {nameof(listener.userLeftApplication)}");
    }
  }
}
