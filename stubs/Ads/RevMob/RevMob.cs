// Stands in for the RevMob Unity SDK (session, banner, fullscreen and rewarded video on Android); no ad server.
// It reports to the IRevMobListener given to SetListener.
using System;
using System.Collections.Generic;
using Stubs;

public interface IRevMobListener {
  void SessionIsStarted();
  void SessionNotStarted(string message);
  void AdDidReceive(string revMobAdType);
  void AdDidFail(string revMobAdType);
  void AdDisplayed(string revMobAdType);
  void UserClickedInTheAd(string revMobAdType);
  void UserClosedTheAd(string revMobAdType);
  void VideoNotCompletelyLoaded();
  void VideoStarted();
  void RewardedVideoReceived();
  void RewardedVideoNotCompletelyLoaded();
  void RewardedVideoStarted();
  void RewardedVideoCompleted();
  void RewardedPreRollDisplayed();
  void InstallDidReceive(string message);
  void InstallDidFail(string message);
}

// Ad type names the SDK passes to the listener.
public static class RevMobConsts {
  public const string BANNER = "Banner", FULLSCREEN = "Fullscreen", REWARDED_VIDEO = "RewardedVideo";
  public static bool isInterstitial(string revMobAdType) => revMobAdType == FULLSCREEN;
}

public class RevMob {
  internal const string NAME = "RevMob";
  public enum Test { Enabled, Enabled_With_Fill, Disabled }
  public enum Position { TOP_CENTER, BOTTOM_CENTER }

  public static bool Active { get; set; }
  internal IRevMobListener listener;
  bool bannerWanted;

  // The session starts a frame later and is reported to the listener set by then.
  public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName = "RevMobEventListener") {
    var revmob = new RevMob();
    AdStandIn.record(NAME, "start session");
    AdStandIn.later(() => revmob.listener?.SessionIsStarted());
    return revmob;
  }

  /// <summary>
  /// The body is empty here, whereas the real SDK turns on its logging.
  /// </summary>
  public static void EnableLogs() { }
  public void SetListener(IRevMobListener l) => listener = l;
  public void SetTimeoutInSeconds(int seconds) => AdStandIn.record(NAME, "timeout " + seconds);
  public void SetTestingMode(Test test) => AdStandIn.record(NAME, "testing mode " + test);

  public void ShowBanner(Position position, int x, int y, int w, int h) {
    bannerWanted = true;
    AdStandIn.load(NAME, $"banner {position} {x},{y} {w}x{h}", () => {
      listener?.AdDidReceive(RevMobConsts.BANNER);
      if (bannerWanted) {
        AdStandIn.showView(NAME);
        listener?.AdDisplayed(RevMobConsts.BANNER);
      }
    }, () => listener?.AdDidFail(RevMobConsts.BANNER));
  }

  public void HideBanner() {
    bannerWanted = false;
    AdStandIn.hideView(NAME);
  }

  public RevMobFullscreen CreateFullscreen() => new RevMobFullscreen(this, false);
  public RevMobFullscreen CreateRewardedVideo() => new RevMobFullscreen(this, true);
}

public class RevMobFullscreen {
  readonly RevMob revmob;
  readonly bool rewarded;
  bool loaded, released;

  internal RevMobFullscreen(RevMob revmob, bool rewarded) {
    this.revmob = revmob;
    this.rewarded = rewarded;
    AdStandIn.load(RevMob.NAME, rewarded ? "rewarded video" : "fullscreen", () => {
      if (released) return;
      loaded = true;
      if (rewarded) revmob.listener?.RewardedVideoReceived(); else revmob.listener?.AdDidReceive(RevMobConsts.FULLSCREEN);
    }, () => {
      if (released) return;
      if (rewarded) revmob.listener?.RewardedVideoNotCompletelyLoaded(); else revmob.listener?.AdDidFail(RevMobConsts.FULLSCREEN);
    });
  }

  public void Show() {
    if (rewarded || !loaded) return;
    loaded = false;
    AdStandIn.show(RevMob.NAME, "fullscreen",
      () => revmob.listener?.AdDisplayed(RevMobConsts.FULLSCREEN),
      () => revmob.listener?.UserClosedTheAd(RevMobConsts.FULLSCREEN));
  }

  public void ShowRewardedVideo() {
    if (!rewarded || !loaded) return;
    loaded = false;
    AdStandIn.show(RevMob.NAME, "rewarded video",
      () => revmob.listener?.RewardedVideoStarted(),
      () => revmob.listener?.UserClosedTheAd(RevMobConsts.REWARDED_VIDEO),
      () => revmob.listener?.RewardedVideoCompleted());
  }

  public void Release() {
    released = true;
    loaded = false;
    AdStandIn.record(RevMob.NAME, "release " + (rewarded ? "rewarded video" : "fullscreen"));
  }
}
