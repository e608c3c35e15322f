/*
 * Connects the OGury SDK on Android. Setup initialises WPresage, may schedule the EULA, and
 * creates one OGuryAdListener. That listener is stored with the config in FactoryData and shared
 * by every interstitial show. The interstitial request is a no-op. Each show asks the SDK to serve
 * an ad and returns a future that resolves from the listener's found and not-found events or from
 * a timeout.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using static com.beltelor.LORVARELLib.Components.DebugConsole.DConsole;
using static com.beltelor.LORVARELLib.Concurrent.ASync;

namespace com.beltelor.ObroVia.AdNetworks {
  class OGuryAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.OGury;

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK,
        new[] { RuntimePlatform.Android },
        config => {
          WPresage.Initialize();

          if (Log.isDebug)
            Log.rdebug($"Showing OGury EULA at init = {config.ogury.eulaAtInit}");
          // With eulaAtInit the EULA is scheduled at 1, 3, 5 and so on up to 19 seconds, ten calls
          // in all.
          if (config.ogury.eulaAtInit)
            for (var i = 1; i <= 20; i += 2)
              WithDelay(i, WPresage.showEula);

          var listener = new OGuryAdListener();
          if (Log.isDebug) {
            var registrar = DConsole.instance.registrarFor(NETWORK.ToString());
            registrar.register("Show Interstitial", () => showInterstitial(listener));
            registrar.register("Show EULA", () => WPresage.showEula());
            listener.onAdFound += logger0(NETWORK, "onAdFound");
            listener.onAdClosed += logger0(NETWORK, "onAdClosed");
            listener.onAdNotFound += logger0(NETWORK, "onAdNotFound");
          }
          return createData(
            new FactoryData(config.ogury, listener)
          );
        },
        setupBanners: null,
        setupInterstitials: data => new InterstitialFns(
          NETWORK,
          () => {},
          () => {
            // The future resolves true on onAdFound, and false on onAdNotFound or when
            // maxWaitForAdSeconds pass; tryCompleteSuccess lets the first outcome win.
            var future = new FutureImpl<bool>($"ogury interstitial");
            Action onAdFound = () => future.tryCompleteSuccess(true);
            Action onAdNotFound = () => future.tryCompleteSuccess(false);
            WithDelay(data.cfg.maxWaitForAdSeconds, () => {
              // When an answer has already arrived, the timeout neither sends the fetch-expired
              // analytics event nor touches the future.
              if (future.value.isDefined) return;
              ObroVia.instance.analytics.Event(
                "ogury", "fetch-expired", data.cfg.maxWaitForAdSeconds.ToString()
              );
              onAdNotFound();
            });
            // Handlers are attached before showInterstitial so an event raised during that call is
            // still seen. They are removed on completion so later shows do not resolve this
            // future.
            data.listener.onAdFound += onAdFound;
            data.listener.onAdNotFound += onAdNotFound;
            showInterstitial(data.listener);
            future.onComplete(_ => {
              data.listener.onAdFound -= onAdFound;
              data.listener.onAdNotFound -= onAdNotFound;
            });
            return future;
          }
        ),
        setupIncentivized: null,
        setupOfferwall: null
      );

    public static void showInterstitial(WPresage.IADHandler listener) {
      WPresage.AdToServe("interstitial", listener);
    }

    /// <summary>
    /// Bundles the config with the shared listener so setupInterstitials can reach both.
    /// </summary>
    struct FactoryData {
      public readonly OGuryCfg cfg;
      public readonly OGuryAdListener listener;

      public FactoryData(
        OGuryCfg cfg, OGuryAdListener listener
      ) {
        this.cfg = cfg;
        this.listener = listener;
      }
    }
  }

  /// <summary>
  /// Adapts the SDK's IADHandler callbacks into C# events, each forwarded through
  /// BaseAdListener.invoke.
  /// </summary>
  class OGuryAdListener : WPresage.IADHandler {
    public event Action onAdNotFound;
    public event Action onAdFound;
    public event Action onAdClosed;
    
    public void OnAdNotFound() => BaseAdListener.invoke(onAdNotFound);
    public void OnAdFound() => BaseAdListener.invoke(onAdFound);
    public void OnAdClosed() => BaseAdListener.invoke(onAdClosed);
  }
}
