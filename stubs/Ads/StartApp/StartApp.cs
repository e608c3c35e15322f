// Stands in for the StartApp Unity SDK (StartAppWrapper: banners, interstitials and the offerwall on Android); no
// ad server. Loads and shows report to the listeners passed in.
using Stubs;

namespace StartApp {
  public class StartAppWrapper {
    const string NAME = "StartApp";
    public enum BannerPosition { TOP, BOTTOM }
    public enum BannerType { Auto, Banner, Banner3D }
    public enum InterstitialMode { Auto, FullPage, Overlaypage, OfferWall }

    public interface AdEventListener {
      void onReceiveAd();
      void onFailedToReceiveAd();
    }

    public interface AdDisplayListener {
      void adHidden();
      void adDisplayed();
      void adClicked();
    }

    InterstitialMode? loaded;

    public StartAppWrapper(string appId, string developerId, bool enableReturnAds) =>
      AdStandIn.record(NAME, $"init {appId} {developerId} returnAds={enableReturnAds}");

    public void addBanner(BannerType type, BannerPosition position) =>
      AdStandIn.load(NAME, $"banner {type} {position}", () => AdStandIn.showView(NAME), null);

    public void removeBanner(BannerPosition position) => AdStandIn.hideView(NAME);

    public void loadAd(InterstitialMode mode, AdEventListener listener) =>
      AdStandIn.load(NAME, "interstitial " + mode, () => {
        loaded = mode;
        listener.onReceiveAd();
      }, listener.onFailedToReceiveAd);

    public bool showAd(AdDisplayListener listener) {
      if (loaded == null) return false;
      var kind = loaded == InterstitialMode.OfferWall ? "offerwall" : "interstitial";
      loaded = null;
      AdStandIn.show(NAME, kind, listener.adDisplayed, listener.adHidden);
      return true;
    }
  }
}
