// Stands in for the Supersonic Unity SDK (Supersonic.Agent: interstitials and rewarded videos on Android,
// SupersonicEvents); no ad server. Like the SDK, it loads the next ad by itself after each one shown. Rewarded
// videos serve both the Supersonic and the SupersonicVideo networks: ADS_NO_FILL naming either stops them.
using System;
using Stubs;
using UnityEngine;

public class Supersonic {
  const string NAME = "Supersonic";
  public static Supersonic Agent { get; } = new Supersonic();
  bool interstitialReady, videoReady;

  public void start() => AdStandIn.record(NAME, "start");
  public void initOfferwall(string appKey, string userId) => AdStandIn.record(NAME, $"init offerwall {appKey} {userId}");

  public void initInterstitial(string appKey, string userId) {
    AdStandIn.record(NAME, $"init interstitial {appKey} {userId}");
    loadInterstitial();
  }

  void loadInterstitial() => AdStandIn.load(NAME, "interstitial", () => interstitialReady = true, null);

  public bool isInterstitialAdAvailable() => interstitialReady;

  public void showInterstitial() {
    if (!interstitialReady) return;
    interstitialReady = false;
    AdStandIn.show(NAME, "interstitial", null, loadInterstitial);
  }

  public void initRewardedVideo(string appKey, string userId) {
    AdStandIn.record(NAME, $"init rewarded video {appKey} {userId}");
    loadVideo();
  }

  void loadVideo() => AdStandIn.load(NAME, "rewarded video",
    () => setVideoReady(true), () => setVideoReady(false), "SupersonicVideo");

  void setVideoReady(bool ready) {
    videoReady = ready;
    SupersonicEvents.videoAvailabilityChanged(ready);
  }

  public bool isRewardedVideoAvailable() => videoReady;

  public void showRewardedVideo(string placementName) {
    if (!videoReady) return;
    videoReady = false;
    AdStandIn.later(() => SupersonicEvents.videoAvailabilityChanged(false));
    AdStandIn.show(NAME, "rewarded video", null, loadVideo,
      () => SupersonicEvents.rewarded(placementName));
  }
}

public class SupersonicEvents : MonoBehaviour {
  public static event Action<bool> onVideoAvailabilityChangedEvent;
  public static event Action<string> onRewardedVideoAdRewardedEvent;
  internal static void videoAvailabilityChanged(bool available) => onVideoAvailabilityChangedEvent?.Invoke(available);
  internal static void rewarded(string placement) => onRewardedVideoAdRewardedEvent?.Invoke(placement);
}
