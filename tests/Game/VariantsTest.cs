/*
 * Starts the game with each other game data choice ("advanced", "boat", "firefighter", "pony") and
 * with the plain one, and plays it through Game's host paths. Each test begins with Game.start,
 * which resets the engine and, unless asked to keep them, the prefs. It then clicks its way to a
 * level and drives it by pointer, trigger and collision events sent through EngineHost. Between
 * events it steps fixed-length frames and reads the scene back by path and component.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Assets.Code;
using Assets.Code.Utils;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;
using static Assets.Code.Models.AdvancedLevelResult.StarState;
using Object = UnityEngine.Object;

// The games of the other game data choices, and what every level holds, as the host runs them.
[Collection("engine")]
public class VariantsTest {
  /// <summary>
  /// Games with one world have no world grid to click, unlike Game.toLevelSelect, so the car is
  /// picked straight after Start.
  /// </summary>
  static void toLevelSelect() { // of a game with one world
    Game.click("Start/Start");
    Game.click("CarSelect/Grid/Button(Clone)[1]");
  }

  /// <summary>
  /// Game.until fails the test if the Play screen is not up within its default 5 s; the extra 0.1 s
  /// lets the level's behaviours get their first frames.
  /// </summary>
  static void play(int level) {
    Game.click($"LevelSelect(Clone)/Grid/Button(Clone)[{level}]");
    Game.until(() => Game.screen == "Play");
    Game.frames(0.1f);
  }

  /// <summary>
  /// GetComponentsInChildren is called without includeInactive, so only active star objects, the
  /// root's own name included, are joined in hierarchy order, e.g. "Star1,Star2,Star3".
  /// </summary>
  static string stars(string path) =>
    string.Join(",", Game.find(path).GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => n.EndsWith("Star") || n.StartsWith("Star")));

  /// <summary>
  /// Passes true so that inactive descendants are found too, as the monkey button must be while
  /// hidden; First throws when no descendant has the name.
  /// </summary>
  static GameObject under(Component c, string name) => c.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

  /// <summary>
  /// FindObjectsOfType goes through Engine.findAll, which skips objects that are not live or not
  /// active in hierarchy, so hidden and destroyed clones are not counted.
  /// </summary>
  static int count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

  [Fact]
  public void aMotorbikeRunEarnsTheLevelsStarsShownWhenFinishedAndKeptOnItsButton() {
    // Game.start runs the prefs callback after the prefs file is renewed and before the settings
    // are read anew, so the setting is in place from the first scene.
    Game.start("advanced", prefs: () => PlayerPrefs.SetInt("completed|Hills", 1));
    toLevelSelect();
    play(2); // within 30 s, a back flip
    var bike = Object.FindObjectOfType<AdvancedCar>();
    // The button is pressed and never released, so the motor stays on for the rest of the run.
    EngineHost.pointerDown(Game.find("AdvancedUI(Clone)/RightButton"));
    Game.frames(0.1f);
    Assert.True(bike.leftWheel.GetComponent<HingeJoint2D>().useMotor);
    bike.body.velocity = new Vector2(10, 0); // what the wheel's motor would give
    // The rotation goes 100, 200, 300 and back to 0 over four 0.1 s steps, one full turn that is
    // counted as a single back flip and no front flip.
    foreach (var angle in new[] { 100f, 200, 300, 0 }) {
      bike.body.rotation = angle; // turning over backwards in the air
      Game.frames(0.1f);
    }
    Assert.Equal((1, 0), (bike.backflips, bike.frontflips));
    Assert.NotNull(GameObject.Find("AdvancedUI(Clone)/BackFlipText"));
    // A hit of the biker's head on the terrain loses the perfect run, yet the three numbered stars
    // are still expected; the time and the back flip earn them.
    EngineHost.collisionEnter(Game.find("Car(Clone)/BikerHead"), Game.find("Level/Terrain"));
    Assert.Null(GameObject.Find("AdvancedUI(Clone)/PerfectRun"));
    Game.win();
    // Two seconds let the finish screen build its stars before they are read.
    Game.frames(2);
    Assert.Equal("Star1,Star2,Star3", stars("LevelFinished(Clone)"));

    // The prefs are kept, so the stars of the first run must come back on level 2's button after a
    // fresh start.
    Game.start("advanced", keepPrefs: true);
    toLevelSelect();
    Assert.Equal("Star1,Star2,Star3", stars("LevelSelect(Clone)/Grid/Button(Clone)[2]"));
  }

  [Fact]
  public void starsGoToATimeWithinTheLimitAPickedStarFlipsOfTheRightKindAndAPerfectRunAndStayOnceGot() {
    Game.start("advanced");
    // A WorldModel built straight from the game data scores runs without playing them, so each
    // star rule can be tried with chosen times and counts.
    var world = new WorldModel(Game.main.gameData.worlds[0]); // levels 1, 2, 3: a star, a back flip, a front flip; 7: two back flips
    Func<int, float, int, int, int, bool, AdvancedLevelResult> run = (level, time, picked, back, front, perfect) =>
      world.levelCompleted(level, new LevelCompletedData(true, 0, picked, 1, time, new LevelCompletedAdvancedData(back, front, perfect).some())).get;
    // At 24.9 s with no picked star and no perfect run, the first two stars are got now and the
    // picked-star and special stars are not.
    var r = run(1, 24.9f, 0, 1, 1, false);
    Assert.Equal((GOT_NOW, GOT_NOW, NEVER_GOT, NEVER_GOT), (r.star1, r.star2, r.star3, r.specialStar));
    // At 25.5 s the time star is not earned again, but it stays GOT_BEFORE from the first run; the
    // picked star and the perfect run earn the third and the special star.
    r = run(1, 25.5f, 1, 0, 0, true);
    Assert.Equal((GOT_NOW, GOT_BEFORE, GOT_NOW, GOT_NOW), (r.star1, r.star2, r.star3, r.specialStar));
    var got = world.getAchievements(1);
    Assert.True(got._1 && got._2 && got._3 && got._4);
    // At 31 s the time star of level 2 is missed, and three front flips do not earn the star that
    // asks for a back flip.
    r = run(2, 31, 0, 0, 3, false);
    Assert.Equal((NEVER_GOT, NEVER_GOT), (r.star2, r.star3));
    Assert.Equal(GOT_NOW, run(3, 10, 0, 0, 1, false).star3);
    // Level 7 asks for two back flips, so one earns nothing.
    Assert.Equal(NEVER_GOT, run(7, 10, 0, 1, 0, false).star3);
  }

  [Fact]
  public void aBoatsMotorPushesOnlyInWaterAndAnOverturnedBoatRightsItself() {
    Game.start("boat");
    toLevelSelect();
    play(1);
    var body = Game.find("Car(Clone)/Body").GetComponent<Rigidbody2D>();
    GameObject motor = Game.find("Car(Clone)/Body/MotorTrigger"), water = Game.find("Level/Water");
    var particles = Game.find("Car(Clone)/MotorParticles").GetComponent<ParticleSystem>();
    // The motor is held for both pushes, so only the trigger with the water changes between them.
    EngineHost.pointerDown(Game.find("Play/RightButton"));
    Func<float> push = () => { // a physics step or two from rest
      (body.velocity, body.angularVelocity) = (Vector2.zero, 0);
      EngineHost.frame(Time.fixedDeltaTime);
      return body.velocity.x;
    };
    // The motor trigger is not yet in the water, so this push is the baseline the wet push must
    // beat by more than 1.
    var dry = push();
    Assert.False(particles.enableEmission);
    EngineHost.triggerEnter(motor, water);
    Assert.True(push() > dry + 1);
    Assert.True(particles.enableEmission);
    EngineHost.triggerExit(motor, water);
    EngineHost.pointerUp(Game.find("Play/RightButton"));

    // The boat is set upside down at rest; after 3.5 s it is still at 180 and after 2 s more it is
    // upright, checked to one decimal place.
    body.velocity = Vector2.zero;
    body.rotation = 180;
    Game.frames(3.5f);
    Assert.Equal(180, body.rotation, 1);
    Game.frames(2);
    Assert.Equal(0, body.rotation, 1);

    // Its looks given an animator: with no wheels to drive it, the frames go on without a fault.
    var sprites = Game.find("Car(Clone)").GetComponent<BaseCar>().carSprites;
    sprites.animator = sprites.gameObject.AddComponent<Animator>();
    var faults = 0;
    // Engine.send logs exceptions from messages through Debug.LogException instead of throwing
    // them, so faults are counted from the log.
    Application.LogCallback count = (message, trace, type) => { if (type == LogType.Exception) faults++; };
    Application.logMessageReceivedThreaded += count;
    Game.frames(0.2f);
    Application.logMessageReceivedThreaded -= count;
    Assert.Equal(0, faults);
  }

  [Fact]
  public void theFireEngineSpraysAFireInRangeUntilItIsOutAndItsMonkeyPutsOutAnother() {
    Game.start("firefighter");
    toLevelSelect();
    play(1);
    // The monkey button starts inactive, so it is found with under, which sees inactive objects.
    var monkeyButton = under(Game.find("FirefighterUI(Clone)").transform, "Monkey");
    GameObject truck = Game.find("Car(Clone)/Body"), fire1 = Game.find("Level/Fire1"), fire2 = Game.find("Level/Fire2");
    var flames = fire1.GetComponentInChildren<ParticleSystem>();
    Assert.False(monkeyButton.activeSelf);
    EngineHost.triggerEnter(truck, fire1);
    Game.frames(0.1f);
    Assert.True(monkeyButton.activeSelf);
    EngineHost.pointerDown(Game.find("FirefighterUI(Clone)/Water"));
    Game.frames(1);
    // After 1 s of spray the emission rate is expected between 5 and 6.
    Assert.InRange(flames.emissionRate, 5, 6); // half its life left: the flames between a tenth and the whole
    Assert.True(fire1.GetComponent<Collider2D>().enabled);
    Game.frames(1.5f);
    // By 2.5 s of spray the fire is out: its collider and flames are off, its smoke is shown and
    // the monkey button is hidden again.
    Assert.Equal((false, 0f, true, false), (fire1.GetComponent<Collider2D>().enabled, flames.emissionRate,
      under(fire1.transform, "Smoke").activeSelf, monkeyButton.activeSelf));
    Assert.Equal(1, EngineHost.played.Count(c => c == "Fire out"));
    EngineHost.pointerUp(Game.find("FirefighterUI(Clone)/Water"));

    EngineHost.triggerEnter(truck, fire2);
    Game.frames(0.1f);
    // The click result is not asserted here; the monkey's presence is checked by the find that
    // follows.
    EngineHost.click(monkeyButton);
    Game.frames(0.1f);
    var monkey = Game.find("Monkey(Clone)/Body");
    EngineHost.triggerEnter(monkey, fire2);
    // With no spray from the truck, only the monkey's contact puts out the second fire within the
    // 3 s.
    Game.frames(3);
    Assert.False(fire2.GetComponent<Collider2D>().enabled);
    Assert.Equal(2, EngineHost.played.Count(c => c == "Fire out"));
    Assert.Equal(16, monkey.layer); // going back
  }

  [Fact]
  public void thePonyIsDressedFirstInFreeOrAdUnlockedItemsAndRunsInThemAsTheCar() {
    Game.start("pony");
    Game.click("Start/Start");
    Assert.Equal("PonyCustomize(Clone)", Game.screen);
    // Single throws unless exactly one SkeletonAnimation besides the butterfly is active, so this
    // also checks that only one pony is shown.
    Func<SkeletonAnimation> pony = () => Object.FindObjectsOfType<SkeletonAnimation>().Single(a => a.name != "Butterfly");
    // A slot counts as worn when it has an attachment.
    Func<string, bool> worn = slot => pony().skeleton.FindSlot(slot).Attachment != null;
    Assert.True(worn("akis_1") && !worn("akis_2") && worn("kunas"));
    Game.click("ItemsPanel/ItemButton(Clone)[3]"); // the eyes in the third colour
    Assert.Contains("akis_1:2", PlayerPrefs.GetString("pony-skin", ""));
    var locked = Game.find("ItemsPanel").transform.GetChild(3);
    // The rewarded ad's availability waits on the local backend over HTTP, so real waits, up to 10
    // s, are used.
    Game.until(() => under(locked, "GetFreeImage").activeSelf, real: true);
    // The first click on the locked item plays the ad and unlocks it; the second wears it.
    Game.click("ItemsPanel/ItemButton(Clone)[4]"); // a rewarded ad unlocks the other eyes
    Game.until(() => !under(locked, "GetFreeImage").activeSelf, real: true);
    Game.click("ItemsPanel/ItemButton(Clone)[4]");
    Assert.True(worn("akis_2") && !worn("akis_1"));

    Game.click("PonyCustomize(Clone)/Play");
    Game.click("Grid/Button(Clone)[1]/Background");
    Assert.Equal("LevelSelect", Game.screen);
    play(1);
    // The skin chosen in the customization is expected again on the pony as the level's car.
    Assert.True(worn("akis_2") && !worn("akis_1"));
    Assert.Equal("jump", pony().AnimationName);
  }

  [Fact]
  public void withoutRewardedAdsALockedPonyItemLeadsToBuyingAllBehindTheParentalGate() {
    // The environment is the process's, so the variable is cleared in finally, even when an
    // assertion fails.
    Environment.SetEnvironmentVariable("ADS_NO_FILL", "unityads,vungle,adbuddiz,applovin,chartboost,revmob,inmobi,supersonic");
    try {
      Game.start("pony");
      Game.click("Start/Start");
      Game.click("ItemsPanel/ItemButton(Clone)[4]");
      Assert.Equal("ParentalGate", Game.screen);
    } finally {
      Environment.SetEnvironmentVariable("ADS_NO_FILL", null);
    }
  }

  [Fact]
  public void mudOnAWheelDirtiesTheScreenAtMostOnceASecondAndWaterDoesNot() {
    Game.start();
    Game.toLevelSelect();
    play(1);
    GameObject left = Game.find("Car(Clone)/LeftWheel"), right = Game.find("Car(Clone)/RightWheel"), mud = Game.find("Level/Mud");
    EngineHost.triggerEnter(left, Game.find("Level/Water"));
    Assert.Equal(0, count("Dirt(Clone)"));
    // Both wheels enter the mud in the same moment, yet only one dirt is made.
    EngineHost.triggerEnter(left, mud);
    EngineHost.triggerEnter(right, mud);
    Assert.Equal(1, count("Dirt(Clone)"));
    // After more than a second, a new entry into the mud makes a second dirt.
    Game.frames(1.1f);
    EngineHost.triggerExit(left, mud);
    EngineHost.triggerEnter(left, mud);
    Assert.Equal(2, count("Dirt(Clone)"));
  }

  [Fact]
  public void aLevelsComponentsBuildPlaceFollowTheCameraAndActOnContacts() {
    Game.start();
    Game.toLevelSelect();
    play(1);
    foreach (var path in new[] { "Level/Water", "Props/Wavy", "HillTerrain/Terrain1" })
      Assert.True(Game.find(path).GetComponent<MeshFilter>().mesh.triangles.Length > 0, path);
    // Planks are counted under both names, the original and its clones.
    Assert.Equal((5, 3), (count("Plank") + count("Plank(Clone)"), Game.find("Props/PutRandomly").transform.childCount - 3));
    Assert.Equal(5, Game.find("Chain/Wire").transform.localScale.x, 3);
    var coins = count("HillCoin(Clone)");
    var parallax = Game.find("Props/Parallax").transform;
    var x = parallax.position.x;

    // With the car moved to x 200, the camera and FollowCamera are expected at 207, FollowTarget
    // at 200 and the parallax 100 along. More coins are placed and the hill terrain reaches past
    // 200.
    Game.find("Car(Clone)/Body").transform.position = new Vector3(200, 2, 0);
    Game.frames(0.2f);
    Assert.Equal(207, Camera.main.transform.position.x, 2);
    Assert.Equal(207, Game.find("Props/FollowCamera").transform.position.x, 2);
    Assert.Equal(x + 100, parallax.position.x, 2);
    Assert.Equal(200, Game.find("Props/FollowTarget").transform.position.x, 2);
    Assert.True(count("HillCoin(Clone)") > coins);
    Assert.True(Game.find("Props/HillTerrain").GetComponentsInChildren<Ferr2D_Path>().Max(p => p.pathVerts.Max(v => v.x)) > 200);

    EngineHost.collisionEnter(Game.find("Props/Crate"), Game.find("Level/Terrain"));
    EngineHost.triggerEnter(Game.find("Car(Clone)/Body"), Game.find("Props/Barrel"));
    // 0.6 s lets the crate break and the barrel explode before they are checked.
    Game.frames(0.6f);
    Assert.Null(GameObject.Find("Props/Crate"));
    Assert.NotNull(GameObject.Find("Broken crate(Clone)"));
    Assert.NotNull(GameObject.Find("Barrel/Explosion"));
    Assert.False(Game.find("Props/Barrel").GetComponent<SpriteRenderer>().enabled);

    // A hill generator with no coin interval or spacing places no coins and ends.
    var hill = Game.find("Props/HillGenerator").GetComponent<HillGenerator>();
    (hill.coinInterval, hill.coinSpacing, hill.coinCount) = (0, 0, 0);
    // Start runs on a pool thread, so a loop that never ends fails the test after 2 s instead of
    // hanging it; Wait returns false on timeout.
    Assert.True(Task.Run(hill.Start).Wait(2000));
    // Water away from the origin, with a third pair of corners, is built in its own coordinates: raycasts that miss
    // leave its surface at its start points' height, lowered.
    var water = Object.Instantiate(Game.find("Level/Water"), new Vector3(20, 3, 0), Quaternion.identity).transform;
    var generator = water.GetComponent<WaterMeshGenerator>();
    foreach (var (name, along) in new[] { ("Start3", 0), ("End3", 10) }) {
      var corner = new GameObject(name).transform;
      corner.SetParent(water, false);
      // The corners are local to the copy, at along 0 and 10 with z 10, so the mesh is expected in
      // those coordinates and not offset by the copy's (20, 3, 0).
      corner.localPosition = new Vector3(along, 0, 10);
      if (along == 0) generator.startPoint3 = corner; else generator.endPoint3 = corner;
    }
    Game.frames(0.1f);
    var vertices = water.GetComponent<MeshFilter>().mesh.vertices;
    // The first vertex sits at the start points' height lowered by lowerTerrain, and the last
    // vertex is the third end corner as set.
    Assert.Equal((-generator.lowerTerrain, new Vector3(10, 0, 10)), (vertices[0].y, vertices[vertices.Length - 1]));
  }
}
