/*
 * Bootstraps the ObroVia singleton, which sets up logging, error reporting, screen orientation,
 * analytics, remote configuration and ads, then wires ad and debug-console signals to muting game
 * sound and blocking UI input. Callers use setup() once, or read instance with auto-setup enabled.
 * The constructor builds analytics first, then the configuration future, and the ads future only
 * after the configuration resolves. When ads resolve, their signals and the debug-console toggles
 * merge into two reactive streams. One fades AudioListener volume and the other toggles a
 * persistent blocking overlay. The IAP methods start a no-ads purchase and, on success, switch the
 * loaded ads off.
 */
using System;
using System.Linq;
using System.Collections;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.ObroVia.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Functional.Matching;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.ObroVia;
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.GoogleAnalytics;
using UnityEngine;
using Coroutine = com.beltelor.LORVARELLib.Concurrent.Coroutine;

namespace com.beltelor.ObroVia {
  public class ObroVia {
    #region Public static stuff

    public const string C_FETCHES = "fetches";
    public const string C_ERRORS = "errors";
    /// <summary>
    /// Event category for the no-ads purchase events sent from purchaseNoAds.
    /// </summary>
    public const string C_NO_ADS = "no-ads-iap";

    static ObroVia _instance;

    public readonly static string appVersion;
    const string PP_KEY_CLIENT_ID = "google-analytics-client-id";

    /// <summary>
    /// Runs once before first use. appVersion is "editor" inside the editor and the Android version
    /// name on Android, and stays null on any other platform.
    /// </summary>
    static ObroVia() {
      if (Application.isEditor) appVersion = "editor";
      else if (Application.platform == RuntimePlatform.Android) {
        appVersion = AndroidActivity.versionName;
      }
      Log.info($"App version: {appVersion}");
    }

    public class ScreenName : IDimension {}

    public static string analyticsClientId {
      get {
        // The id is kept in PlayerPrefs, so every read after the first returns the same value
        // across sessions.
        var rtn = PlayerPrefs.GetString(PP_KEY_CLIENT_ID, "");
        if (rtn == "") {
          // An empty stored value means no id exists yet, so a random one is generated and saved
          // for later reads.
          rtn = ClientImpl.randomClientId;
          PlayerPrefs.SetString(PP_KEY_CLIENT_ID, rtn);
        }
        return rtn;
      }
    }

    public readonly Client analytics;

    public static ObroVia instance {
      get {
        if (_instance == null) {
          // With auto-setup on, the first read builds the instance from LORVARELSettings and no
          // batch config; otherwise setup must already have run.
          if (LORVARELSettings.ObroViaAutoSetup) setup(F.none<Config.BatchCfg>());
          else throw new Exception("Please call .setup() first!");
        }
        return _instance;
      }
    }

    public static bool initialized { get { return _instance != null; } }

    public static void setup(Option<Config.BatchCfg> batchCfg) {
      setup(
        LORVARELSettings.portrait,
        LORVARELSettings.screenTimeout,
        LORVARELSettings.configurationUrls,
        LORVARELSettings.errorReportingData,
        LORVARELSettings.analytics,
        batchCfg
      );
    }

    public static ObroVia setup(
      bool portrait, int sleepTimeout, string[] configurationUrls,
      Option<ErrorReportingData> errorReportingData,
      Option<AnalyticsData> analyticsData,
      Option<Config.BatchCfg> batchCfg
    ) {
      // Only one instance may exist; a second setup call throws instead of replacing the first.
      if (_instance != null) throw new Exception("Already initialized, please use .instance!");
      _instance = new ObroVia(
        portrait, sleepTimeout, configurationUrls, errorReportingData, analyticsData, batchCfg
      );
      return _instance;
    }
    #endregion

    public readonly bool portrait;
    public readonly ScreenOrientation[] screenOrientations;
    public readonly Future<LORVARELConfig> configuration;
    public readonly Future<LORVARELAds> ads;

    public bool adsShown {
      get {
        // Until the configuration loads, no purchase is assumed.
        var noAdsPurchased = configuration.pureValue
          .flatMap(cfg => cfg.iapData.noAdsPurchasedOnStart.pureValue)
          .getOrElse(false);
        // Until the ads future succeeds, ads count as suicided, so adsShown stays false until ads
        // are actually loaded.
        var adsSuicided = ads.pureValue.map(a => a.suicided).getOrElse(true);
        return !noAdsPurchased && !adsSuicided;
      }
    }

    #region Constructor
    ObroVia(
      bool portrait, int sleepTimeout, string[] configurationUrls, 
      Option<ErrorReportingData> errorReportingData,
      Option<AnalyticsData> analyticsData, 
      Option<Config.BatchCfg> batchCfg
    ) {
      // Setup log.
      var logLevel = ReadLogLevel.read();
      // The log level is applied first, so the Log.isDebug checks below see the configured level.
      logLevel.each(l => Log.defaultLogger.level = l);

      // Setup sentry log.
      errorReportingData.each(eData => {
        var extraData = new SentryAPI.ExtraData(add =>
          add("AnalyticsClientId", analyticsClientId)
        );
        // In debug mode errors are only logged locally; otherwise they are sent to the DSN's
        // reporting URL.
        var onError = eData.sentryDsn.map(dsn =>
          Log.isDebug
          ? SentryAPI.createLogOnError("obrovia", dsn, eData.appInfo, extraData)
          : SentryAPI.createSendOnError(
            "obrovia", dsn.reportingUrl, dsn.keys, eData.appInfo, extraData
          )
        );
        onError.each(f => {
          if (Log.isDebug) Log.rdebug("Registered sentry error reporter");
          ErrorReporter.registerToUnity(f, true);
        });
      });

      // Set app orientation.
      this.portrait = portrait;
      screenOrientations = portrait ?
        new[] { 
          ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown
        } :
        new[] { 
          ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeLeft, 
          ScreenOrientation.LandscapeRight 
        };

      // Autorotation is limited to the two orientations matching the portrait flag.
      Screen.autorotateToLandscapeLeft = !portrait;
      Screen.autorotateToLandscapeRight = !portrait;
      Screen.autorotateToPortrait = portrait;
      Screen.autorotateToPortraitUpsideDown = portrait;

      // Set sleep time
      Screen.sleepTimeout = sleepTimeout;

      // Load analytics
      analytics = analyticsData
        .map(ad => (Client) new ClientImpl(
          ad.trackingId, analyticsClientId, ad.applicationName, ad.applicationVersion
        ))
        .getOrElse(() => ClientNoOpImpl.instance);

      // Load configuration
      configuration = LORVARELConfig.apply(analytics, configurationUrls);
      // Batch support starts only when a batch config was supplied.
      batchCfg.each(BatchSupport.init);

      // Load ads depending on when the configuration enables them.
      ads = configuration.flatMap(c => {
        // The configured mode picks the ads implementation: real ads, a no-op, or a license check
        // on Android. An unmatched mode throws inside the flatMap.
        return c.adsEnabledWhen.match()
          .returning<Future<LORVARELAds>>()
          .when<Config.AdsEnabledWhen.IfNotPurchased>(_ => Future.successful<LORVARELAds>(
            new LorvarelAdsImpl(c)
          ))
          .when<Config.AdsEnabledWhen.Never>(_ => Future.successful<LORVARELAds>(
            new LorvarelAdsNoOpImpl()
          ))
          .when<Config.AdsEnabledWhen.Unlicensed>(data => checkLicense(c, data))
          .getOrElse(() => F.throws<Future<LORVARELAds>>(new ArgumentException($"Unknown type: {c.adsEnabledWhen}")));
      }, "ads");
      
      // Runs whether ads succeeded or failed; on failure only the debug-console signals, if any,
      // take part.
      ads.onComplete(t => {
        // UI input is blocked while either the ad network asks for it or an interstitial is
        // loading. interstitialLoading also drives the spinner.
        var adsDisableSignals =
          t.toOption.map(a => F.t<AdNetworkSignals, IRxVal<bool>>(
            new AdNetworkSignals(
              RxVal.anyOf(new IRxVal<bool>[] { a.signals.disableUiInput, a.interstitialLoading }, true),
              a.signals.disableGameSound
            ),
            a.interstitialLoading
          ));
        if (Log.isDebug) Log.rdebug($"Ads signals: {adsDisableSignals}");
        // Present only when the debug console is enabled. Its toggles let the disable signals be
        // forced by hand.
        var dConsoleSignals = BoolExts.opt(DConsole.enabled, () => {
          var reg = DConsole.instance.registrarFor("ObroVia");
          var disableSound = RxRef.a(false);
          foreach (var b in AdNetworkProviderHelpers.bools)
          {
            // b means disabled, so the label shows the inverse. For example, b=true registers
            // "game sound=false".
            reg.register($"game sound={!b}", () => disableSound.value = b);
          }
          var disableUiInput = RxRef.a(false);
          foreach (var b in AdNetworkProviderHelpers.bools)
          {
            reg.register($"ui input={!b}", () => disableUiInput.value = b);
          }
          var dConsoleShowSpinner = RxRef.a(false);
          foreach (var b in AdNetworkProviderHelpers.bools)
          {
            reg.register($"show spinner={b}", () => dConsoleShowSpinner.value = b);
          }
          var signals = new AdNetworkSignals(disableUiInput, disableSound);
          return F.t<AdNetworkSignals, IRxVal<bool>>(signals, dConsoleShowSpinner.toVal());
        });
        if (Log.isDebug) Log.rdebug($"DConsole signals: {dConsoleSignals}");
        // Each source is a pair of signals and a loading flag. Zero, one or two sources can be
        // present.
        var signalSources = adsDisableSignals.asEnum().Concat(dConsoleSignals.asEnum()).ToArray();
        var combinedSignals = signalSources.Select(a => a._1).fold();
        // Loading is true if any source reports loading.
        var isLoading = RxVal.anyOf(signalSources.Select(a => a._2), true);

        disableGameSound(combinedSignals.disableGameSound);
        // For example, disableInput=true with isLoading=true gives Some(BlockUI(true)), an overlay
        // with a spinner. disableInput=false gives None and hides the overlay.
        var blockUi = 
          combinedSignals.disableUiInput.zip(isLoading).map(a => a.ua(
            (disableInput, showSpinner) => disableInput.opt(new BlockUI(showSpinner))
          ));
        disableUIInput(blockUi);
      });

      // Hide the navigation bar when the app is resumed.
      ASync.onAppPause.subscribe(OnApplicationPause);

      // Set up debug console vars.
      if (DConsole.enabled) {
        var reg = DConsole.instance.registrarFor(nameof(ObroVia));
        reg.register("App Version", () => appVersion);
        reg.register("LORVARELConfig Version", () => LORVARELConfig.version);
        reg.register("Analytics ID", () => analyticsClientId);
        reg.register(
          "Geocoding result", () => configuration.pureValue.flatMap(c => c.geocodeResult)
        );
        DConsole.registerDebugSequence();
      }
      // Called once directly, so the navigation bar is hidden at startup and not only after a
      // resume.
      OnApplicationPause(false);
    }
    #endregion

    static void disableGameSound(LORVARELLib.Reactive.IObservable<bool> disabledObs) {
      // Holds the volume recorded at the previous change and that change's fade coroutine.
      var coroutineData = F.none<Tpl<float, Coroutine>>();
      disabledObs.subscribe(disabled => {
        if (Log.isDebug) Log.rdebug($"Disable Game Sound change: {nameof(disabled)}={disabled}");
        // A running fade is stopped, so two fades never fight over AudioListener.volume.
        coroutineData.each(t => t._2.stop());
        float curLevel = AudioListener.volume;
        var cor = ASync.StartCoroutine(soundCoroutine(
          0.2f,
          disabled 
            ? 0f
            : coroutineData.fold(1f, t => t._1)
        ));
        coroutineData = F.t(curLevel, cor).some();
      });
    }
    
    /// <summary>
    /// Fades linearly from the current volume to targetLevel over durationS seconds, one step per
    /// frame.
    /// </summary>
    static IEnumerator soundCoroutine(float durationS, float targetLevel) {
      var start = AudioListener.volume;
      for (var t = 0.0f; t < durationS; t += Time.deltaTime) {
        AudioListener.volume = Mathf.Lerp(start, targetLevel, t / durationS);
        yield return null; 
      }
      // Frame steps rarely land exactly on durationS, so the final level is set explicitly.
      AudioListener.volume = targetLevel;
    }

    static void disableUIInput(LORVARELLib.Reactive.IObservable<Option<BlockUI>> disabledObs) {
      // One overlay is created per call and kept across scene loads. It starts hidden until the
      // observable emits.
      var blockUI = UnityEngine.Object.Instantiate(
        Resources.Load<ObroViaBlockUI>("ObroVia BlockUI")
      );
      UnityEngine.Object.DontDestroyOnLoad(blockUI.gameObject);
      blockUI.gameObject.SetActive(false);

      disabledObs.subscribe(disabled => {
        if (Log.isDebug) Log.rdebug($"Disable UI Input change: {nameof(disabled)}={disabled}");
        blockUI.gameObject.SetActive(disabled.isDefined);
        // The spinner is updated only while blocking; when hidden it keeps its last state.
        disabled.each(cfg => blockUI.spinner.gameObject.SetActive(cfg.showSpinner));
      });
    }

    /// <summary>
    /// Subscribed to app pause events; only a resume hides the navigation bar.
    /// </summary>
    void OnApplicationPause(bool paused) {
      if (!paused) {
        AndroidView.hideNavigationBar(LORVARELSettings.androidUseStableLayout);
      }
    }

    static Future<LORVARELAds> checkLicense(LORVARELConfig config, Config.AdsEnabledWhen.Unlicensed data) {
      if (Application.platform == RuntimePlatform.Android)
        return LVLChecker.check(data.timeoutS, data.androidPublicKey).map<Unit, LORVARELAds>(_ => {
          if (Log.isDebug) Log.rdebug("LVL reported that this is a legit copy.");
          return new LorvarelAdsNoOpImpl(); 
        }).recover(e => {
          if (Log.isDebug) Log.rdebug(e);
          return F.some<LORVARELAds>(new LorvarelAdsImpl(config));
        });
      else throw new IllegalStateException(
        "License checking on " + Application.platform + " is not implemented!"
      );
    }

    #region IAP

    public bool canPurchaseNoAds {
      get {
        switch (Application.platform) {
          case RuntimePlatform.IPhonePlayer:
          case RuntimePlatform.Android:
            // False until billing support is known to be available.
            return TLPIAB.billingSupported.pureValue.getOrElse(false);
          default:
            return false;
        }
      }
    }

    /// <summary>
    /// Returns true when a purchase was started, not when it completed. It returns false if the
    /// configuration has not loaded or the platform is unsupported.
    /// </summary>
    public bool purchaseNoAds(string screenName) {
      var _config = configuration.pureValue;
      if (_config.isEmpty) return false;
      var config = _config.get;

      switch (Application.platform) {
        case RuntimePlatform.IPhonePlayer:
        case RuntimePlatform.Android:
          analytics.Event(C_NO_ADS, "try-purchase", screenName);
          TLPIAB.purchased(TLPIAB.purchaseProduct(config.iapData.noAdsSku))
            .onSuccess((purchased) => {
              if(purchased.isDefined) {
                analytics.Event(C_NO_ADS, "success", screenName);
                Log.info("No ads IAP bought, ads suiciding");
                // Suiciding the ads also makes adsShown return false from then on.
                ads.onSuccess(_ads => _ads.suicide());
              }
              else {
                Log.info("No ads purchase failed");
                analytics.Event(C_NO_ADS, "error", screenName);
              }
            });
          return true;
        default:
          Log.error("Unsupported platform for no ads IAP: " + Application.platform);
          return false;
      }
    }

    #endregion

    /// <summary>
    /// Values passed to the analytics client; without them a no-op client is used.
    /// </summary>
    public struct AnalyticsData {
      public readonly string trackingId;
      public readonly string applicationName;
      public readonly string applicationVersion;

      public AnalyticsData(
        string trackingId, string applicationName, string applicationVersion
      ) {
        this.trackingId = trackingId;
        this.applicationName = applicationName;
        this.applicationVersion = applicationVersion;
      }
    }

    /// <summary>
    /// Sentry error reporting is registered only when sentryDsn is present.
    /// </summary>
    public struct ErrorReportingData {
      public readonly ErrorReporter.AppInfo appInfo;
      public readonly Option<SentryAPI.DSN> sentryDsn;

      public ErrorReportingData(
        ErrorReporter.AppInfo appInfo, Option<SentryAPI.DSN> sentryDsn
      ) {
        this.appInfo = appInfo;
        this.sentryDsn = sentryDsn;
      }
    }
  }
}
