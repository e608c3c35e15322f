/*
 * Debug console of a development build: code registers named commands in groups; the debug key
 * sequence (the back-quote key) lists them in the log. Commands that give a value log it when run.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  public class DConsole {
    public struct Command {
      public readonly string group, name;
      public readonly Act run;
      public Command(string group, string name, Act run) { this.group = group; this.name = name; this.run = run; }
      public override string ToString() => $"{group}: {name}";
    }

    public static bool enabled => UnityEngine.Debug.isDebugBuild;
    public static readonly DConsole instance = new DConsole();
    static bool sequenceRegistered;

    public readonly List<Command> commands = new List<Command>();

    public DConsoleRegistrar registrarFor(string group) => new DConsoleRegistrar(this, group);

    /// Lists the commands in the log when the debug key is pressed.
    public static void registerDebugSequence() {
      if (sequenceRegistered) return;
      sequenceRegistered = true;
      ASync.EveryFrame(() => {
        if (Input.GetKeyDown(KeyCode.BackQuote))
          Log.info("DConsole commands:\n  " + string.Join("\n  ", instance.commands));
        return true;
      });
    }
  }

  /// Gives the object a command works on, when there is one.
  public delegate Option<A> HasObjFn<A>();

  public class DConsoleRegistrar {
    readonly DConsole console;
    readonly string group;

    public DConsoleRegistrar(DConsole console, string group) { this.console = console; this.group = group; }

    public bool enabled => DConsole.enabled;

    void log(string name, object result) => Log.info($"[DConsole] {group}/{name}: {result}");

    public void register(string name, Act run) => console.commands.Add(new DConsole.Command(group, name, run));

    public void register<A>(string name, Fn<A> run) => register(name, () => log(name, run()));

    public void register<A>(string name, Fn<Future<A>> run) =>
      register(name, () => run().onComplete(t => log(name, t)));

    /// Runs only while objOpt gives an object.
    public void register<A>(string name, HasObjFn<A> objOpt, Act<A> run) =>
      register(name, () => objOpt().voidFold(() => log(name, "no object"), a => run(a)));

    public void register<A, B>(string name, HasObjFn<A> objOpt, Fn<A, B> run) =>
      register(name, objOpt, a => log(name, run(a)));
  }
}
