/*
 * Sets up a child-safe ad network on Android that offers no banners or interstitials, only an
 * offerwall. Init logs the SDK's static events in debug builds and creates a persistent object
 * carrying the SDK component. It ties panel expand and collapse to one flag that disables both UI
 * input and sound. The offerwall function then picks, from the config's offerwall mode, either a
 * feed view the game opens itself or an SDK panel whose visibility the game toggles; either view
 * is created only on first use.
 */
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using KidozSDK;
using UnityEngine;
using Kidoz = KidozSDK.Kidoz;
using static com.beltelor.LORVARELLib.Functional.F;
using static KidozSDK.Kidoz;

namespace com.beltelor.ObroVia.AdNetworks {
  class KidozAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.Kidoz;

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK,
        new[] { RuntimePlatform.Android },
        config => {
          var cfg = config.kidoz;

          if (Log.isDebug) {
            // These are static SDK events, so the handlers stay attached for the life of the app.
            viewOpened += logger<string>(NETWORK, "viewOpened");
            viewClosed += logger<string>(NETWORK, "viewClosed");
            feedReady += logger<string>(NETWORK, "feedReady");
            panelExpand += logger<string>(NETWORK, "panelExpand");
            panelCollapse += logger<string>(NETWORK, "panelCollapse");
            panelReady += logger<string>(NETWORK, "panelReady");
            bannerReady += logger<string>(NETWORK, "bannerReady");
            bannerShow += logger<string>(NETWORK, "bannerShow");
            bannerHide += logger<string>(NETWORK, "bannerHide");
            bannerContentLoaded += logger<string>(NETWORK, "bannerContentLoaded");
            bannerContentLoadFailed += logger<string>(NETWORK, "bannerContentLoadFailed");

            Log.rdebug("Kidoz offerwall created");
          }

          // DontDestroyOnLoad keeps the SDK component alive across scene changes, and the
          // publisher ID and token are set before init.
          var kidozObject = new GameObject();
          UnityEngine.Object.DontDestroyOnLoad(kidozObject);
          var kidoz = kidozObject.AddComponent<Kidoz>();
          kidoz.PublisherID = cfg.publisherID;
          kidoz.SecurityToken = cfg.securityToken;
          kidoz.init();

          // One flag feeds both signals below, so an expanded panel blocks UI input and mutes
          // sound together.
          var disableUiAndSound = RxRef.a(false);
          panelExpand += _ => disableUiAndSound.value = true;
          panelCollapse += _ => disableUiAndSound.value = false;

          if (DConsole.enabled) {
            var c = DConsole.instance.registrarFor(NETWORK.ToString());
            c.register("Create Feed View", createFeedView);
            c.register("Show Feed View", showFeedView);
            var panelTypes = new[] { PANEL_TYPE.VIDEO, PANEL_TYPE.CROSS_PROMO, PANEL_TYPE.OFFERWALL, PANEL_TYPE.HANDLE_ONLY };
            var handlePositions = new[] { HANDLE_POSITION.BOTTOM_RIGHT, HANDLE_POSITION.TOP_RIGHT, HANDLE_POSITION.TOP_LEFT };
            // Four panel types times three handle positions gives twelve console entries.
            foreach (var panelType in panelTypes) {
              foreach (var handlePosition in handlePositions) {
                c.register($"Add panel [{panelType}, {handlePosition}]", 
                  () => addPanelToView(panelType, handlePosition));
              }
            }
            foreach (var b in bools)
              c.register($"Panel visibility={b}", () => changePanelVisibility(b));
            c.register("Expand panel view", expandPanelView);
            c.register("Collapse panel view", collapsePanelView);
          }

          return createData(
            new FactoryData(cfg, disableUiAndSound), 
            new AdNetworkSignals(
              disableUiInput: disableUiAndSound, 
              disableGameSound: disableUiAndSound
            )
          );
        },
        null, null, null,
        data => {
          // The first function handles the game-handled mode and shows the feed view; the second
          // receives the SDK panel config.
          var fns = data.cfg.offerwallMode.map(
            _ => {
              // The feed view is created on the first show, not at init; if creation returns a
              // nonzero status, that show is abandoned and logged.
              var view = lazy(createFeedView);
              return new GameHandledOfferwallFns(
                NETWORK, RxRef.a(true), 
                () => {
                  if (!initView(view)) return;
                  var s = showFeedView();
                  // A nonzero status is logged but does not stop later shows.
                  if (s != 0) Log.error($"{nameof(Kidoz)}.{nameof(showFeedView)} returned status {s}");
                }
              );
            },
            sdkCfg => {
              // The panel is added with the configured type and handle position only when it is
              // first shown or hidden.
              var view = lazy(() => addPanelToView(sdkCfg.panelType, sdkCfg.handlePosition));

              return new SdkHandledOfferwallFns(
                NETWORK,
                enable: () => setSdkButtonState(view, true),
                disable: () => {
                  // The flag is cleared directly after collapsing and hiding, so input and sound
                  // are restored even when no panelCollapse event follows.
                  collapsePanelView();
                  setSdkButtonState(view, false);
                  data.disableUiAndSound.value = false;
                }
              );
            }
          );

          return new LorvarelOfferwall(fns);
        }
      );

    /// <summary>
    /// Carries the shared flag so that the offerwall hide function can reset it.
    /// </summary>
    struct FactoryData {
      public readonly KidozCfg cfg;
      public readonly IRxRef<bool> disableUiAndSound;

      public FactoryData(KidozCfg cfg, IRxRef<bool> disableUiAndSound) {
        this.cfg = cfg;
        this.disableUiAndSound = disableUiAndSound;
      }
    }

    /// <summary>
    /// Status 0 means success; any other value is logged and reported as false, and callers then
    /// skip their SDK call.
    /// </summary>
    static bool initView(Lazy<int> view) {
      var r = view.get;
      if (r != 0) {
        Log.error($"Kidoz initializer returned status {r}");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Hiding a panel that was never added first adds it through the lazy view, then hides it.
    /// </summary>
    static void setSdkButtonState(Lazy<int> view, bool visible) {
      if (!initView(view)) return;
      var r = Kidoz.changePanelVisibility(visible);
      if (r != 0) Log.error($"Error while setting kidoz panel visibility to {visible}: {r}");
    }
  }
}
