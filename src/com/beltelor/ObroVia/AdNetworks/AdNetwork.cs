/*
 * The ad networks ObroVia can mediate (AdNetworkNames gives each one's configuration name), and the
 * functions a network provider hands over for each ad kind.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.ObroVia.AdNetworks {
  public enum AdNetwork {
    AdBuddiz, AdColony, AdMob, UnityAds, AppLovin, Chartboost, iAd, InMobi, Inneractive, RevMob, Vungle,
    MoPub, StartApp, Supersonic, Smaato, OGury, SuperAwesome, SuperAwesomeVideo, SupersonicVideo,
    InLocoMedia, WapStart, WapStart2, Kidoz, TestNetwork
  }

  /// Shows the banner; false if it has none to show.
  public delegate bool ShowBannerFn();
  public delegate void HideBannerFn();
  /// Starts loading an interstitial if none is waiting.
  public delegate void RefreshInterstitialFn();
  /// Completes with whether an interstitial was shown.
  public delegate Future<bool> ShowInterstitialFn();
  /// None without an ad; else completes when the video is over, with whether it was watched.
  public delegate Option<Future<bool>> ShowIncentivizedFn();
  public delegate Future<bool> InternalShowIncentivizedFn();
}
