/*
 * Setting (environment variable):
 *   OBROVIA_GEO_URL  the one geocoding URL (e.g. http://127.0.0.1:8000/geo); unset: the URLs below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.ObroVia.AdNetworks;
using static com.beltelor.ObroVia.AdNetworks.InMobiBridge;
using com.beltelor.ObroVia.Config;
using static com.beltelor.ObroVia.Config.AdsEnabledWhen;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Net;
using com.beltelor.LORVARELLib.Utilities;
using StartApp;
using SuperAwesome;
using com.beltelor.ObroVia;
using KidozSDK;
using UnityEngine;

/// <summary>
/// Builds the game's ad, purchase and link settings from a remotely fetched configuration, after
/// first trying to look up the player's country. apply starts every geocoding request at once and
/// takes the first that succeeds, or no result if all fail. It then sends the country and build
/// details as query parameters to every config URL and keeps the first config that succeeds. The
/// private constructor turns that config's "obrovia" section into one read-only field per ad
/// network plus the placement sections, throwing on bad values, and apply wraps such throws in
/// LORVARELConfigInitializationError. The adNet* query methods answer from those fields whether a
/// network serves a given placement.
/// </summary>
public class LORVARELConfig {
  #region Static part

  /// <summary>
  /// Sent to the config server as the "cfg-ver" query parameter.
  /// </summary>
  public const int version = 20;

  /// <summary>
  /// Holds only the URL from OBROVIA_GEO_URL when that variable is set; otherwise it holds three
  /// URLs whose host part carries the numbers 1, 2 and 3 (idx+1). apply queries every entry in
  /// parallel.
  /// </summary>
  static readonly string[] geocodingUrls =
    Environment.GetEnvironmentVariable("OBROVIA_GEO_URL") is string geoUrl ? new[] { geoUrl } :
    F.arrayFill(3, idx => String.Format("http://{0}.geo.example/csv", idx+1));

  /// <summary>
  /// Applied to each geocoding request separately; because apply starts them together, they all
  /// expire at about the same time.
  /// </summary>
  const float geocodingTimeoutS = 10;

  /// <summary>
  /// Failure raised by the timeout in geocode; its message names the URL and the number of seconds
  /// waited.
  /// </summary>
  class GeocodingExpiredException : Exception {
    public GeocodingExpiredException(string url, float timeoutS) : 
      base(String.Format("{0} after {1}s", url, timeoutS)) {}
  }

  /// <summary>
  /// Requests the URL, parses the body as one comma-separated line and fails with
  /// GeocodingExpiredException if no response arrives within geocodingTimeout seconds.
  /// </summary>
  public static Future<GeocodeResult> geocode(string geocodingUrl, float geocodingTimeout) {
    return ASync.wwwFuture(new WWW(geocodingUrl)).map(www => {
      // Quotes are stripped before splitting. For example, a quoted line whose field 1 is "US" and
      // whose field 6 is empty yields countryCode "us" and zipCode none.
      var resultsArray = www.text.Replace("\"", "").Split(',');
      // For examples, check: http://www.maxmind.com/en/country
      const int 
        ipField = 0, 
        countryCodeField = 1,
        zipCodeField = 6
      ;
      // A body with fewer than seven fields makes this index throw IndexOutOfRangeException inside
      // the map callback. Whitespace is trimmed, so a blank zip field also counts as missing.
      var zipCodeStr = resultsArray[zipCodeField].Trim();
      return new GeocodeResult(
        resultsArray[ipField], 
        resultsArray[countryCodeField].ToLower(),
        zipCodeStr == "" ? F.none<string>() : F.opt(zipCodeStr)
      );
    }).timeout(
      geocodingTimeout, 
      () => {
        // Builds the exception that fails the future once the time runs out; the log line records
        // which URL expired.
        if (Log.isInfo) Log.info(String.Format("Geocoding expired after {0}s to {1}", geocodingTimeout, geocodingUrl));
        return new GeocodingExpiredException(geocodingUrl, geocodingTimeout);
      }
    );
  }

  /// <summary>
  /// Runs geocoding, then the config fetch, then construction, as one chained future. Config
  /// construction waits for geocoding, so a slow geocoder can hold the config requests back by up
  /// to the geocoding timeout. Failures are logged and reported through analytics in onFailure
  /// below.
  /// </summary>
  public static Future<LORVARELConfig> apply(
    Client analytics, string[] urls
  ) {
    // Non server failures are ignored.
    Future<Option<GeocodeResult>> geocodingF = null;
    // Start fetching geocode before we even fetch config.
    geocodingF = 
      Future.firstOfSuccessful(geocodingUrls.Select(url =>
          geocode(url, geocodingTimeoutS).map(result => F.t(result, url))
        ).ToArray())
        .tap(f => f.onComplete(@try =>
          @try.voidFold(
            t => {
              // Reports the winning country code and the URL that answered first. If every
              // geocoder fails, only the "expired" error event is sent.
              if (Log.isInfo) Log.info(String.Format("Geocoding completed from {0}, value={1}", t._2, t._1));
              analytics.Event("geocoding", "geocoded", t._1.countryCode);
              analytics.Event("fetches", "geocoding", t._2);
            },
            // ReSharper disable once RedundantNameQualifier
            ex => analytics.Event("errors", "geocoding", "expired")
          )
        ))
        .map(t => F.some(t._1))
        .recover(ex => F.some(F.none<GeocodeResult>()));

    // Runs once geocoding has finished. Because of the recover above, a failed geocode still
    // reaches here as an empty Option, so config fetching always gets a turn.
    var rv = geocodingF.flatMap(geocode => {
      // A missing geocode result is sent as country "??".
      var queryParams = F.list(
        F.t("game", GeneratedBuildInfo.productShortName),
        F.t("platform", Platform.name),
        F.t("subplatform", Platform.subname),
        F.t("country", geocode.fold("??", a => a.countryCode)),
        F.t("app-ver", ObroVia.appVersion),
        F.t("cfg-ver", version.ToString()),
        F.t("build", Debug.isDebugBuild ? "debug" : "prod")
      );
      // Built before the timestamp is added, so the URL written to the log and to analytics
      // carries no "t" parameter.
      var qs = QueryString.build(queryParams);
      // Tick count at request time, which makes the requested URL differ on each call.
      queryParams.Add(F.t("t", DateTime.Now.Ticks.ToString()));
      var qsWithTimestamp = QueryString.build(queryParams);
      // Every config URL is requested at once and the first success wins. The tuple carries the
      // parsed config, the timestamp-free URL and the geocode result on to construction.
      return Future.firstOfSuccessful(urls.Select(url => {
        return Config.apply(String.Format("{0}?{1}", url, qsWithTimestamp), "application/json")
          .map(cfg => F.t(cfg, String.Format("{0}?{1}", url, qs), geocode));
      }).ToArray()).tap(
        f => f.onSuccess(t => {
          Log.info(String.Format("Config fetched from {0}", t._2));
          analytics.Event("fetches", "config", t._2);
        })
      );
    }).map(configT => configT.ua((cfg, configUrl, geocode) => {
      // Any exception from the constructor is rethrown wrapped together with the source URL and
      // the raw config, so the failure handler below logs it as an error.
      try { 
        var config = new LORVARELConfig(cfg, geocode);
        if (Log.isDebug) Log.rdebug(String.Format("Config created: {0}", config));
        Log.info("Config created.");
        return config;
      }
      catch (Exception ex) {
        throw new LORVARELConfigInitializationError(
          String.Format("Error while initializing LORVAREL config from {0}: {1}", configUrl, cfg), ex
        );
      }
    }), "[LORVARELConfig.apply]");
    // Content and initialization errors are logged at error level, while other failures such as
    // network errors only go to the info log. The analytics error event is sent in either case.
    rv.onFailure(ex => {
      if (ex is Config.ConfigContentError || ex is LORVARELConfigInitializationError) Log.error(ex);
      else if (Log.isInfo) Log.info("Config fetch failed with error: " + ex);
      // ReSharper disable once RedundantNameQualifier
      analytics.Event("errors", "config");
    });
    return rv;
  }
  #endregion

  #region Cfg parsing helpers
  /// <summary>
  /// Used by parsers that should tolerate an unrecognised value: it logs the value and returns none
  /// instead of throwing.
  /// </summary>
  static Option<A> unknownSwitchCase<A>(string prefix, string group, string value) {
    Log.error(String.Format("{0}: unknown {1} string '{2}'", prefix, group, value));
    return F.none<A>();
  }

  /// <summary>
  /// Only the four listed sizes map to an SDK size. Any other string, for example "320x100", throws
  /// ArgumentException and fails the whole config.
  /// </summary>
  static SABannerAd.BannerSize saBannerSize(string size)
  {
  switch(size)
  {
  case "320x50":
    return SABannerAd.BannerSize.W_320_H_50;
  case "300x50":
    return SABannerAd.BannerSize.W_300_H_50;
  case "728x90":
    return SABannerAd.BannerSize.W_728_H_90;
  case "300x250":
    return SABannerAd.BannerSize.W_300_H_250;
  default:
    throw new ArgumentException("Unknown banner size: " + size);
  }
  }

  /// <summary>
  /// Reads the percentage key and passes it through the given conversion. Only when that key is
  /// absent does it read the absolute value under name + "-a", e.g. "left-a" for "left".
  /// </summary>
  static float rectParam(IConfig cfg, string name, Fn<float, float> percentToAbsolute) {
    return
      cfg.optFloat(name)
      .map(percentToAbsolute)
      .getOrElse(() => cfg.getFloat(name + "-a"));
  }

  /// <summary>
  /// Each of the four edges is chosen independently, so percentage and absolute keys can be mixed
  /// within one rectangle.
  /// </summary>
  static Rect rect(IConfig cfg) {
    return new Rect(
      rectParam(cfg, "left", ScreenUtils.pWidthToAbs),
      rectParam(cfg, "top", ScreenUtils.pHeightToAbs),
      rectParam(cfg, "width", ScreenUtils.pWidthToAbs),
      rectParam(cfg, "height", ScreenUtils.pHeightToAbs)
    );
  }

  #endregion

  /// <summary>
  /// One field per ad network. Each is filled by the constructor from the section "ads.&lt;network
  /// name&gt;" under "obrovia".
  /// </summary>
  public readonly AdmobCfg admob;
  public readonly AdBuddizCfg adBuddiz;
  public readonly UnityAdsCfg unityAds;
  public readonly AppLovinCfg appLovin;
  public readonly ChartboostCfg chartboost;
  public readonly RevMobCfg revmob;
  public readonly VungleCfg vungle;
  public readonly AdColonyCfg adColony;
  public readonly InMobiCfg inMobi;
  public readonly InneractiveCfg inneractive;
  public readonly MoPubCfg moPub;
  public readonly StartAppCfg startApp;
  public readonly KidozCfg kidoz;
  public readonly OGuryCfg ogury;
  public readonly SupersonicCfg supersonic;
  public readonly SmaatoCfg smaato;
  public readonly IAPData iapData;
  public readonly SuperAwesomeCfg superAwesome;
  public readonly InLocoMediaCfg inLocoMedia;
  /// <summary>
  /// Two fields with the same type, filled by the same builder from two different network sections.
  /// </summary>
  public readonly WapStartCfg wapStartCfg;
  public readonly WapStartCfg wapStartCfg2;

  /// <summary>
  /// The set of networks named in "ads.force-init-networks", with duplicate names collapsed by the
  /// HashSet.
  /// </summary>
  public readonly ForceInitAdNetworks forceInitAdNetworks;

  /// <summary>
  /// None when the matching section is absent, and the adNet* queries then answer false or none for
  /// that placement.
  /// </summary>
  public readonly Option<InterstitialsCfg> interstitials;
  public readonly Option<IncentivizedCfg> incentivized;
  public readonly Option<BannerCfg> banner;
  public readonly OfferwallsCfg offerwalls;
  public readonly LinksCfg links;
  /// <summary>
  /// The whole fetched root config, including keys outside "obrovia".
  /// </summary>
  public readonly IConfig underlying;
  public readonly Option<GeocodeResult> geocodeResult;
  public readonly IAdsEnabledWhen adsEnabledWhen;
  /// <summary>
  /// On Android this comes from iapData; on other platforms it is an already completed false.
  /// </summary>
  public readonly Future<bool> noAdsPurchased;

  /// <summary>
  /// Parses everything from the "obrovia" sub-config. Required values are read with get* and
  /// optional ones with opt*, and any exception thrown here propagates to apply.
  /// </summary>
  private LORVARELConfig(IConfig rootConfig, Option<GeocodeResult> geocodeResult) {
    underlying = rootConfig;
    var lorvarelCfg = rootConfig.getSubConfig("obrovia");

    this.geocodeResult = geocodeResult;

    // Resolves a network enum to its display name through AdNetworkNames.map and opens
    // "ads.<name>".
    Fn<AdNetwork, IConfig> networkF = network => lorvarelCfg.getSubConfig("ads." + AdNetworkNames.map[network]);
    admob = networkF(AdNetwork.AdMob).mapVal(cfg => new AdmobCfg(
        cfg.getString("publisher-id"), cfg.getString("interstitial-id"), cfg.getString("banner-id"),
        cfg.optBool("child-directed")
      ));
    adBuddiz = networkF(AdNetwork.AdBuddiz).mapVal(cfg => new AdBuddizCfg(
      cfg.getString("publisher-key")));
    unityAds = networkF(AdNetwork.UnityAds).mapVal(cfg => new UnityAdsCfg(
        cfg.getString("game-id"), cfg.getString("zone-id"), cfg.getString("inc-zone-id"),
        cfg.getString("inc-reward-key")
      ));
    appLovin = networkF(AdNetwork.AppLovin).mapVal(cfg => new AppLovinCfg(cfg.getString("sdk-key")));
    chartboost = networkF(AdNetwork.Chartboost).mapVal(cfg => new ChartboostCfg(cfg.getString("app-id"), cfg.getString("app-signature")));
    // Reads two rectangles, "top" and "bottom", from "banner-rects"; each one goes through rect.
    revmob = networkF(AdNetwork.RevMob).mapVal(cfg => {
      var rects = cfg.getSubConfig("banner-rects");
      return new RevMobCfg(
        cfg.getString("app-id"), 
        rect(rects.getSubConfig("top")), 
        rect(rects.getSubConfig("bottom")));
    });
    vungle = networkF(AdNetwork.Vungle).mapVal(cfg => new VungleCfg(cfg.getString("app-id")));
    adColony = networkF(AdNetwork.AdColony)
      .mapVal(cfg => new AdColonyCfg(cfg.getString("app-id"), cfg.getString("zone-id")));
    // Unrecognised "age-group" or "gender" strings are logged and treated as absent rather than
    // failing the config.
    inMobi = networkF(AdNetwork.InMobi).mapVal(cfg => {
      var accountId = cfg.getString("account-id");
      var bannerPlacementId = cfg.getLong("banner-placement-id");
      var refreshInterval = cfg.getInt("banner-refresh-interval");
      var topSize = cfg.getSize("top-banner-size");
      var bottomSize = cfg.getSize("bottom-banner-size");
      
      return new InMobiCfg(
        accountId,
        bannerPlacementId,
        cfg.getLong("interstitial-placement-id"),
        cfg.getLong("incentivized-placement-id"),
        refreshInterval,
        topSize,
        bottomSize,
        cfg.optFloat("interstitial-force-reload-interval-s"),
        cfg.optString("age-group").flatMap(s =>
          s == "below-18" ? AgeGroup.BELOW_18.some() :
            s == "between-18-20" ? AgeGroup.BETWEEN_18_AND_20.some() :
            s == "between-21-24" ? AgeGroup.BETWEEN_21_AND_24.some() :
            s == "between-25-34" ? AgeGroup.BETWEEN_25_AND_34.some() :
            s == "between-35-54" ? AgeGroup.BETWEEN_35_AND_54.some() :
            s == "above-55" ? AgeGroup.ABOVE_55.some() :
            unknownSwitchCase<AgeGroup>("InMobi", "age group", s)
        ),
        cfg.optString("gender").flatMap(s =>
          s == "male" ? Gender.MALE.some() : 
            s == "female" ? Gender.FEMALE.some() : 
            unknownSwitchCase<Gender>("InMobi", "gender", s)
        )
      );
    });
    // Gender follows the same tolerant rule as InMobi, but uses Inneractive's own enum.
    inneractive = networkF(AdNetwork.Inneractive).mapVal(cfg => {
      var bannerAppId = cfg.getString("banner-app-id");
      var refreshInterval = cfg.getInt("banner-refresh-interval");
      return new InneractiveCfg(
        bannerAppId,
        cfg.getString("interstitial-app-id"),
        refreshInterval,
        cfg.optInt("age"),
        cfg.optString("gender").flatMap(s =>
          s == "male" ? InneractiveCfg.Gender.MALE.some() :
          s == "female" ? InneractiveCfg.Gender.FEMALE.some() :
          unknownSwitchCase<InneractiveCfg.Gender>("Inneractive", "gender", s)
        ),
        cfg.optString("keywords"),
        cfg.getBool("interstitial-show-mute-button"));
    });
    moPub = networkF(AdNetwork.MoPub).mapVal(cfg => new MoPubCfg(
      cfg.getString("banner-id"), 
      cfg.getString("tablet-banner-id"), 
      cfg.getString("interstitial-id"), 
      cfg.getString("tablet-interstitial-id")));
    // Unlike InMobi, an unknown banner type or interstitial mode here throws ArgumentException.
    startApp = networkF(AdNetwork.StartApp).mapVal(cfg => new StartAppCfg(new StartAppCfg.Ids(
        cfg.getString("app-id"),
        cfg.getString("developer-id")
      ),
      cfg.getBool("enable-return-ads"),
      cfg.getString("banner-type").mapVal(s => {
        switch(s) {
          case "auto": return StartAppWrapper.BannerType.Auto;
          case "standard": return StartAppWrapper.BannerType.Banner;
          case "3d": return StartAppWrapper.BannerType.Banner3D;
          default: throw new ArgumentException("Unknown startapp banner type: " + s);
        }
      }),
      cfg.getString("interstitial-mode").mapVal(s => {
        switch(s) {
          case "auto": return StartAppWrapper.InterstitialMode.Auto;
          case "fullpage": return StartAppWrapper.InterstitialMode.FullPage;
          case "overlay": return StartAppWrapper.InterstitialMode.Overlaypage;
          case "offerwall": return StartAppWrapper.InterstitialMode.OfferWall;
          default: throw new ArgumentException("Unknown startapp interstitial mode: " + s);
        }
      })));
    // "mode" has two possible shapes: the plain string "game-button", or a sub-config whose own
    // "mode" is "sdk-button" and which also carries "panel-type" and "handle-position".
    kidoz = networkF(AdNetwork.Kidoz).mapVal(cfg => {
      var mode = cfg.optString("mode");
      var gameButton = mode.filter(s => s == "game-button").map(_ => new KidozCfg.GameButton());
      var subCfgMode = cfg.optSubConfig("mode");
      var sdkButton = subCfgMode.filter(c => c.getString("mode") == "sdk-button")
          .map(c => {
            var panelTypeString = c.getString("panel-type");
            // @formatter:off
            Kidoz.PANEL_TYPE panelType =
              panelTypeString == "bottom" ? Kidoz.PANEL_TYPE.BOTTOM :
              panelTypeString == "top"    ? Kidoz.PANEL_TYPE.TOP :
              panelTypeString == "left"   ? Kidoz.PANEL_TYPE.LEFT :
              panelTypeString == "right"  ? Kidoz.PANEL_TYPE.RIGHT :
              F.throws<Kidoz.PANEL_TYPE>(new ArgumentException($"Unknown panel type: {panelTypeString}"));
            
            var handlePositionTypeString = c.getString("handle-position");
            // @formatter:on

            Kidoz.HANDLE_POSITION handlePosition =
              handlePositionTypeString == "start" ? Kidoz.HANDLE_POSITION.START :
              handlePositionTypeString == "center" ? Kidoz.HANDLE_POSITION.CENTER :
              handlePositionTypeString == "end" ? Kidoz.HANDLE_POSITION.END :
              F.throws<Kidoz.HANDLE_POSITION>(new ArgumentException(
                $"Unknown handle position type: {handlePositionTypeString}"));
            return new KidozCfg.SdkButton(panelType, handlePosition);
          });
      // The game button is checked first and stored as Left; otherwise the SDK button is stored as
      // Right. If neither shape matched, an ArgumentException is thrown.
      var offerwallMode = gameButton.isDefined 
        ? gameButton.@get.left().r<KidozCfg.SdkButton>()
        : sdkButton.isDefined
          ? sdkButton.@get.right().l<KidozCfg.GameButton>()
          : F.throws<Either<KidozCfg.GameButton, KidozCfg.SdkButton>>(new ArgumentException(
            $"Can't parse kidoz mode from key '{"mode"}'!"));

      return new KidozCfg(
        cfg.getString("publisher-id"),
        cfg.getString("security-token"),
        offerwallMode
      );
    });
    ogury = networkF(AdNetwork.OGury).mapVal(cfg => new OGuryCfg(cfg.getBool("eula-at-init"),
                                                                 cfg.getFloat("max-wait-for-ad-s")));
    supersonic = networkF(AdNetwork.Supersonic).mapVal(cfg => new SupersonicCfg(cfg.getString("app-key"), cfg.getString("incentivized-name"), cfg.getString("video-name")));
    // A negative "banner-reload-frequency" is clamped to 0 before the uint cast. For example, -5
    // becomes 0 and 30 stays 30.
    smaato = networkF(AdNetwork.Smaato).mapVal(cfg => {
      return new SmaatoCfg(
          cfg.getInt("publisher-id"),
          cfg.getInt("banner-id"),
          cfg.getInt("interstitial-id"),
          cfg.getString("banner-type").mapVal(type => {
            switch(type) {
              case "all":        return SmaatoCfg.BannerType.ALL;
              case "image":      return SmaatoCfg.BannerType.IMAGE;
              case "rich-media": return SmaatoCfg.BannerType.RICH_MEDIA;
              case "text":       return SmaatoCfg.BannerType.TEXT;
              default:           throw new ArgumentException("Unknown banner type: " + type);
            }
          }),
          cfg.optString("banner-keyword-list"),
          cfg.optString("banner-search-query"),
          cfg.getBool("banner-enable-coppa"),
          cfg.getInt("banner-reload-frequency").mapVal(i => (uint) (i >= 0 ? i : 0)),
          cfg.getBool("location-update")
      );
    });
    superAwesome = networkF(AdNetwork.SuperAwesome).mapVal(cfg => new SuperAwesomeCfg(
      cfg.getInt("banner-id"), cfg.getInt("interstitial-id"), cfg.getInt("video-id"),
      saBannerSize(cfg.getString("top-banner-size")), saBannerSize(cfg.getString("bottom-banner-size")),
      cfg.getBool("parental-gate-enabled")
    ));
    inLocoMedia = networkF(AdNetwork.InLocoMedia).mapVal(cfg => new InLocoMediaCfg(cfg.getString("app-id"), cfg.getString("app-secret")));
    // Shared by both WapStart sections, so the two need identical keys.
    Fn<IConfig, WapStartCfg> mkWapStartCfg =
      cfg => new WapStartCfg(
        cfg.getInt("app-id"),
        cfg.getInt("interstitial-width"), cfg.getInt("interstitial-height"),
        cfg.getInt("banner-width"), cfg.getInt("banner-height"),
        cfg.getInt("banner-tablet-width"), cfg.getInt("banner-tablet-height"),
        cfg.getIntList("interstitial-types").ToArray(),
        cfg.getIntList("banner-types").ToArray()
      );
    wapStartCfg = networkF(AdNetwork.WapStart).mapVal(mkWapStartCfg);
    wapStartCfg2 = networkF(AdNetwork.WapStart2).mapVal(mkWapStartCfg);
    // Each string in the list is mapped back to an AdNetwork through AdNetworkNames.map.
    forceInitAdNetworks = new ForceInitAdNetworks(
      new HashSet<AdNetwork>(
        lorvarelCfg.getStringList("ads.force-init-networks").Select(s => AdNetworkNames.map[s])
    ));
    // Each placement section lists its networks under "services". The second argument to
    // AdNetworkEmitter.apply labels the placement.
    interstitials = lorvarelCfg.optSubConfig("ads.interstitials")
      .map(cfg => new InterstitialsCfg(
        cfg.getInt("refresh-period"),
        cfg.getInt("first-interstitial-delay"),
        cfg.getInt("cooldown-between-interstitials"),
        AdNetworkEmitter.apply(cfg.getSubConfig("services"), "interstitials")
    ));
    incentivized = lorvarelCfg.optSubConfig("ads.incentivized")
      .map(cfg => new IncentivizedCfg(
        AdNetworkEmitter.apply(cfg.getSubConfig("services"), "incentivized")
    ));
    // Only "top" and "bottom" are accepted; any other value throws.
    banner = lorvarelCfg.optSubConfig("ads.banner")
      .map(cfg => new BannerCfg(
        cfg.getString("type").mapVal<string, BannerCfg.Type>(v => {
          switch (v) {
            case "top": return BannerCfg.Type.Top;
            case "bottom": return BannerCfg.Type.Bottom;
            default: throw new Exception($"Unknown banner type: '{v}'");
          }
        }),
        AdNetworkEmitter.apply(cfg.getSubConfig("services"), "banners")
      ));
    iapData = lorvarelCfg.getSubConfig("iap.android").mapVal(cfg => new IAPData(cfg.getString("no-ads-sku")));
    // The "value" key picks the policy. "unlicensed" also needs the public key and the license
    // check timeout, and an unknown value throws with the whole section in the message.
    adsEnabledWhen = lorvarelCfg.getSubConfig("ads.enabled-when").mapVal<IConfig, IAdsEnabledWhen>(cfg => {
      switch(cfg.getString("value")) {
        case "never": return new Never();
        case "always":
        case "if-not-purchased":
          return new IfNotPurchased();
        case "unlicensed": return new Unlicensed(
          cfg.getString("unlicensed.android-public-key"), cfg.getFloat("unlicensed.license-check-timeout-s")
        );
        default: throw new Exception($"Unknown 'ads enabled when': '{cfg}'");
      }
    });
    links  = new LinksCfg(lorvarelCfg.getSubConfig("links"));

    // Must stay after the iapData assignment, because the Android branch reads that field.
    noAdsPurchased = 
      // When application starts, noAdsPurchasedOnStart changes on android, so we take it every time.
      Application.platform == RuntimePlatform.Android ? iapData.noAdsPurchasedOnStart :
      // On other platforms, pop-up will tell us that we bought that shit, so this is kind of useless
      // to check for every time the game starts, since sometimes it's slower than the pop-up.
      Future.successful(false);       

    // Every entry of "enabled" becomes a network plus its weight, and the list is exposed
    // read-only.
    offerwalls = lorvarelCfg
      .getSubConfig("offerwalls")
      .mapVal(cfg => new OfferwallsCfg(
        cfg.getSubConfigList("enabled")
          .Select(scfg => new OfferwallsCfg.OfferwallEntry(
             scfg.getString("name").mapVal(name => AdNetworkNames.map[name]),
             scfg.getFloat("weight")
          )).ToList().AsReadOnly(), 
        cfg.getBool("disable-for-no-ads")
      ));
  }

  /// <summary>
  /// Returns the banner position only if a banner section exists and the predicate accepts its
  /// networks. With no banner section the result is none.
  /// </summary>
  public Option<BannerCfg.Type> adNetBannerType(Fn<AdNetworkEmitter, bool> predicate) {
    return banner.filter(cfg => predicate(cfg.adNetworks)).map(_ => _.type);
  }

  public Option<BannerCfg.Type> adNetBannerType(AdNetwork adNetwork) {
    return adNetBannerType(a => a.networkEnabled(adNetwork));
  }

  /// <summary>
  /// A missing section yields false without calling the predicate.
  /// </summary>
  static bool adNetIsEnabled(Option<AdNetworkEmitter> opt, Fn<AdNetworkEmitter, bool> predicate) {
    return opt.map(predicate).getOrElse(false);
  }

  public bool adNetInterstitialsEnabled(Fn<AdNetworkEmitter, bool> predicate) {
    return adNetIsEnabled(interstitials.map(_ => _.adNetworks), predicate);
  }

  public bool adNetInterstitialsEnabled(AdNetwork adNetwork) {
    return adNetInterstitialsEnabled(a => a.networkEnabled(adNetwork));
  }

  public bool adNetIncentivizedEnabled(Fn<AdNetworkEmitter, bool> predicate) {
    return adNetIsEnabled(incentivized.map(_ => _.adNetworks), predicate);
  }

  public bool adNetIncentivizedEnabled(AdNetwork adNetwork) {
    return adNetIncentivizedEnabled(a => a.networkEnabled(adNetwork));
  }

  /// <summary>
  /// True if any configured offerwall entry matches; an empty "enabled" list gives false.
  /// </summary>
  public bool adNetOfferwallEnabled(Fn<OfferwallsCfg.OfferwallEntry, bool> predicate) {
    return offerwalls.entries.Any(e => predicate(e));
  }

  public bool adNetOfferwallEnabled(AdNetwork adNetwork) {
    return adNetOfferwallEnabled(e => e.type == adNetwork);
  }

  /// <summary>
  /// Used by the debug log in apply after construction.
  /// </summary>
  public override string ToString() {
    return "LORVARELConfig[" + 
      $"{nameof(admob)}: {admob}, " +
      $"{nameof(adBuddiz)}: {adBuddiz}, " +
      $"{nameof(unityAds)}: {unityAds}, " +
      $"{nameof(chartboost)}: {chartboost}, " +
      $"{nameof(revmob)}: {revmob}, " +
      $"{nameof(vungle)}: {vungle}, " +
      $"{nameof(adColony)}: {adColony}, " +
      $"{nameof(inMobi)}: {inMobi}, " +
      $"{nameof(inneractive)}: {inneractive}, " +
      $"{nameof(moPub)}: {moPub}, " +
      $"{nameof(startApp)}: {startApp}, " +
      $"{nameof(smaato)}: {smaato}, " +
      $"{nameof(supersonic)}: {supersonic}, " +
      $"{nameof(superAwesome)}: {superAwesome}, " +
      $"{nameof(inLocoMedia)}: {inLocoMedia}, " +
      $"{nameof(ogury)}: {ogury}, " +
      $"{nameof(forceInitAdNetworks)}: {forceInitAdNetworks}, " +
      $"{nameof(interstitials)}: {interstitials}, " +
      $"{nameof(incentivized)}: {incentivized}, " +
      $"{nameof(offerwalls)}: {offerwalls}, " +
      $"{nameof(banner)}: {banner}, " +
      $"{nameof(adsEnabledWhen)}: {adsEnabledWhen}, " +
      $"{nameof(links)}: {links}, " +
      $"{nameof(underlying)}: {underlying}" +
    "]";
  }

  /// <summary>
  /// Parsed result of one geocoding response; countryCode is already lower-cased by geocode.
  /// </summary>
  public struct GeocodeResult {
    public readonly string ip;
    public readonly string countryCode;
    public readonly Option<string> zipCode;

    public GeocodeResult(string ip, string countryCode, Option<string> zipCode) {
      this.ip = ip;
      this.countryCode = countryCode;
      this.zipCode = zipCode;
    }

    public override string ToString() {
      return $"GeocodeResult[{nameof(ip)}={ip}, {nameof(countryCode)}={countryCode}, {nameof(zipCode)}={zipCode}]";
    }
  }

  /// <summary>
  /// Thrown by apply when construction fails; the message carries the config URL and the raw
  /// config.
  /// </summary>
  public class LORVARELConfigInitializationError : Exception {
    public LORVARELConfigInitializationError(string message, Exception innerException) : base(message, innerException) { }
  }
}
