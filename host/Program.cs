/*
 * The host: does Unity's part for the game. Starts the local backend (stubs/Backend), points the settings at it,
 * registers the scenes (Scenes.cs), opens "Loader" (which loads "Main") and runs frames in real time (about 60 a
 * second) while it reads commands from stdin; each runs on the main thread between frames (README.md, "Start", lists
 * them). The first
 * argument picks the game data: plain (default), single, advanced, boat, firefighter or pony; `test LEVEL` opens
 * that level scene alone instead (the game's level test mode). End of input quits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
  public static int Main(string[] args) {
    Console.SetError(Console.Out); // the game's log lines among the rest
    var test = Array.IndexOf(args, "test");
    var data = args.Length > 0 && test != 0 ? args[0] : "plain";
    try { GameScenes.worlds(data); } catch (ArgumentException e) { Console.WriteLine("host: " + e.Message); return 1; }
    var backend = new Stubs.Backend();
    GameScenes.settings(backend.start(), data);
    GameScenes.register(data);
    Console.WriteLine("host: backend at " + backend.url + "; commands: click, press, release, key, trigger, collide, type, wait, look, gradle, console, quit");
    EngineHost.loadScene(test >= 0 && test + 1 < args.Length ? args[test + 1] : "Loader");

    var commands = new BlockingCollection<string>();
    new Thread(() => {
      string line;
      while ((line = Console.ReadLine()) != null) commands.Add(line);
      commands.Add("quit");
    }) { IsBackground = true }.Start();

    var clock = Stopwatch.StartNew();
    double last = 0, busyUntil = 0;
    int urls = 0, sounds = 0;
    Action afterFrame = null;
    for (;;) {
      var now = clock.Elapsed.TotalSeconds;
      EngineHost.frame((float) Math.Min(now - last, 0.1));
      last = now;
      afterFrame?.Invoke();
      afterFrame = null;
      for (; urls < EngineHost.openedUrls.Count; urls++) Console.WriteLine("host: opened URL " + EngineHost.openedUrls[urls]);
      for (; sounds < EngineHost.played.Count; sounds++) Console.WriteLine("host: sound " + EngineHost.played[sounds]);
      if (now >= busyUntil && commands.TryTake(out var line)) {
        Console.WriteLine("> " + line);
        try {
          var wait = run(line.Trim(), ref afterFrame);
          if (wait < 0) break;
          busyUntil = now + wait;
        } catch (Exception e) {
          Console.WriteLine("host: " + e.Message);
        }
      }
      var rest = 1 / 60.0 - (clock.Elapsed.TotalSeconds - now);
      if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
    }
    backend.stop();
    return 0;
  }

  // Runs one command; answers the seconds to keep running frames before the next one, or -1 to quit.
  static double run(string line, ref Action afterFrame) {
    var words = line.Split((char[]) null, 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) return 0;
    var arg = words.Length > 1 ? words[1] : "";
    switch (words[0]) {
      case "quit": return -1;
      case "wait": return double.Parse(arg, CultureInfo.InvariantCulture);
      case "look":
        Console.Write(arg == "" ? EngineHost.look() : EngineHost.look(find(arg)));
        return 0;
      case "click":
        var go = find(arg);
        if (!EngineHost.click(go) && !clickInside(go)) Console.WriteLine("host: nothing to click at " + arg);
        return 0;
      case "press":
        if (!EngineHost.pointerDown(find(arg))) Console.WriteLine("host: nothing to press at " + arg);
        return 0;
      case "release":
        if (!EngineHost.pointerUp(find(arg))) Console.WriteLine("host: nothing to release at " + arg);
        return 0;
      case "key":
        var parts = arg.Split(' ');
        var key = (KeyCode) Enum.Parse(typeof(KeyCode), parts[0], true);
        var how = parts.Length > 1 ? parts[1] : "";
        if (how != "up") EngineHost.keyDown(key);
        if (how == "") afterFrame = () => EngineHost.keyUp(key);
        else if (how == "up") EngineHost.keyUp(key);
        return 0;
      case "trigger":
      case "collide":
        var pair = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        foreach (var path in pair)
          if (!find(path).GetComponent<Collider2D>()) { Console.WriteLine("host: no collider at " + path + ", no contact"); return 0; }
        if (words[0] == "trigger") EngineHost.triggerEnter(find(pair[0]), find(pair[1]));
        else EngineHost.collisionEnter(find(pair[0]), find(pair[1]));
        return 0;
      case "gradle":
      case "console":
        var said = words[0] == "gradle" ? Tools.gradle(arg) : Tools.console(arg);
        if (said != "") Console.WriteLine(said);
        return 0;
      case "type":
        var field = arg.Split(' ', 2);
        find(field[0]).GetComponent<InputField>().text = field.Length > 1 ? field[1] : "";
        return 0;
      default:
        Console.WriteLine("host: unknown command " + words[0]);
        return 0;
    }
  }

  // Without a handler on the object or its parents, the first of its active descendants that has one.
  static bool clickInside(GameObject go) {
    if (go == null) return false;
    foreach (var t in go.GetComponentsInChildren<Transform>())
      if (t.gameObject != go && EngineHost.click(t.gameObject)) return true;
    return false;
  }

  // An active object by path as GameObject.Find takes it ("Start/Start": an active "Start" in an active "Start",
  // anywhere); a name may end in [n] for the n-th (from 1) active one of that name in its parent (or in the scenes).
  public static GameObject find(string path) {
    List<Transform[]> groups = new List<Transform[]> { Object.FindObjectsOfType<Transform>() }, found = null;
    foreach (var part in path.Trim('/').Split('/')) {
      var m = Regex.Match(part, @"^(.*?)(?:\[(\d+)\])?$");
      var n = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
      found = new List<Transform[]>();
      foreach (var group in groups) {
        var same = Array.FindAll(group, t => t.name == m.Groups[1].Value);
        if (n == 0) found.Add(same);
        else if (n <= same.Length) found.Add(new[] { same[n - 1] });
      }
      groups = found.SelectMany(g => g).Select(t => t.Cast<Transform>().Where(c => c.gameObject.activeSelf).ToArray()).ToList();
    }
    foreach (var g in found) if (g.Length > 0) return g[0].gameObject;
    throw new ArgumentException("no active object at " + path);
  }
}
