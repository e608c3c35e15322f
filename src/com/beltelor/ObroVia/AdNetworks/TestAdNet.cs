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

    public static AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<Unit>(
        NETWORK, 
        Log.isDebug 
          ? new[] { RuntimePlatform.WindowsEditor, RuntimePlatform.WindowsPlayer, RuntimePlatform.OSXEditor,
              RuntimePlatform.OSXPlayer, RuntimePlatform.LinuxPlayer, RuntimePlatform.Android,
              RuntimePlatform.IPhonePlayer }
          : new RuntimePlatform[] {},
        config => createData(unit),
        createBannerFns: null,
        createInterstitialFns: data =>
          new InterstitialFns(
            NETWORK,
            refreshInterstitial: () => { },
            showInterstitial: () => 
              Future.delay(5, () => false)
          ),
        incentivizedFnsCreator: null,
        offerwallCreator: null
      );
  }
}
