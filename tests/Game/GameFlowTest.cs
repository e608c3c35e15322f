/*
 * Drives the game end to end through Game's helpers. Each test calls Game.start or
 * Game.startWithConfig to get a fresh engine, settings and prefs, then clicks object paths, steps
 * frames and checks screen names, dialogs, scenes, PlayerPrefs, and what the local backend or
 * AdStandIn.asked recorded. Game time moves in frames of 0.05 s. For longer jumps, a test raises
 * Time.fixedDeltaTime to 1, runs one long EngineHost.frame, and sets the step back to 0.02
 * straight after. Anything that arrives over HTTP is waited for with until(..., real: true), which
 * sleeps between frames and fails after 10 s. Ad switches passed through environment variables are
 * set before start and cleared in finally.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Code;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.ObroVia;
using com.beltelor.ObroVia.AdNetworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The game's jobs, each run once as the host runs the game (its scenes, data and backend).
[Collection("engine")]
public class GameFlowTest {
  /// <summary>
  /// Looked up again on each use, so it always refers to the car of the scene that is loaded now.
  /// </summary>
  static BaseCar car => Object.FindObjectOfType<BaseCar>();

  /// <summary>
  /// Game.screen joins the active screens' names with commas, so waiting for exactly "Play" means
  /// the level has loaded and no other screen is still active.
  /// </summary>
  static void playLevel(int level) {
    Game.click($"LevelSelect(Clone)/Grid/Button(Clone)[{level}]");
    Game.until(() => Game.screen == "Play");
  }

  [Fact]
  public void theStartScreenShowsOnceObroViaIsSetUp() {
    Game.start();
    Assert.Equal("Start", Game.screen);
    // The real ads implementation, not the no-op one, is what the default config selects.
    Assert.IsType<LorvarelAdsImpl>(ObroVia.instance.ads.pureValue.get);
    // The list is locked while it is read, as Game.hit does for the hits, because the backend adds
    // to it as requests arrive.
    lock (Game.backend.requests) Assert.Contains(Game.backend.requests, r => r.StartsWith("GET /config?"));
  }

  [Fact]
  public void startLeadsToTheWorldsOrTheCarsAndBackReturns() {
    Game.start();
    Game.click("Start/Start");
    Assert.Equal("WorldSelect", Game.screen);
    Assert.Equal(4, Game.find("WorldSelect/Grid").transform.childCount);
    Game.click("Screens/BackButton");
    Assert.Equal("Start", Game.screen);
    Game.click("Start/Start");
    // Escape on WorldSelect does what the Back button does.
    Game.key(KeyCode.Escape);
    Assert.Equal("Start", Game.screen);

    // A second start within the same test, with fresh prefs and the "single" data, where Start
    // skips the world choice.
    Game.start("single");
    Game.click("Start/Start");
    Assert.Equal("CarSelect", Game.screen);
  }

  [Fact]
  public void worldSelectOpensUnlockedWorldsOffersLockedOnesAndTheMenuTakesTheWorldsLook() {
    Game.start();
    Game.click("Start/Start");
    // World 2 is locked in fresh prefs, so its button opens WorldUnlock, yet the menu already
    // takes that world's background and terrain.
    Game.click("Grid/Button(Clone)[2]/Background");
    Assert.Equal("WorldUnlock", Game.screen);
    Assert.Equal("Forest background", Game.main.background.sprite.name);
    Assert.Equal("Forest terrain", Game.main.menuTerrain.TerrainMaterial.name);
    Game.click("Screens/BackButton");
    Game.click("Grid/Button(Clone)[1]/Background");
    Assert.Equal("CarSelect", Game.screen);
    Assert.Equal("Farm background", Game.main.background.sprite.name);

    Game.click("Screens/BackButton");
    var unlock = Game.main.screens.worldUnlock; // nothing to offer, as without ads and billing
    // With all three offer buttons hidden, clicking locked world 3 stays on WorldSelect and shows
    // the connection dialog in place of the unlock screen.
    foreach (var b in new[] { unlock.watchAds, unlock.buyPack, unlock.buyAll }) b.gameObject.SetActive(false);
    Game.click("Grid/Button(Clone)[3]/Background");
    Assert.Equal("WorldSelect", Game.screen);
    Assert.Equal(new[] { "No connection to the Internet" }, Game.dialogs);
  }

  [Fact]
  public void purchasesPassTheParentalGateAndEndUnpaid() {
    Game.start();
    Game.click("Start/Start");
    Game.click("Grid/Button(Clone)[2]/Background");
    Assert.Equal(new[] { "$1.99", "$4.99" }, new[] { Game.text("WorldUnlock/PackPrice"), Game.text("WorldUnlock/AllPrice") });
    Game.click("WorldUnlock/BuyPack");
    Assert.Equal("ParentalGate", Game.screen);
    // The gate offers six answers; Game.answer picks the one equal to N × 5, or any other.
    Assert.Equal(6, Game.find("ParentalGate/Grid").transform.childCount);
    Game.answer(false);
    Assert.Equal("WorldUnlock", Game.screen);
    // A wrong answer returns to WorldUnlock and starts no purchase.
    Assert.Equal(new[] { "Wrong answer" }, Game.dialogs);
    Game.click("Dialog(Clone)/Button1");
    Game.frames(0.5f);

    Game.click("WorldUnlock/BuyPack");
    Game.answer(true);
    Game.until(() => Game.dialogs.Length > 0);
    // A right answer starts the purchase, which fails here, so the world stays locked. The pack
    // message and the all-worlds message differ by a full stop.
    Assert.Equal(new[] { "Purchase failed\nPlease try again later." }, Game.dialogs);
    Assert.False(Game.main.selectedWorld.value.isUnlocked);
    Game.key(KeyCode.Escape); // closes the dialog
    Game.frames(0.5f);
    Game.click("WorldUnlock/BuyAll");
    Game.answer(true);
    Game.until(() => Game.dialogs.Length > 0);
    Assert.Equal(new[] { "Purchase failed.\nPlease try again later." }, Game.dialogs);

    Game.click("Screens/BackButton");
    Game.click("Grid/Button(Clone)[1]/Background");
    Game.click("Main/NoAds");
    Assert.Equal("NoAds", Game.screen);
    Assert.Equal("$2.99", Game.text("NoAds/AdsPrice"));
    Game.click("NoAds/BuyAds");
    Game.answer(true);
    // After the gate the game returns to CarSelect at once. The no-ads failure shows only as an
    // analytics hit, so the test waits for that hit over HTTP.
    Assert.Equal("CarSelect", Game.screen);
    Game.until(() => Game.hit("ec=no-ads-iap", "ea=error"), real: true);
    // A failed no-ads purchase leaves the ads object's suicided flag false.
    Assert.False(ObroVia.instance.ads.pureValue.get.suicided);
  }

  [Fact]
  public void anAdUnlocksTheWorldForTheConfiguredTimeCountedDownOnItsButton() {
    Game.start();
    Game.click("Start/Start");
    Game.click("Grid/Button(Clone)[2]/Background");
    Game.click("WorldUnlock/WatchAds");
    Game.until(() => Game.screen == "CarSelect");
    var forest = Game.main.selectedWorld.value;
    // Watching the ad gives a timed unlock, not a lasting one.
    Assert.True(forest.isUnlockedTimed && !forest.isUnlocked);
    // A 300 s unlock, with up to a second of slack for the frames already run.
    Assert.InRange(forest.tempUnlockTime - Time.time, 299, 300);

    Game.click("Screens/BackButton");
    // Reads the button's "m:s" countdown as seconds; for example, "4:59" gives 4 × 60 + 59 = 299.
    Func<int> left = () => Game.text("Grid/Button(Clone)[2]/TimeText").Split(':').Select(int.Parse).Aggregate((m, s) => m * 60 + s);
    var before = left();
    Game.frames(3);
    // About 60 frames of 0.05 s should take 2 to 4 seconds off the count; the range allows for
    // whole-second rounding on both readings.
    Assert.InRange(before - left(), 2, 4);
  }

  [Fact]
  public void aRewardedAdClosedBeforeTheRewardEndsUnwatched() {
    Environment.SetEnvironmentVariable("ADS_CLOSED_EARLY", "revmob,inmobi");
    try {
      Game.start();
      var ads = ObroVia.instance.ads.pureValue.get;
      // Calls a non-public instance method of the ads object that takes one AdNetwork, through
      // reflection, and returns its boxed result.
      Func<string, AdNetwork, object> call = (name, network) =>
        ads.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(AdNetwork) }).Invoke(ads, new object[] { network });
      foreach (var network in new[] { AdNetwork.RevMob, AdNetwork.InMobi }) {
        // Each network must first report a rewarded ad as available, which depends on answers over
        // HTTP.
        Game.until(() => (bool) call("isIncentivizedAvailable", network), real: true);
        // The Option's value is a future that resolves to whether the ad counted as watched.
        var watched = ((Option<Future<bool>>) call("showIncentivized", network)).get;
        Game.until(() => watched.value.isDefined);
        // The network's name is the assert's message, so a failure shows which network it was.
        Assert.False(watched.pureValue.get, network.ToString());
      }
    } finally {
      // Cleared even on failure, so later starts show ads as usual.
      Environment.SetEnvironmentVariable("ADS_CLOSED_EARLY", null);
    }
  }

  [Fact]
  public void anInterstitialThatFailedToLoadIsAskedForAgainAtTheNextRefresh() {
    Environment.SetEnvironmentVariable("ADS_NO_FILL", "superawesome");
    try {
      Game.start();
      // Counts the recorded load requests for that one placement.
      Func<int> loads = () => Stubs.AdStandIn.asked.Count(a => a == "SuperAwesome load placement 30002");
      var before = loads();
      Time.fixedDeltaTime = 1;
      // One frame of 61 s carries the clock past the next ads refresh; the fixed step is 1 s only
      // around this frame.
      EngineHost.frame(61);
      Time.fixedDeltaTime = 0.02f;
      Game.frames(0.1f);
      // Exactly one more load: the failed interstitial is asked for again once.
      Assert.Equal(before + 1, loads());
    } finally {
      Environment.SetEnvironmentVariable("ADS_NO_FILL", null);
    }
  }

  [Fact]
  public void aLevelOfTheWorldLoadsWithTheChosenCarAtTheStart() {
    Game.start();
    Game.toLevelSelect(car: 2);
    Assert.Equal("LevelSelect", Game.screen);
    // Level 2 is still locked in fresh prefs, so its button leaves the screen unchanged.
    Game.click("LevelSelect(Clone)/Grid/Button(Clone)[2]");
    Assert.Equal("LevelSelect", Game.screen);
    Game.main.car.transform.rotation = Quaternion.Euler(0, 0, 30); // a car set up on a slope
    // EngineHost.click runs no frames, unlike Game.click, so the loading screen can be seen right
    // after the click.
    EngineHost.click(Game.find("LevelSelect(Clone)/Grid/Button(Clone)[1]"));
    Assert.True(Game.main.screens.loading.gameObject.activeSelf);
    Game.until(() => Game.screen == "Play");
    Assert.Equal("Farm Level 1", SceneManager.GetActiveScene().name);
    // The second car in the grid is the Truck.
    Assert.Equal("Truck(Clone)", car.carSprites.name);
    Assert.Equal(new Vector3(0, 2, 0), car.transform.position);
    Game.frames(0.1f);
    Assert.True((new Vector3(-1, -0.5f, 0) - car.carSprites.leftWheel.localPosition).magnitude < 0.001f); // the truck's piston wheel at rest
  }

  [Fact]
  public void playingDrivesTheCarCountsCoinsAndAWinOpensTheNextLevelForGood() {
    Game.start();
    Game.toLevelSelect();
    playLevel(1);
    // The motor is on only while the right button or the right arrow is held.
    var motor = car.body.GetComponent<WheelJoint2D>();
    EngineHost.pointerDown(Game.find("Play/RightButton"));
    Game.frames(0.1f);
    Assert.True(motor.useMotor && car.body.velocity.x > 0);
    EngineHost.pointerUp(Game.find("Play/RightButton"));
    Game.frames(0.1f);
    Assert.False(motor.useMotor);
    EngineHost.keyDown(KeyCode.RightArrow);
    Game.frames(0.05f);
    Assert.True(motor.useMotor);
    EngineHost.keyUp(KeyCode.RightArrow);
    Game.frames(0.05f);
    Assert.False(motor.useMotor);

    // Each coin trigger removes the coin and plays the Coin sound once.
    foreach (var coin in new[] { "Level/Coin1", "Level/Coin2" }) EngineHost.triggerEnter(Game.find("Car(Clone)/Body"), Game.find(coin));
    Assert.Null(GameObject.Find("Level/Coin1"));
    Assert.Equal(2, EngineHost.played.Count(c => c == "Coin"));
    Game.win();
    Game.frames(3);
    Assert.Equal("30", Game.text("LevelFinished(Clone)/CoinsText"));
    Assert.NotNull(GameObject.Find("LevelFinished(Clone)/WonGO"));

    // keepPrefs reuses the same prefs file, so the saved win survives the restart and level 2
    // opens.
    Game.start(keepPrefs: true);
    Game.toLevelSelect();
    Assert.NotNull(GameObject.Find("Button(Clone)/Label"));
    playLevel(2);
    Assert.Equal("Farm Level 2", SceneManager.GetActiveScene().name);
  }

  [Fact]
  public void theLevelsEventsSwitchTheControlsOffAndOnAgain() {
    Game.start();
    Game.toLevelSelect();
    playLevel(1);
    var body = Game.find("Car(Clone)/Body");
    EngineHost.triggerEnter(body, Game.find("Props/ControlsOff"));
    EngineHost.pointerDown(Game.find("Play/RightButton"));
    Game.frames(0.1f);
    Assert.Equal(Vector2.zero, car.body.velocity);
    EngineHost.triggerEnter(body, Game.find("Props/ControlsOn"));
    Game.frames(0.1f);
    Assert.True(car.body.velocity.x > 0);
  }

  [Fact]
  public void aFinishedLevelRestartsGoesOnOrIsLeftAndFallingLoses() {
    // A saved "completed|Farm" of 11 opens level 11 straight away.
    Game.start(prefs: () => PlayerPrefs.SetInt("completed|Farm", 11));
    Game.toLevelSelect();
    playLevel(11);
    // Dropping the body to y = -21 counts as a fall, and the level ends lost with no Next button.
    car.body.transform.position = new Vector3(0, -21, 0);
    Game.until(() => Game.screen == "LevelFinished");
    Assert.NotNull(GameObject.Find("LevelFinished(Clone)/LostGO"));
    Assert.Null(GameObject.Find("Next"));
    Game.click("LostGO/Restart2");
    Game.until(() => Game.screen == "Play");
    Assert.Equal("Farm Level 11", SceneManager.GetActiveScene().name);
    Game.win();
    Game.click("WonGO/Next");
    Game.until(() => Game.screen == "Play");
    Assert.Equal("Farm Level 12", SceneManager.GetActiveScene().name);
    Game.win();
    // Next from Farm Level 12 returns to LevelSelect and loads the Empty scene, not a further
    // level.
    Game.click("WonGO/Next");
    Assert.Equal("LevelSelect", Game.screen);
    Assert.Equal("Empty", SceneManager.GetActiveScene().name);
  }

  [Fact]
  public void aLevelFinishedAfterTheUnlockRanOutLeadsToTheUnlockScreen() {
    Game.start();
    Game.click("Start/Start");
    Game.click("Grid/Button(Clone)[2]/Background");
    Game.click("WorldUnlock/WatchAds");
    Game.until(() => Game.screen == "CarSelect");
    Game.click("CarSelect/Grid/Button(Clone)[1]");
    playLevel(1);
    Time.fixedDeltaTime = 1;
    // One 300 s frame lets the timed unlock run out during the level, so the win leads to
    // WorldUnlock.
    EngineHost.frame(300);
    Time.fixedDeltaTime = 0.02f;
    Game.win();
    Assert.Equal("WorldUnlock", Game.screen);
    Assert.Equal(new[] { "Time over" }, Game.dialogs);
  }

  [Fact]
  public void adsShowOnTheScreensTheConfigNames() {
    Game.start();
    var ads = ObroVia.instance.ads.pureValue.get;
    // Waits over HTTP until the offerwall's setup is known.
    Game.until(() => ads.offerwall.pureValue.isSome, real: true);
    var wall = ads.offerwall.pureValue.get.get;
    Func<bool> banner = () => Object.FindObjectsOfType<Transform>().Any(t => t.name.EndsWith(" banner"));
    // The left case of fns means the game's own offerwall object; otherwise a panel is looked up
    // by its name.
    Func<bool> offerwall = () => wall.fns.isLeft ? Game.main.offerwall.gameObject.activeSelf : GameObject.Find("Kidoz panel") != null;
    Func<bool> noAds = () => Game.main.noAds.gameObject.activeSelf;
    Game.click("Start/Start"); // once the offerwall is known
    Game.click("Screens/BackButton");
    // The tuples are (banner, offerwall, noAds): the start screen shows only the offerwall, level
    // select only noAds, car select the banner and noAds, world select none.
    Assert.Equal((false, true, false), (banner(), offerwall(), noAds()));
    Game.toLevelSelect();
    Assert.Equal((false, false, true), (banner(), offerwall(), noAds()));
    Game.click("Screens/BackButton");
    Assert.Equal((true, false, true), (banner(), offerwall(), noAds()));
    Game.click("Screens/BackButton");
    Assert.Equal((false, false, false), (banner(), offerwall(), noAds()));

    Game.click("Grid/Button(Clone)[1]/Background");
    Game.click("CarSelect/Grid/Button(Clone)[1]");
    playLevel(1);
    // A recorded call's second word is its action; banners and panels are left out, so only
    // full-screen shows are counted.
    Func<int> fullScreen = () => Stubs.AdStandIn.asked.Count(a => a.Split(' ')[1] == "show" && !a.EndsWith("banner") && !a.EndsWith("panel"));
    var shown = fullScreen();
    Game.win();
    Game.frames(0.2f);
    // One win brings exactly one full-screen ad, and the finished screen shows all three items.
    Assert.Equal(shown + 1, fullScreen());
    Assert.Equal((true, true, true), (banner(), offerwall(), noAds()));
  }

  [Fact]
  public void theFirstInterstitialWaitsForTheConfiguredDelay() {
    // Changes the delay in the config text from 1 to 600 before the start.
    Game.startWithConfig("\"first-interstitial-delay\": 1,", "\"first-interstitial-delay\": 600,", () => {
      Func<int> interstitials = () => Stubs.AdStandIn.asked.Count(a => a.Split(' ')[1] == "show" && !a.EndsWith("banner") && !a.EndsWith("panel"));
      var shown = interstitials();
      Game.toLevelSelect();
      playLevel(1);
      Game.win();
      Game.frames(0.2f);
      // No interstitial yet, because 600 s have not passed since the start.
      Assert.Equal(shown, interstitials());
      Time.fixedDeltaTime = 1;
      // One 600 s frame passes the delay, so the next win shows exactly one.
      EngineHost.frame(600);
      Time.fixedDeltaTime = 0.02f;
      Game.click("WonGO/Restart");
      Game.until(() => Game.screen == "Play");
      Game.win();
      Game.frames(0.2f);
      Assert.Equal(shown + 1, interstitials());
    });
  }

  [Fact]
  public void settingsToggleMusicAndSoundsForGood() {
    Game.start();
    Game.click("Main/Settings");
    Assert.Equal("Settings", Game.screen);
    Assert.Equal(new[] { "Sounds ON", "Music ON" }, new[] { Game.text("Settings/SoundsText"), Game.text("Settings/MusicText") });
    Assert.True(Game.main.backgroundAudio.isPlaying);
    Game.click("Settings/Music");
    Game.click("Settings/Sounds");
    Assert.Equal(new[] { "Sounds OFF", "Music OFF" }, new[] { Game.text("Settings/SoundsText"), Game.text("Settings/MusicText") });
    Assert.False(Game.main.backgroundAudio.isPlaying);
    // Both prefs are read with a default of 1, so a missing key would fail the check just as a
    // stored 1 would.
    Assert.Equal((0, 0), (PlayerPrefs.GetInt("music-enabled", 1), PlayerPrefs.GetInt("sounds-enabled", 1)));
    Game.click("Settings/Music");
    Game.click("Settings/Sounds");
    Assert.True(Game.main.backgroundAudio.isPlaying);
    Game.click("Settings/Close");
    Assert.Equal("Start", Game.screen);
  }

  [Fact]
  public void anErrorTheGameLogsReachesTheErrorReporter() {
    Game.start("pony", prefs: () => PlayerPrefs.SetString("pony-unlockables", "akis_2")); // saved without its colour
    Game.click("Start/Start"); // the pony's items: the game logs an error for the saved ones
    // The logged error reaches the backend's error reports over HTTP.
    Game.until(() => { lock (Game.backend.errorReports) return Game.backend.errorReports.Any(r => r.Contains("ERROR: Failed parsing PonyUnlockables")); }, real: true);
  }

  [Fact]
  public void rateUsLeadsToTheStoreOrTheFormOrAway() {
    // With a saved total-time of 1000, the first win brings up the small "Hi! Tap me!" prompt.
    Game.start(prefs: () => PlayerPrefs.SetFloat("total-time", 1000));
    Game.click("Start/MoreGames");
    // EngineHost.openedUrls records every URL the game asks to open.
    Assert.Contains(Game.backend.url + "/links/more-games", EngineHost.openedUrls);
    Game.toLevelSelect();
    playLevel(1);
    Game.win();
    Game.frames(0.5f);
    Assert.Equal("Hi! Tap me!", Game.text("DialogPosSmall/Dialog(Clone)/Text"));
    Game.frames(4);
    Game.click("DialogPosSmall/Dialog(Clone)/Button1");
    Assert.Equal("Would you rate us?", Game.text("CanvasForeground/Dialog(Clone)/Text"));
    // Button1, the yes answer, opens the rate link; a further Button1 then confirms, and this is
    // saved as rate-us-completed = 1.
    Game.click("CanvasForeground/Dialog(Clone)/Button1");
    Assert.Contains(Game.backend.url + "/links/rate", EngineHost.openedUrls);
    Game.frames(1.5f);
    Game.click("CanvasForeground/Dialog(Clone)/Button1");
    Assert.Equal(1, PlayerPrefs.GetInt("rate-us-completed", 0));

    Game.start();
    Game.click("Start/Rate");
    Game.frames(4.5f);
    // Fresh prefs and the Start screen's Rate button; Button2 on the prompt leads to the feedback
    // form.
    Game.click("DialogPosSmall/Dialog(Clone)/Button2");
    Assert.Equal("What should we make better?", Game.text("CanvasForeground/Dialog(Clone)/Text"));
    Game.find("CanvasForeground/Dialog(Clone)/Input").GetComponent<UnityEngine.UI.InputField>().text = "More cars";
    Game.click("CanvasForeground/Dialog(Clone)/Button1");
    // The typed text is posted with the "[Kids Racing] " prefix in its data field.
    Game.until(() => { lock (Game.backend.rateUsPosts) return Game.backend.rateUsPosts.Any(p => p["data"] == "[Kids Racing] More cars"); }, real: true);
    Game.frames(0.5f);
    Game.click("CanvasForeground/Dialog(Clone)/Button1");
    Game.frames(1);
    Assert.Empty(Game.dialogs);
  }

  [Fact]
  public void theDaysWorldIsOpenTillMidnightWhenTheConfigSaysSo() {
    Game.startWithConfig("\"day-unlocks\": false", "\"day-unlocks\": true", () => {
      // The open world follows the day of the year modulo 4; for example, day 45 gives 1, which is
      // the second button.
      var day = DateTime.Now.DayOfYear % 4;
      Game.click("Start/Start");
      Game.click($"Grid/Button(Clone)[{day + 1}]/Background");
      Assert.Equal("CarSelect", Game.screen);
      var midnight = (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
      // The unlock ends at midnight, within ±2 s of the seconds counted here.
      Assert.InRange(Game.main.selectedWorld.value.tempUnlockTime - Time.time, midnight - 2, midnight + 2);
    });
  }

  [Fact]
  public void adsAreOffWhenTheConfigSaysNeverAndStayOnWhenTheLicenceIsRefused() {
    const string when = "\"value\": \"if-not-purchased\"";
    // "never" selects the no-op ads; "unlicensed" keeps the real ones. Each call restores the
    // backend's original config afterwards.
    Game.startWithConfig(when, "\"value\": \"never\"",
      () => Assert.IsType<LorvarelAdsNoOpImpl>(ObroVia.instance.ads.pureValue.get));
    Game.startWithConfig(when, "\"value\": \"unlicensed\"",
      () => Assert.IsType<LorvarelAdsImpl>(ObroVia.instance.ads.pureValue.get));
  }

  [Fact]
  public void theGamesEventsReachTheBackend() {
    Game.start();
    Game.toLevelSelect();
    playLevel(1);
    Game.win();
    // All five hits of one play-through are awaited together, within the same 10 s.
    Game.until(() => Game.hit("ec=Button", "ea=Click", "el=Start") && Game.hit("ec=World", "ea=Selected", "el=Farm") &&
      Game.hit("ec=Car", "ea=Selected", "el=Jeep") && Game.hit("ec=Level-v2", "ea=Started", "el=Farm Level 1") &&
      Game.hit("ec=Level-v2", "ea=Won", "el=Farm Level 1"), real: true);
  }
}
