/*
 * The host's extras: the sounds a world's scene data would give (a hit and a drive sound for the levels' ground, a
 * sound on the won panel, an engine of its own for the last car), and the commands `gradle` (the Android export's
 * Gradle templates) and `console` (the debug console of a development build, GAME_DEBUG_BUILD=1).
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.BuildTools.Gradle;
using Assets.Code.Screens;
using Assets.Code.Sounds;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Filesystem;
using UnityEngine;

public static class Tools {
  /// The levels' ground sprite: each world has a hit and a drive sound for it.
  public static readonly Sprite ground = Sprite.Create(null, new Rect(0, 0, 100, 100), new Vector2(.5f, .5f));
  static Tools() { ground.name = "Ground"; }

  static AudioClip clip(string name) => new AudioClip { name = name, length = 0.5f };

  public static void sounds(WorldBinding w) {
    w.hitSoundData.Add(new WorldBinding.HitSoundData { sprite = ground, sound = new SoundInfo { clips = new[] { clip("Hit") } } });
    var drive = new ContinuousSoundInfo { loop = clip("Drive"), curve = AnimationCurve.EaseInOut(0, 1, 1, 0) };
    w.driveSoundData.Add(new WorldBinding.DriveSoundData { sprite = ground, sound = drive });
    var won = (GameObject) typeof(LevelFinishedScreen).GetField("wonGO", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w.finishScreenPrefab);
    won.SetActive(false); // until a level is won
    var fanfare = won.AddComponent<SoundEffectPlayer>();
    fanfare.soundInfo = new SoundInfo { clips = new[] { clip("Won") } };
    fanfare.playOnEnable = true;
    var racer = w.cars.LastOrDefault();
    if (racer && racer.name == "Racer" && !racer.customAudio) {
      racer.customAudio = racer.gameObject.AddComponent<CarAudio>();
      racer.customAudio.audioClip = clip(racer.name + " engine");
      racer.customAudio.startEngine = new SoundInfo { clips = new[] { clip(racer.name + " start") } };
    }
  }

  /// `gradle settings MAIN LIB...`, `gradle main MINSDK VERSIONCODE BUNDLEID LIB...`, `gradle lib JAR [DEPENDENCIES]`:
  /// settings.gradle, the application's or a library's build.gradle.
  public static string gradle(string arg) {
    var a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (a.Length > 1 ? a[0] : "") {
      case "settings": return GradleTemplates.settingsGradleTemplate(a[1], a.Skip(2));
      case "main":
        if (a.Length < 4) break;
        return GradleTemplates.mainTemplate(GradleTemplates.MainTemplateData.apply(a.Skip(4), int.Parse(a[1]), int.Parse(a[2]), a[3]));
      case "lib":
        var deps = arg.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        return GradleTemplates.libTemplate(GradleTemplates.LibTemplateData.apply(deps.Length > 2 ? deps[2] : "", new PathStr(a[1])));
    }
    return "host: gradle settings MAIN LIB... | main MINSDK VERSIONCODE BUNDLEID LIB... | lib JAR [DEPENDENCIES]";
  }

  /// `console`: the registered commands ("group: name"); `console NAME` or `console GROUP NAME` runs the last one
  /// registered under that name (its result comes in the log).
  public static string console(string arg) {
    if (!DConsole.enabled) return "host: the debug console needs a development build (GAME_DEBUG_BUILD=1)";
    var commands = DConsole.instance.commands;
    if (arg == "") return string.Join("\n", commands);
    var found = commands.FindLastIndex(c => c.name == arg || c.group + " " + c.name == arg);
    if (found < 0) return "host: no console command " + arg;
    commands[found].run();
    return "";
  }
}
