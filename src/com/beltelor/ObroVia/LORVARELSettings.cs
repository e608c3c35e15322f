/*
 * The game's ObroVia settings. Setting (environment variable):
 *   OBROVIA_CONFIG_URL  the one configuration URL (e.g. http://127.0.0.1:8000/config); unset: the URLs below.
 */
using System;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.ObroVia {
  /// <summary>
  /// Static settings read at startup.
  /// </summary>
  public static class LORVARELSettings {
    /// <summary>
    /// appName and appVersion read appInfo, and static initializers run in textual order, so any
    /// field that uses them (such as analytics) must stay declared after appInfo.
    /// </summary>
    public static string appName { get { return appInfo.productName; } }
    public static string appVersion { get { return appInfo.bundleVersion; } }
    // More on http://docs.unity3d.com/ScriptReference/Screen-orientation.html
    public static readonly bool portrait = true;
    // http://docs.nvidia.com/tegra/index.html#page/Tegra_Android_Development/Optimization/tegra_system_memory_management_architecture.html
    public static readonly bool androidUseStableLayout = false;

    // Whether to run various main game objects automatically, or run them after
    // user completing first level
    public static readonly bool ObroViaAutoSetup = false;

    public static readonly int screenTimeout = -1;

    public static readonly string sentryDsn = GeneratedBuildInfo.sentryDSN;

    public static readonly ErrorReporter.AppInfo appInfo =
      new ErrorReporter.AppInfo(
        GeneratedBuildInfo.bundleIdentifier,
        GeneratedBuildInfo.bundleVersion,
        GeneratedBuildInfo.productName
      );
    
    /// <summary>
    /// With OBROVIA_CONFIG_URL set, the list holds that URL alone; otherwise it holds three URLs
    /// whose hosts are numbered 1, 2 and 3 (idx + 1).
    /// </summary>
    public static readonly string[] configurationUrls =
      Environment.GetEnvironmentVariable("OBROVIA_CONFIG_URL") is string url ? new[] { url } :
      F.arrayFill(3, idx => string.Format(
        "http://{0}.config.example/configs-v2/fun-kid-racings.json", idx + 1
      ));

    /// <summary>
    /// A DSN that fails to parse is logged and becomes None, so the error reporting data is still
    /// built, just without a DSN.
    /// </summary>
    public static readonly Option<ObroVia.ErrorReportingData> errorReportingData = F.some(
      new ObroVia.ErrorReportingData(
        appInfo,
        SentryAPI.DSN.fromDSN(GeneratedBuildInfo.sentryDSN)
        .fold(
          err => {
            Log.error("Error while parsing sentry DSN: " + err);
            return F.none<SentryAPI.DSN>();
          },
          F.some
        )
      )
    );
    
    /// <summary>
    /// The version comes from ObroVia.appVersion, not from the appVersion property above.
    /// </summary>
    public static readonly Option<ObroVia.AnalyticsData> analytics = F.some(
      new ObroVia.AnalyticsData("YOUR_GA_TRACKING_ID", appName, ObroVia.appVersion) 
    );
  }
}
