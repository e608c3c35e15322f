/*
 * The log level the build asks for: debug on a development build, otherwise the default.
 */
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Logger {
  public static class ReadLogLevel {
    public static Option<Log.Level> read() =>
      UnityEngine.Debug.isDebugBuild ? F.some(Log.Level.DEBUG) : F.none<Log.Level>();
  }
}
