/*
 * Android's log priorities (android.util.Log), as passed to Java SDKs that take a log level.
 */
namespace com.beltelor.LORVARELLib.Android {
  public enum AndroidLogLevel { VERBOSE = 2, DEBUG = 3, INFO = 4, WARN = 5, ERROR = 6, ASSERT = 7 }

  public static class AndroidLogLevels {
    public static readonly AndroidLogLevel[] levels =
      (AndroidLogLevel[]) System.Enum.GetValues(typeof(AndroidLogLevel));
  }
}
