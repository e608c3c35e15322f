/*
 * Receives RevMob SDK listener callbacks on a MonoBehaviour and republishes the ones the ad setups
 * need as reactive values and streams. These cover session start, banner, interstitial and
 * rewarded received, interstitial shown and closed, and rewarded finished and closed. Callbacks
 * the setups do not use only log. RevMobAdNet subscribes to these streams to track readiness and
 * to resolve rewarded show futures.
 */
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  class RevMobCallbacks : MonoBehaviour, IRevMobListener {
    /// <summary>
    /// Starts false and only ever turns true, in SessionIsStarted; RevMobAdNet creates the first
    /// rewarded video when it sees true.
    /// </summary>
    private readonly IRxRef<bool> _sessionStarted = RxRef.a(false);
    private readonly Subject<Unit> _bannerReceived = new Subject<Unit>();
    private readonly Subject<Unit> _interstitialReceived = new Subject<Unit>();
    private readonly Subject<Unit> _incentivizedReceived = new Subject<Unit>();
    private readonly Subject<Unit> _interstitialShown = new Subject<Unit>();
    private readonly Subject<Unit> _interstitialClosed = new Subject<Unit>();

    public IRxVal<bool> sessionStarted => _sessionStarted;
    public IObservable<Unit> bannerReceived => _bannerReceived;
    public IObservable<Unit> interstitialReceived => _interstitialReceived;
    public IObservable<Unit> incentivizedReceived => _incentivizedReceived;
    public IObservable<Unit> interstitialShown => _interstitialShown;
    public IObservable<Unit> interstitialClosed => _interstitialClosed;

    /// <summary>
    /// Messages are built and written only when debug logging is on.
    /// </summary>
    static void log(string type, string msg) {
      if (Log.isDebug) Log.rdebug($"RevMob {type}: {msg}");
    }

    public void SessionIsStarted() {
      log("SessionIsStarted", "");
      _sessionStarted.value = true;
    }

    public void SessionNotStarted(string message) {
      log("SessionNotStarted", message);
    }

    public void AdDidReceive(string revMobAdType) {
      log("AdDidReceive", revMobAdType);

      // A banner is matched by the exact string "Banner". Other types count as interstitial when
      // RevMobConsts.isInterstitial says so, and the rest are only logged.
      if(revMobAdType == "Banner")
        _bannerReceived.push(F.unit);
      else if (RevMobConsts.isInterstitial(revMobAdType))
          _interstitialReceived.push(F.unit);
    }
    
    public void AdDidFail(string revMobAdType) {
      log("AdDidFail", revMobAdType);
    }

    public void AdDisplayed(string revMobAdType) {
      log("AdDisplayed", revMobAdType);
      // This push clears the interstitial ready flag in RevMobAdNet, so a displayed ad is not
      // shown twice.
      if (RevMobConsts.isInterstitial(revMobAdType))
        _interstitialShown.push(F.unit);
    }

    public void UserClickedInTheAd(string revMobAdType) {
      log("UserClickedInTheAd", revMobAdType);
    }

    public void UserClosedTheAd(string revMobAdType) {
      log("UserClosedTheAd", revMobAdType);
      // Interstitial closes and rewarded video closes go to separate streams; a rewarded close
      // resolves a pending rewarded show with false.
      if (RevMobConsts.isInterstitial(revMobAdType))
        _interstitialClosed.push(F.unit);
      else if (revMobAdType == RevMobConsts.REWARDED_VIDEO)
        _incentivizedClosed.push(F.unit);
    }

    public void VideoNotCompletelyLoaded() {  
      log("VideoNotCompletelyLoaded", "");
    }

    public void VideoStarted() {
      log("VideoStarted", "");
    }

    public void RewardedVideoReceived() {
      log("RewardedVideoReceived", "");
      // Sets hasRewarded in RevMobAdNet, marking a rewarded video as ready.
      _incentivizedReceived.push(F.unit);
    }

    public void RewardedVideoNotCompletelyLoaded() {
      log("RewardedVideoNotCompletelyLoaded", "");
    }

    public void RewardedVideoStarted() {
      log("RewardedVideoStarted", "");
    }

    private readonly Subject<Unit> _incentivizedFinished = new Subject<Unit>();
    public IObservable<Unit> incentivizedFinished => _incentivizedFinished;
    private readonly Subject<Unit> _incentivizedClosed = new Subject<Unit>();
    public IObservable<Unit> incentivizedClosed => _incentivizedClosed;

    /// <summary>
    /// A pending rewarded show resolves true when this arrives before a close.
    /// </summary>
    public void RewardedVideoCompleted() {
      log("RewardedVideoCompleted", "");
      _incentivizedFinished.push(F.unit);
    }

    public void RewardedPreRollDisplayed() {
      log("RewardedPreRollDisplayed", "");
    }

    public void InstallDidReceive(string message) {
      log("InstallDidReceive", message);
    }

    public void InstallDidFail(string message) {
      log("InstallDidFail", message);
    }
  }
}
