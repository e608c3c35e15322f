using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Threading;
using Assets.Code;
using Assets.Code.Screens;
using com.beltelor.ObroVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state and the game's settings are the process's: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the host starts it (its settings, scenes and data, the local backend), run by frames of a fixed
// length and used through the host's paths.
static class Game {
  public static readonly Stubs.Backend backend = new Stubs.Backend();
  const float dt = 0.05f;
  static string prefsFile;

  [ModuleInitializer]
  internal static void settings() => GameScenes.settings(backend.start());

  /// A new start of the program: the framework and the settings anew; the saved state kept, or a new one (given prefs);
  /// the first scene "Main", or a level scene alone (the level test mode).
  public static void start(string data = "plain", bool keepPrefs = false, Action prefs = null, string scene = "Main") {
    frames(1); // the store's answers still on their way to the last run
    if (!keepPrefs) {
      if (prefsFile != null) File.Delete(prefsFile);
      Environment.SetEnvironmentVariable("GAME_PREFS_FILE", prefsFile = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid()}.txt"));
    }
    EngineHost.reset();
    typeof(ObroVia).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    typeof(TLPIAB).GetProperty("initialized").SetValue(null, false);
    prefs?.Invoke();
    // The settings read anew (a type initializer's Invoke runs it once per process only).
    var init = new DynamicMethod("", null, Type.EmptyTypes, typeof(Main).Module, true);
    var il = init.GetILGenerator();
    il.Emit(OpCodes.Call, typeof(Main).Assembly.GetType("Assets.Code.Settings").TypeInitializer);
    il.Emit(OpCodes.Ret);
    init.Invoke(null, null);
    GameScenes.register(data);
    EngineHost.loadScene(scene);
    until(() => screen == (scene == "Main" ? "Start" : "Play") && ObroVia.instance.ads.pureValue.isSome, real: true);
  }

  /// A start with the backend's configuration changed: `from` replaced by `to`.
  public static void startWithConfig(string from, string to, Action test) {
    var original = backend.configFile;
    var config = Path.Combine(Path.GetTempPath(), $"config-{Guid.NewGuid()}.json");
    File.WriteAllText(config, File.ReadAllText(original).Replace(from, to));
    backend.configFile = config;
    try {
      start();
      test();
    } finally {
      backend.configFile = original;
      File.Delete(config);
    }
  }

  public static Main main => Object.FindObjectOfType<Main>();

  public static void frames(float seconds) {
    for (var t = 0f; t < seconds; t += dt) EngineHost.frame(dt);
  }

  /// Frames until done (at most `seconds` of them); real: waiting for what comes over HTTP, up to 10 s.
  public static void until(Func<bool> done, float seconds = 5, bool real = false) {
    var clock = System.Diagnostics.Stopwatch.StartNew();
    for (var t = 0f; !done(); t += dt) {
      Assert.True(real ? clock.ElapsedMilliseconds < 10000 : t < seconds, "timed out");
      EngineHost.frame(dt);
      if (real) Thread.Sleep(5);
    }
  }

  public static GameObject find(string path) => Program.find(path);

  public static void click(string path) {
    Assert.True(EngineHost.click(find(path)), "nothing to click at " + path);
    frames(0.1f);
  }

  public static void key(KeyCode key) {
    EngineHost.keyDown(key);
    EngineHost.frame(dt);
    EngineHost.keyUp(key);
    frames(0.1f);
  }

  public static string text(string path) => find(path).GetComponent<Text>().text;

  /// The active screens' names.
  public static string screen => string.Join(",", Object.FindObjectsOfType<Assets.Code.Screens.Screen>().Select(s => s.name));

  /// The texts of the open dialogs.
  public static string[] dialogs => Object.FindObjectsOfType<Dialog>().Select(d => d.text.text).ToArray();

  /// Answers the parental gate's "N x 5 = ?" rightly or not.
  public static void answer(bool right) {
    var n = int.Parse(text("ParentalGate/QuestionText").Split(' ')[0]) * 5;
    var labels = find("ParentalGate/Grid").GetComponentsInChildren<Text>().Select(t => t.text == n.ToString()).ToList();
    click($"ParentalGate/Grid/Button(Clone)[{labels.IndexOf(right) + 1}]");
  }

  /// Whether the backend got an analytics hit with these fields.
  public static bool hit(params string[] fields) {
    lock (backend.hits) return backend.hits.Any(h => fields.All(f => h.TryGetValue(f.Split('=')[0], out var v) && v == f.Split('=')[1]));
  }

  /// From the start screen to the level select of the first world, with the car.
  public static void toLevelSelect(int car = 1) {
    click("Start/Start");
    click("Grid/Button(Clone)[1]/Background");
    click($"CarSelect/Grid/Button(Clone)[{car}]");
  }

  /// Drives the car over the open level's finish.
  public static void win() {
    EngineHost.triggerEnter(find("Car(Clone)/Body"), find("Level/Finish"));
    until(() => screen != "Play");
  }
}
