/*
 * Starts a level scene on its own; checks the order of sounds through EngineHost.played, including
 * when the settings mute them; builds Gradle text with Tools.gradle; and drives Tools.console. The
 * console works only while GAME_DEBUG_BUILD is set, which the last test sets and then clears. Each
 * game test begins with Game.start, so no state carries over between tests.
 */
using System;
using System.Linq;
using Assets.Code;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The level test mode, the sounds, and the host's Gradle and debug console commands.
[Collection("engine")]
public class ToolsTest {
  [Fact]
  public void aLevelSceneStartedAloneBringsMainAndRestartPlaysItAgain() {
    // Started alone, a level scene brings in Main and the default car.
    Game.start(scene: "Farm Level 3");
    Assert.Equal("Farm Level 3", SceneManager.GetActiveScene().name);
    Assert.Equal("Jeep(Clone)", Object.FindObjectOfType<BaseCar>().carSprites.name);
    EngineHost.triggerEnter(Game.find("Car(Clone)/Body"), Game.find("Level/Coin1"));
    Game.win();
    // The win saves level 3 as completed for Farm.
    Assert.Equal(3, PlayerPrefs.GetInt("completed|Farm", 0));
    Game.click("WonGO/Restart");
    Game.until(() => Game.screen == "Play");
    Assert.Equal("Farm Level 3", SceneManager.GetActiveScene().name);
    // Restart reloads the level, so the coin is back and Main is not duplicated.
    Assert.NotNull(GameObject.Find("Level/Coin1"));
    Assert.Single(Object.FindObjectsOfType<Main>());
  }

  // The fifth car has an engine of its own; the ground has a hit and a drive sound; the won panel a sound.
  static void driveTheRacerIntoTheGround() {
    Game.click("Start/Start");
    Game.click("Grid/Button(Clone)[1]/Background");
    // The NextButton pages the car grid, so its first button is the car named in the method's
    // comment.
    Game.click("CarSelect/NextButton");
    Game.click("CarSelect/Grid/Button(Clone)[1]");
    Game.click("LevelSelect(Clone)/Grid/Button(Clone)[1]");
    Game.until(() => Game.screen == "Play");
    EngineHost.pointerDown(Game.find("Play/RightButton"));
    Game.frames(0.1f);
    EngineHost.collisionEnter(Game.find("Car(Clone)/Body"), Game.find("Level/Terrain"));
    EngineHost.collisionEnter(Game.find("Car(Clone)/LeftWheel"), Game.find("Level/Terrain"));
    EngineHost.triggerEnter(Game.find("Car(Clone)/Body"), Game.find("Level/Coin1"));
    Game.frames(0.1f);
    Game.win();
  }

  [Fact]
  public void hitsDrivingAndTheEnginePlayUnlessTheSettingsSilenceThem() {
    Game.start();
    driveTheRacerIntoTheGround();
    // Every sound of the drive, in the order it is played.
    Assert.Equal(new[] { "Music", "Racer start", "Racer engine", "Hit", "Coin", "Drive", "Won" }, EngineHost.played);

    Game.start();
    foreach (var button in new[] { "Main/Settings", "Settings/Sounds", "Settings/Music", "Settings/Close" }) Game.click(button);
    var before = EngineHost.played.Count;
    driveTheRacerIntoTheGround();
    // With sounds and music off, the same drive adds nothing to the list.
    Assert.Equal(before, EngineHost.played.Count);
  }

  [Fact]
  public void gradleTemplatesNeedSdk14AndGiveEachAbiItsVersionCode() {
    Assert.Equal("include ':main', ':ads', ':iap'", Tools.gradle("settings main ads iap"));
    Assert.Equal("include ':main'", Tools.gradle("settings main"));
    // An SDK below 14 throws, with the limit in the message.
    Assert.Contains("at least 14", Assert.Throws<Exception>(() => Tools.gradle("main 13 42 a.b")).Message);
    var main = Tools.gradle("main 14 42 a.b ads");
    // Each ABI's code is abiVersion × 1000 plus the base code; for example, 3 with versionCode 42
    // gives 3042.
    foreach (var line in new[] { "versionCode 42", "minSdkVersion 14", "defaultConfig.applicationId = \"a.b\"", "compile project(':ads')",
        "versionCode = 3;", "versionCode = 6;", "variant.mergedFlavor.versionCode = abiVersion * 1000 + android.defaultConfig.versionCode" })
      Assert.Contains(line, main);
    var lib = Tools.gradle(@"lib C:\Unity\classes.jar compile 'x:y:1'");
    // Backslashes in the jar path become forward slashes.
    Assert.Contains("compile files('C:/Unity/classes.jar')", lib);
    Assert.Contains("\ncompile 'x:y:1'\n", lib);
  }

  [Fact]
  public void theDebugConsoleOfADevelopmentBuildListsAndRunsWhatTheAdsRegistered() {
    Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", "1");
    try {
      Game.start();
      var list = Tools.console("").Split('\n');
      Assert.Contains("ObroVia: App Version", list);
      Assert.Contains("AdMob: Display interstitial", list);
      Game.frames(0.5f);
      Func<int> shown = () => Stubs.AdStandIn.asked.Count(a => a == "AdMob show interstitial");
      var before = shown();
      // A command that succeeds returns an empty string and shows one more interstitial.
      Assert.Equal("", Tools.console("LORVARELAds Show interstitial AdMob"));
      Assert.Equal(before + 1, shown());
    } finally {
      Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", null);
      // Put back together with the variable, so later tests log at INFO.
      Log.defaultLogger.level = Log.Level.INFO;
    }
    // Once the variable is cleared, the console refuses to run.
    Assert.StartsWith("host: the debug console needs", Tools.console(""));
  }
}
