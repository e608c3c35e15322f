// Stands in for the SuperAwesome Unity SDK (SALoader, SABannerAd, SAInterstitialAd, SAVideoAd on Android); no ad
// server. Loads report to the loader's delegate, shown ads to the ad's delegates. One SDK serves both the
// SuperAwesome and the SuperAwesomeVideo networks, so ADS_NO_FILL naming either stops its loads.
using Stubs;
using UnityEngine;

namespace SuperAwesome {
  public class SuperAwesome {
    internal const string NAME = "SuperAwesome";
    public static readonly SuperAwesome instance = new SuperAwesome();
    bool testing;
    public void enableTestMode() => testing = true;
    public void disableTestMode() => testing = false;
    public bool isTestingEnabled() => testing;
  }

  public class SAAd {
    public readonly int placementId;
    public SAAd(int placementId) { this.placementId = placementId; }
  }

  public interface SALoaderInterface {
    void didLoadAd(SAAd ad);
    void didFailToLoadAd(int placementId);
  }

  public interface SAAdInterface {
    void adWasShown(int placementId);
    void adFailedToShow(int placementId);
    void adWasClosed(int placementId);
    void adWasClicked(int placementId);
    void adHasIncorrectPlacement(int placementId);
  }

  public interface SAVideoAdInterface {
    void adStarted(int placementId);
    void videoStarted(int placementId);
    void videoReachedFirstQuartile(int placementId);
    void videoReachedMidpoint(int placementId);
    void videoReachedThirdQuartile(int placementId);
    void videoEnded(int placementId);
    void adEnded(int placementId);
    void allAdsEnded(int placementId);
  }

  public class SALoader : MonoBehaviour {
    public SALoaderInterface loaderDelegate;

    public static SALoader createInstance() => new GameObject("SALoader").AddComponent<SALoader>();

    public void loadAd(int placementId) =>
      AdStandIn.load(SuperAwesome.NAME, "placement " + placementId,
        () => loaderDelegate?.didLoadAd(new SAAd(placementId)),
        () => loaderDelegate?.didFailToLoadAd(placementId), "SuperAwesomeVideo");
  }

  public class SABannerAd : MonoBehaviour {
    public enum BannerPosition { Top, Bottom }
    public enum BannerSize { W_320_H_50, W_300_H_50, W_728_H_90, W_300_H_250 }
    public enum BannerColor { Gray, Transparent }

    public BannerPosition position;
    public BannerSize size;
    public BannerColor color;
    public bool isParentalGateEnabled;
    public SAAdInterface adDelegate;
    SAAd ad;

    public static SABannerAd createInstance() => new GameObject("SABannerAd").AddComponent<SABannerAd>();
    public void setAd(SAAd ad) => this.ad = ad;

    public void play() {
      if (ad == null) { AdStandIn.later(() => adDelegate?.adFailedToShow(0)); return; }
      AdStandIn.showView(SuperAwesome.NAME);
      AdStandIn.later(() => adDelegate?.adWasShown(ad.placementId));
    }

    public void close() {
      AdStandIn.hideView(SuperAwesome.NAME);
      if (ad != null) AdStandIn.later(() => adDelegate?.adWasClosed(ad.placementId));
    }
  }

  public class SAInterstitialAd : MonoBehaviour {
    public bool isParentalGateEnabled;
    public SAAdInterface adDelegate;
    SAAd ad;

    public static SAInterstitialAd createInstance() => new GameObject("SAInterstitialAd").AddComponent<SAInterstitialAd>();
    public void setAd(SAAd ad) => this.ad = ad;

    public void play() {
      if (ad == null) { AdStandIn.later(() => adDelegate?.adFailedToShow(0)); return; }
      var id = ad.placementId;
      ad = null;
      AdStandIn.show(SuperAwesome.NAME, kind, () => { adDelegate?.adWasShown(id); started(id); },
        () => { ended(id); adDelegate?.adWasClosed(id); });
    }

    protected virtual string kind => "interstitial";
    protected virtual void started(int id) { }
    protected virtual void ended(int id) { }
  }

  public class SAVideoAd : SAInterstitialAd {
    public SAVideoAdInterface videoAdDelegate;

    public new static SAVideoAd createInstance() => new GameObject("SAVideoAd").AddComponent<SAVideoAd>();

    protected override string kind => "video";

    protected override void started(int id) {
      videoAdDelegate?.adStarted(id);
      videoAdDelegate?.videoStarted(id);
    }

    /// <summary>
    /// All of the quartile and end callbacks fire together when the ad closes, whereas the real SDK
    /// sends the quartile ones as playback reaches each point.
    /// </summary>
    protected override void ended(int id) {
      videoAdDelegate?.videoReachedFirstQuartile(id);
      videoAdDelegate?.videoReachedMidpoint(id);
      videoAdDelegate?.videoReachedThirdQuartile(id);
      videoAdDelegate?.videoEnded(id);
      videoAdDelegate?.adEnded(id);
      videoAdDelegate?.allAdsEnded(id);
    }
  }
}
