/*
 * Catches the errors the engine logs (Debug.LogError, exceptions) and hands them to a reporter.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger.Reporting {
  public static class ErrorReporter {
    public struct AppInfo {
      public readonly string bundleIdentifier, bundleVersion, productName;

      public AppInfo(string bundleIdentifier, string bundleVersion, string productName) {
        this.bundleIdentifier = bundleIdentifier;
        this.bundleVersion = bundleVersion;
        this.productName = productName;
      }
    }

    public struct ErrorData {
      public readonly LogType errorType;
      public readonly string message, backtrace;

      public ErrorData(LogType errorType, string message, string backtrace) {
        this.errorType = errorType;
        this.message = message;
        this.backtrace = backtrace;
      }
    }

    public delegate void OnError(ErrorData data);

    /// Reports every error, assert and exception the engine logs, from any thread; warnings too
    /// when reportWarnings.
    public static void registerToUnity(OnError onError, bool reportWarnings) {
      Application.logMessageReceivedThreaded += (message, backtrace, type) => {
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert
            || (reportWarnings && type == LogType.Warning))
          onError(new ErrorData(type, message, backtrace));
      };
    }
  }
}
