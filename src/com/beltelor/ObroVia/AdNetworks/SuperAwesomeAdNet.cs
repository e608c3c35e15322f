/*
 * Registers two Android-only ad network providers built on the SuperAwesome SDK, and defines
 * adapters that turn the SDK's callback interfaces into C# events. The first provider offers
 * banners and interstitials, and the second plays video ads through the interstitial slot. Both
 * factories build their data from the superAwesome config section and pass null for incentivized
 * and offerwall setup. Creating and playing the actual ads is left to the create helpers, which
 * get the network, the config data and a play action.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using SuperAwesome;
using UnityEngine;
using static com.beltelor.ObroVia.AdNetworks.AdNetworkProviderHelpers;

namespace com.beltelor.ObroVia.AdNetworks {
  /// <summary>
  /// Banner and interstitial provider; its factory wires the helper-built ads into BannerFns and
  /// InterstitialFns.
  /// </summary>
  internal class SuperAwesomeAdNet : SuperAwesomeHelpers {
    public const AdNetwork NETWORK = AdNetwork.SuperAwesome;

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<SuperAwesomeCfg>(
        NETWORK, 
        new []{ RuntimePlatform.Android }, 
        config => createData(config.superAwesome),
        (cfg, type) => {
          // The banner is created once per setup call, and the show and hide closures below share
          // it.
          var bannerF = createBanner(NETWORK, type, cfg);
          return new BannerFns(
            NETWORK,
            show: () => bannerF.pureValue.flatten().fold(false, banner => {
              banner.play();
              return true;
            }),
            hide: () => bannerF.pureValue.flatten().each(b => b.close())
          );
        },
        cfg => {
          // The interstitial is passed as a factory function, so createInterstitialFns decides
          // when each ad is built, and the second lambda is how it plays one.
          return createInterstitialFns(NETWORK,
            () => createInterstitial(NETWORK, cfg),
            ad => ad.play()
          );
        },
        setupIncentivized: null,
        setupOfferwall: null
      );
  }

  /// <summary>
  /// Video-only provider: it registers no banners and serves SuperAwesome video through the
  /// interstitial functions.
  /// </summary>
  internal class SuperAwesomeVideoAdNet : SuperAwesomeHelpers {
    const AdNetwork NETWORK = AdNetwork.SuperAwesomeVideo;
    
    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<SuperAwesomeCfg>(
        NETWORK, 
        new []{ RuntimePlatform.Android }, 
        config => createData(config.superAwesome),
        setupBanners: null,
        setupInterstitials: data => 
          createInterstitialFns(NETWORK,
            () => createVideo(NETWORK, data),
            ad => ad.play()),
        setupIncentivized: null,
        setupOfferwall: null
      );
  }

  /// <summary>
  /// Adapts loader callbacks to events: a successful load raises onDidLoadAd with the ad, and a
  /// failure raises onDidFailToLoadAd with the placement id.
  /// </summary>
  class SALoaderDelegateHandler : SALoaderInterface {
    public event Act<SAAd> onDidLoadAd;
    public event Act<int> onDidFailToLoadAd;

    /// <summary>
    /// The null-conditional invoke drops the callback when no handler is attached.
    /// </summary>
    public void didLoadAd(SAAd ad) => onDidLoadAd?.Invoke(ad);
    public void didFailToLoadAd(int placementId) => onDidFailToLoadAd?.Invoke(placementId);

    public SALoaderDelegateHandler(
      Act<SAAd> onDidLoadAd, Act<int> onDidFailToLoadAd
    ) {
      // Assigning the events here replaces any handler list with the constructor's delegates,
      // either of which may be null.
      this.onDidLoadAd = onDidLoadAd;
      this.onDidFailToLoadAd = onDidFailToLoadAd;
    }
  }

  /// <summary>
  /// Adapts ad lifecycle callbacks; each interface method raises the event of the same name with
  /// the placement id.
  /// </summary>
  class SAAdInterfaceDelegateHandler : SAAdInterface {
    public event Action<int> onAdWasShown;
    public event Action<int> onAdFailedToShow;
    public event Action<int> onAdWasClosed;
    public event Action<int> onAdWasClicked;
    public event Action<int> onAdHasIncorrectPlacement;

    public void adWasShown(int placementId) => onAdWasShown?.Invoke(placementId);
    public void adFailedToShow(int placementId) => onAdFailedToShow?.Invoke(placementId);
    public void adWasClosed(int placementId) => onAdWasClosed?.Invoke(placementId);
    public void adWasClicked(int placementId) => onAdWasClicked?.Invoke(placementId);
    public void adHasIncorrectPlacement(int placementId) => onAdHasIncorrectPlacement?.Invoke(placementId);
  }

  /// <summary>
  /// Adapts video progress callbacks the same way, from ad start through the quartiles to the end
  /// of all ads.
  /// </summary>
  class SAVideoAdInterfaceDelegateHandler : SAVideoAdInterface {
    public event Action<int> onAdStarted;
    public event Action<int> onVideoStarted;
    public event Action<int> onVideoReachedFirstQuartile;
    public event Action<int> onVideoReachedMidpoint;
    public event Action<int> onVideoReachedThirdQuartile;
    public event Action<int> onVideoEnded;
    public event Action<int> onAdEnded;
    public event Action<int> onAllAdsEnded;

    public void adStarted(int placementId) => onAdStarted?.Invoke(placementId);
    public void videoStarted(int placementId) => onVideoStarted?.Invoke(placementId);
    public void videoReachedFirstQuartile(int placementId) => onVideoReachedFirstQuartile?.Invoke(placementId);
    public void videoReachedMidpoint(int placementId) => onVideoReachedMidpoint?.Invoke(placementId);
    public void videoReachedThirdQuartile(int placementId) => onVideoReachedThirdQuartile?.Invoke(placementId);
    public void videoEnded(int placementId) => onVideoEnded?.Invoke(placementId);
    public void adEnded(int placementId) => onAdEnded?.Invoke(placementId);
    public void allAdsEnded(int placementId) => onAllAdsEnded?.Invoke(placementId);
  }
}
