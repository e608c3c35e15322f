/*
 * Provides a test ad network whose interstitials never show an ad. It lists platforms only when
 * Log.isDebug is true at static initialization, and otherwise gets an empty platform list. Its
 * show returns a future that completes with false after a delay of 5.
 */
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using static com.beltelor.ObroVia.AdNetworks.AdNetworkProviderHelpers;
using static com.beltelor.LORVARELLib.Functional.F;

namespace com.beltelor.ObroVia.AdNetworks {
  class TestAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.TestNetwork;

    /// <summary>
    /// The platform list is fixed when the static field initializes, so a later change to
    /// Log.isDebug does not change it.
    /// </summary>
    public static AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<Unit>(
        NETWORK, 
        Log.isDebug 
          ? new[] { RuntimePlatform.WindowsEditor, RuntimePlatform.WindowsPlayer, RuntimePlatform.OSXEditor,
              RuntimePlatform.OSXPlayer, RuntimePlatform.LinuxPlayer, RuntimePlatform.Android,
              RuntimePlatform.IPhonePlayer }
          : new RuntimePlatform[] {},
        config => createData(unit),
        setupBanners: null,
        setupInterstitials: data =>
          new InterstitialFns(
            NETWORK,
            refresh: () => { },
            show: () => 
              Future.delay(5, () => false)
          ),
        setupIncentivized: null,
        setupOfferwall: null
      );
  }
}
