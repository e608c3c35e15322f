/*
 * Connects the AppLovin plugin to the ad provider factory on Android. The init step creates the
 * plugin, a persistent callback GameObject and optional debug console commands, then stores plugin
 * and callbacks in FactoryData. The banner, interstitial and incentivized builders all read that
 * same FactoryData. The SDK reports events as strings; AppLovinCallbacks turns them into typed C#
 * events, and each incentivized show subscribes to those events. The last builder argument is
 * null, where Chartboost supplies an offerwall.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  class AppLovinAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.AppLovin;

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        AdNetwork.AppLovin, new RuntimePlatform[] { RuntimePlatform.Android },
        config => {
          // This single plugin instance is shared by the debug commands and, through FactoryData,
          // by every builder below.
          var appLoving = AppLovin.getDefaultPlugin();

          // The listener is registered by this GameObject's name, so the object has to exist,
          // carrying AppLovinCallbacks, before the SDK starts sending events.
          var callbackGo = new GameObject("applovin callbacks");
          var callbacks = callbackGo.AddComponent<AppLovinCallbacks>();

          appLoving.setAdListener(callbackGo.name);
          // Keeps the listener object alive across scene loads; if it were destroyed, later SDK
          // events would have no receiver.
          UnityEngine.Object.DontDestroyOnLoad(callbackGo);

          // Only in debug builds, every raw event string is logged before it is turned into a
          // typed event.
          if (Log.isDebug) {
            callbacks.eventReceived += logger<string>(NETWORK, "eventReceived");
          }

          // The SDK key from config is set before initializeSdk is called.
          appLoving.setSdkKey(config.appLovin.sdkKey);
          appLoving.initializeSdk();

          if (DConsole.enabled) {
            var debugR = DConsole.instance.registrarFor(NETWORK.ToString());
            // Adds one "Show … Banner" command per banner type, using the same position lookup as
            // the production banner show.
            foreach (var type in bannerTypes) {
              debugR.register(
                $"Show {type} Banner",
                () => {
                  var pos = getBannerPosition(type);
                  appLoving.setAdPosition(pos.horizontal, pos.vertical);
                  appLoving.showAd();
                }
              );
            }
            debugR.register("Hide banner", appLoving.hideAd);
            debugR.register(
              "Preload interstitial", appLoving.preloadInterstitial
            );
            debugR.register(
              "Interstitial loaded?", appLoving.hasPreloadedInterstitial
            );
            debugR.register(
              "Show Interstitial", appLoving.showInterstitial
            );
            debugR.register(
              "Load Incentivized", appLoving.loadIncentInterstitial
            );
            debugR.register(
              "Has Incentivized?", appLoving.isIncentInterstitialReady
            );
            debugR.register(
              "Show Incentivized", appLoving.showIncentInterstitial
            );
          }

          return createData(new FactoryData(appLoving, callbacks));
        },
        (data, type) => {
          var sdk = data.sdk;
          // The banner show reports true as soon as showAd has been called; it does not wait for
          // the ad to load. An unknown banner type throws in getBannerPosition, and BannerFns
          // catches that and returns false.
          return new BannerFns(
            AdNetwork.AppLovin,
            show: () => {
              var pos = getBannerPosition(type);
              if (Log.isDebug) Log.rdebug($"Showing applovin banner [position:{pos}]");
              // The position is set again on every show because one SDK ad view serves both the
              // top and the bottom type.
              sdk.setAdPosition(pos.horizontal, pos.vertical);
              sdk.showAd();
              return true;
            },
            hide: sdk.hideAd
          );
        },
        data => {
          var sdk = data.sdk;
          return new InterstitialFns(
            AdNetwork.AppLovin,
            refresh: () => {
              Log.rdebug("Requesting applovin interstitial.");
              sdk.preloadInterstitial();
            },
            show: () => {
              // An interstitial is shown only when one is already preloaded, and the next one is
              // preloaded right away. When none is ready, the result is false and nothing is
              // requested here; refresh makes that request.
              if (sdk.hasPreloadedInterstitial()) {
                sdk.showInterstitial();
                sdk.preloadInterstitial();
                return Future.successful(true);
              }
              return Future.successful(false);
            }
          );          
        },
        data => {
          var sdk = data.sdk;
          // hasAd follows the result of the last rewarded load. The handler is attached before
          // loadIncentInterstitial so that a fast load event is not missed.
          var hasAd = RxRef.a(false);
          data.callbacks.onRewardedLoad += success => hasAd.value = success;
          sdk.loadIncentInterstitial();
          return new IncentivizedFns(
            AdNetwork.AppLovin,
            show: () => Future.a<bool>(p => {
              // unsubscribe starts as null so the two closures below can refer to it. They can
              // only run after the handlers are attached, and by then unsubscribe has been
              // assigned.
              Action unsubscribe = null;
              var rewardSuccess = new Action(() => {
                // tryCompleteSuccess lets the first reward event decide the outcome; later ones
                // are ignored. unsubscribe detaches all four handlers so a later show cannot
                // complete this promise.
                p.tryCompleteSuccess(true);
                unsubscribe();
              });
              var rewardFailure = new Action(() => {
                p.tryCompleteSuccess(false);
                unsubscribe();
              });

              unsubscribe = () => {
                data.callbacks.onRewardApproved -= rewardSuccess;
                data.callbacks.onRewardRejected -= rewardFailure;
                data.callbacks.onRewardTimeout -= rewardFailure;
                data.callbacks.onUserClosedEarly -= rewardFailure;
              };

              // An approved reward completes the future with true. A rejected reward, a timeout or
              // an early close completes it with false.
              data.callbacks.onRewardApproved += rewardSuccess;
              data.callbacks.onRewardRejected += rewardFailure;
              data.callbacks.onRewardTimeout += rewardFailure;
              data.callbacks.onUserClosedEarly += rewardFailure;

              // The tap adds a handler to the returned future: once it completes with either
              // result, the next rewarded ad is requested.
              sdk.showIncentInterstitial();
            }).tap(f => f.onComplete(_ => sdk.loadIncentInterstitial())),
            hasAd: hasAd
          );
        },
        null
      );

    struct BannerPosition {
      public readonly float horizontal, vertical;

      public BannerPosition(float horizontal, float vertical) {
        this.horizontal = horizontal;
        this.vertical = vertical;
      }

      public override string ToString() {
        return $"BannerPosition[horizontal: {horizontal}, vertical: {vertical}]";
      }
    }

    /// <summary>
    /// Top maps to (-10000, -40000) and Bottom to (-10000, -50000); any other type throws
    /// IllegalStateException.
    /// </summary>
    static BannerPosition getBannerPosition(BannerCfg.Type type) {
      if (type == BannerCfg.Type.Top)
        return new BannerPosition(-10000f, -40000f);
      if (type == BannerCfg.Type.Bottom)
        return new BannerPosition(-10000f, -50000f);
      throw new IllegalStateException($"Unknown banner type: {type}");
    }

    /// <summary>
    /// Carries the plugin and its callback receiver from the init step to each builder.
    /// </summary>
    struct FactoryData {
      public readonly AppLovin sdk;
      public readonly AppLovinCallbacks callbacks;

      public FactoryData(AppLovin sdk, AppLovinCallbacks callbacks) {
        this.sdk = sdk;
        this.callbacks = callbacks;
      }
    }
  }

  /// <summary>
  /// A MonoBehaviour, so that it can sit on the listener GameObject registered with the SDK.
  /// </summary>
  class AppLovinCallbacks : MonoBehaviour {
    public event Action<string> eventReceived;
    public event Action<bool> onInterstitialLoad;
    public event Action<bool> onRewardedLoad;
    public event Action onInterstitialDisplayed;
    public event Action onRewardedDisplayed;
    public event Action onAdClicked;
    public event Action onInterstitialHidden;
    public event Action onRewardedHidden;
    public event Action onVideoBegan;
    public event Action onVideoStopped;
    public event Action onRewardApproved;
    public event Action onRewardRejected;
    public event Action onRewardTimeout;
    public event Action onUserClosedEarly;
    public delegate void RewardInfoApproved(int amount, string currency);
    public event RewardInfoApproved onRewardInfoApproved;

    /// <summary>
    /// eventReceived fires for every string first, then at most one typed event. A string that
    /// matches nothing reaches only eventReceived. Matches are exact except for reward info, which
    /// is matched by its prefix.
    /// </summary>
    void onAppLovinEventReceived(string evt) {
      eventReceived?.Invoke(evt);

      if (evt == "LOADEDINTER") onInterstitialLoad?.Invoke(true);
      else if (evt == "LOADINTERFAILED") onInterstitialLoad?.Invoke(false);
      else if (evt == "LOADEDREWARDED") onRewardedLoad?.Invoke(true);
      else if (evt == "LOADREWARDEDFAILED") onRewardedLoad?.Invoke(false);
      else if (evt == "DISPLAYEDINTER") onInterstitialDisplayed?.Invoke();
      else if (evt == "DISPLAYEDREWARDED") onRewardedDisplayed?.Invoke();
      else if (evt == "CLICKED") onAdClicked?.Invoke();
      else if (evt == "HIDDENINTER") onInterstitialHidden?.Invoke();
      else if (evt == "HIDDENREWARDED") onRewardedHidden?.Invoke();
      else if (evt == "VIDEOBEGAN") onVideoBegan?.Invoke();
      else if (evt == "VIDEOSTOPPED") onVideoStopped?.Invoke();
      else if (evt == "REWARDAPPROVED") onRewardApproved?.Invoke();
      else if (evt == "REWARDREJECTED") onRewardRejected?.Invoke();
      else if (evt == "REWARDTIMEOUT") onRewardTimeout?.Invoke();
      else if (evt == "USERCLOSEDEARLY") onUserClosedEarly?.Invoke();
      else if (evt.StartsWith("REWARDINFOAPPROVED")) {
        // Expects "REWARDINFOAPPROVED|amount|currency". For example, "REWARDINFOAPPROVED|25|coins"
        // splits into three parts and gives amount 25 and currency "coins". If the amount does not
        // parse (a Left), a warning is logged and no event fires.
        var split = evt.Split('|');
        var amount = split[1].parseInt();

        if (amount.isLeft) {
          Log.warn($"Can't parse amount from '{evt}': {amount}");
        }
        else {
          var currency = split[2];
          onRewardInfoApproved?.Invoke(amount.rightValue.get, currency);
        }
      }
    }
  }
}
