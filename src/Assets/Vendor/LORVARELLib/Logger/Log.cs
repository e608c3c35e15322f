/*
 * Logging by level through the engine's log (Debug.Log, LogWarning, LogError), which error reporting
 * hears. Messages below the logger's level are dropped; callers check isDebug/isInfo before building
 * costly messages.
 */
using System;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger {
  public interface ILog {
    Log.Level level { get; set; }
    bool isDebug { get; }
    bool isInfo { get; }
    void debug(string msg);
    void info(string msg);
    void warn(string msg);
    void error(string msg, Exception ex = null);
  }

  public class ConsoleLog : ILog {
    public Log.Level level { get; set; } = Log.Level.INFO;
    public bool isDebug => level <= Log.Level.DEBUG;
    public bool isInfo => level <= Log.Level.INFO;

    public void debug(string msg) => write(Log.Level.DEBUG, msg);
    public void info(string msg) => write(Log.Level.INFO, msg);
    public void warn(string msg) => write(Log.Level.WARN, msg);
    public void error(string msg, Exception ex = null) =>
      write(Log.Level.ERROR, ex == null ? msg : $"{msg}\n{ex}");

    void write(Log.Level l, string msg) {
      if (l < level) return;
      var line = $"[{DateTime.Now:HH:mm:ss.fff}] {l}: {msg}";
      if (l == Log.Level.ERROR) Debug.LogError(line);
      else if (l == Log.Level.WARN) Debug.LogWarning(line);
      else Debug.Log(line);
    }
  }

  public static class Log {
    public enum Level { DEBUG, INFO, WARN, ERROR }

    public static readonly ILog defaultLogger = new ConsoleLog();

    public static bool isDebug => defaultLogger.isDebug;
    public static bool isInfo => defaultLogger.isInfo;

    public static void rdebug(object o) => defaultLogger.debug(o?.ToString());
    public static void info(object o) => defaultLogger.info(o?.ToString());
    public static void warn(object o) => defaultLogger.warn(o?.ToString());
    public static void error(object o) => defaultLogger.error(o?.ToString());
    public static void error(string msg, Exception ex) => defaultLogger.error(msg, ex);
  }
}
