/*
 * Holds immutable settings values for ad networks, banners, interstitials, offerwalls,
 * incentivized ads and the Batch SDK, plus app links and no-ads purchase state, and a license
 * response checker in the Android namespace. Most structs only store constructor arguments and
 * print them in ToString; the ones with behaviour are the offerwall weighted pick, the no-ads
 * purchase tracking and the license check. IAPData ties purchase state to the running ads: a
 * purchased no-ads SKU makes it shut down the current ads instance. LVLChecker.check goes through
 * these steps in order: get a response from LVLService, verify its signature against the given
 * public key, parse the signed text into ResponseData, then cross-check the fields. Any failure
 * along the way ends as a failed Future carrying an IllegalStateException with a message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Batch;
using com.beltelor.Cryptography;
using com.beltelor.ObroVia;
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.ObroVia.Android;
using DG.Tweening;
using StartApp;
using UnityEngine;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using DateTime = System.DateTime;
using F = com.beltelor.LORVARELLib.Functional.F;
using Vector3 = UnityEngine.Vector3;
// Because of name conflict
using Object = System.Object;

namespace com.beltelor.ObroVia.Config {
  #region Ads settings
  public partial struct KidozCfg {
    public string publisherID;
    public string securityToken;
    /// <summary>
    /// The left side holds a GameButton and the right side holds an SdkButton that carries the SDK
    /// panel type and handle position; the consumer decides what each case does.
    /// </summary>
    public Either<GameButton, SdkButton> offerwallMode;

    /// <summary>
    /// The parameter is named publisherId but goes into the field publisherID, which is why that
    /// one assignment has no this prefix.
    /// </summary>
    public KidozCfg(string publisherId, string securityToken, Either<GameButton, SdkButton> offerwallMode) {
      publisherID = publisherId;
      this.securityToken = securityToken;
      this.offerwallMode = offerwallMode;
    }

    public struct SdkButton {
      public readonly KidozSDK.Kidoz.PANEL_TYPE panelType;
      public readonly KidozSDK.Kidoz.HANDLE_POSITION handlePosition;

      public SdkButton(KidozSDK.Kidoz.PANEL_TYPE panelType, KidozSDK.Kidoz.HANDLE_POSITION handlePosition) {
        this.panelType = panelType;
        this.handlePosition = handlePosition;
      }
    }

    public override string ToString() {
      return "KidozCfg[" +
             $"{nameof(publisherID)}: {publisherID}, " +
             $"{nameof(securityToken)}: {securityToken}, " +
             $"{nameof(offerwallMode)}: {offerwallMode}" +
      "]";
    }
  }

  public struct SupersonicCfg {
    /// <summary>
    /// Readonly, so the three values can only be set through the constructor.
    /// </summary>
    public readonly string appKey, incentivizedName, videoName;

    public SupersonicCfg(string appKey, string incentivizedName, string videoName) {
      this.appKey = appKey;
      this.incentivizedName = incentivizedName;
      this.videoName = videoName;
    }

    public override string ToString() {
      return
        $"SupersonicCfg[appKey: {appKey}, incentivizedName: {incentivizedName}, videoName: {videoName}]";
    }
  }

  public struct SmaatoCfg {
    /// <summary>
    /// All identifiers are plain ints and the banner options are readonly; only locationUpdate
    /// below can be changed after construction.
    /// </summary>
    public readonly int publisherId, bannerAdSpaceId, interstitialAdSpaceId;
    public readonly BannerType bannerType;
    /// <summary>
    /// Option lets the keyword list and search query be absent instead of holding a placeholder
    /// string.
    /// </summary>
    public readonly Option<string> bannerKeywordList, bannerSearchQuery;
    public readonly bool bannerEnableCoppa;
    /// <summary>
    /// Unsigned, so a negative reload frequency cannot be stored.
    /// </summary>
    public readonly uint bannerReloadFrequency;
    /// <summary>
    /// Not readonly, and since this is a struct, assigning it changes only the copy being assigned.
    /// </summary>
    public bool locationUpdate;

    public enum BannerType {
      ALL, IMAGE, RICH_MEDIA, TEXT
    }

    public SmaatoCfg(
      int publisherId, int bannerAdSpaceId, int interstitialAdSpaceId,
      BannerType bannerType, Option<string> bannerKeywordList, Option<string> bannerSearchQuery,
      bool bannerEnableCoppa, uint bannerReloadFrequency, bool locationUpdate
    ) {
      this.publisherId = publisherId;
      this.bannerAdSpaceId = bannerAdSpaceId;
      this.interstitialAdSpaceId = interstitialAdSpaceId;
      this.bannerType = bannerType;
      this.bannerKeywordList = bannerKeywordList;
      this.bannerSearchQuery = bannerSearchQuery;
      this.bannerEnableCoppa = bannerEnableCoppa;
      this.bannerReloadFrequency = bannerReloadFrequency;
      this.locationUpdate = locationUpdate;
    }

    public override string ToString() {
      return $"Smaato[" +
             $"publisherId: {publisherId}, " +
             $"bannerAdSpaceId: {bannerAdSpaceId}, " +
             $"interstitialAdSpaceId: {interstitialAdSpaceId}, " +
             $"bannerType: {bannerType}, " +
             $"bannerKeywordList: {bannerKeywordList}, " +
             $"bannerSearchQuery: {bannerSearchQuery}, " +
             $"bannerEnableCoppa: {bannerEnableCoppa}, " +
             $"bannerReloadFrequency: {bannerReloadFrequency}, " +
             $"locationUpdate: {locationUpdate}" +
             $"]";
    }
  }

  public struct InneractiveCfg {
    public readonly string bannerAppId, interstitialAppId;
    public readonly int bannerRefreshInterval;
    /// <summary>
    /// Age, gender and keywords are optional targeting values; an absent Option means that value is
    /// not given.
    /// </summary>
    public readonly Option<int> age;
    public readonly Option<Gender> gender;
    public readonly Option<string> keywords;
    public readonly bool interstitialShowMuteButton;

    public enum Gender {
      MALE, FEMALE
    }

    public InneractiveCfg(string bannerAppId, string interstitialAppId, 
                          int bannerRefreshInterval, Option<int> age, Option<Gender> gender,
                          Option<string> keywords, bool interstitialShowMuteButton
    ) {
      this.bannerAppId = bannerAppId;
      this.interstitialAppId = interstitialAppId;
      this.bannerRefreshInterval = bannerRefreshInterval;
      this.age = age;
      this.gender = gender;
      this.keywords = keywords;
      this.interstitialShowMuteButton = interstitialShowMuteButton;
    }

    public override string ToString() {
      return $"{nameof(InneractiveCfg)}[" +
             $"{nameof(bannerAppId)}: {bannerAppId}, " +
             $"{nameof(interstitialAppId)}: {interstitialAppId}, " +
             $"{nameof(bannerRefreshInterval)}: {bannerRefreshInterval}, " +
             $"{nameof(age)}: {age}, " +
             $"{nameof(gender)}: {gender}, " +
             $"{nameof(keywords)}: {keywords}, " +
             $"{nameof(interstitialShowMuteButton)}: {interstitialShowMuteButton}" +
             $"]";
    }
  }

  public struct MoPubCfg {
    /// <summary>
    /// Separate phone and tablet ids are stored for banners and interstitials; which pair is used
    /// is decided by the caller.
    /// </summary>
    public readonly string bannerAdId, tabletBannerAdId, interstitialAdId, tabletInterstitialAdId;

    public MoPubCfg(
      string bannerAdId, string tabletBannerAdId, string interstitialAdId, string tabletInterstitialAdId
    ) {
      this.bannerAdId = bannerAdId;
      this.tabletBannerAdId = tabletBannerAdId;
      this.interstitialAdId = interstitialAdId;
      this.tabletInterstitialAdId = tabletInterstitialAdId;
    }

    public override string ToString() {
      return
        $"MoPub[bannerAdId: {bannerAdId}, tabletBannerAdId: {tabletBannerAdId}, interstitialAdId: {interstitialAdId}, tabletInterstitialAdId: {tabletInterstitialAdId}]";
    }
  }

  public struct StartAppCfg {
    /// <summary>
    /// Ids is a class, so copies of this struct share the same Ids instance rather than separate
    /// copies.
    /// </summary>
    public readonly StartAppCfg.Ids ids;
    public readonly bool enableReturnAds;
    public readonly StartAppWrapper.BannerType bannerType;
    public readonly StartAppWrapper.InterstitialMode interstitialMode;

    public StartAppCfg(Ids ids, bool enableReturnAds,
                       StartAppWrapper.BannerType bannerType,
                       StartAppWrapper.InterstitialMode interstitialMode) {
      this.ids = ids;
      this.enableReturnAds = enableReturnAds;
      this.bannerType = bannerType;
      this.interstitialMode = interstitialMode;
    }

    public class Ids {
      public readonly string appId, developerId;
      public Ids(string appId, string developerId) {
        this.appId = appId;
        this.developerId = developerId;
      }

      public override string ToString() {
        return $"StartApp.Ids[appId: {appId}, developerId: {developerId}]";
      }
    }

    public override string ToString() {
      return $"StartApp[{ids}, enableReturnAds: {enableReturnAds}, bannerType: {bannerType}, interstitialMode: {interstitialMode}]";
    }
  }

  public struct WapStartCfg {
    public readonly int appId;
    public readonly int interstitialWidth, interstitialHeight;
    public readonly int bannerWidth, bannerHeight, bannerTabletWidth, bannerTabletHeight;
    /// <summary>
    /// Readonly only stops the array fields from being reassigned; their elements can still be
    /// changed through any reference.
    /// </summary>
    public readonly int[] interstitialTypes, bannerTypes;

    public WapStartCfg(int appId, int interstitialWidth, int interstitialHeight, 
                        int bannerWidth, int bannerHeight, int bannerTabletWidth, int bannerTabletHeight,
                        int[] interstitialTypes, int[] bannerTypes) {
      this.appId = appId;
      this.interstitialWidth = interstitialWidth;
      this.interstitialHeight = interstitialHeight;
      this.bannerWidth = bannerWidth;
      this.bannerHeight = bannerHeight;
      this.bannerTabletWidth = bannerTabletWidth;
      this.bannerTabletHeight = bannerTabletHeight;
      this.interstitialTypes = interstitialTypes;
      this.bannerTypes = bannerTypes;
    }

    public override string ToString() {
      return $"WapStartCfg[appId: {appId}, " +
        $"interstitialWidth: {interstitialWidth}, interstitialHeight: {interstitialHeight}, " +
        $"bannerWidth: {bannerWidth}, bannerHeight: {bannerHeight}, " +
        $"bannerTabletWidth: {bannerTabletWidth}, bannerTabletHeight: {bannerTabletHeight}, " +
        $"interstitialTypes: {interstitialTypes}, bannerTypes: {bannerTypes}" +
      "]";
    }
  }

  public struct InLocoMediaCfg {
    public readonly string appId, appSecret;

    public InLocoMediaCfg(string appId, string appSecret) {
      this.appId = appId;
      this.appSecret = appSecret;
    }

    public override string ToString() {
      return $"InLocoMediaCfg[appId: {appId}, appSecret: {appSecret}]";
    }
  }

  public struct ForceInitAdNetworks {
    /// <summary>
    /// A HashSet, so listing the same network twice has the same effect as listing it once.
    /// </summary>
    public readonly HashSet<AdNetwork> networks;

    public ForceInitAdNetworks(HashSet<AdNetwork> networks) {
      this.networks = networks;
    }

    public override string ToString() {
      return $"{nameof(ForceInitAdNetworks)}[" +
             $"{nameof(networks)}: {networks.asString()}" +
             $"]";
    }
  }

  public struct InterstitialsCfg {
    public readonly int refreshPeriod, firstInterstitialDelay, cooldownBetweenInterstitials;
    /// <summary>
    /// The three ints above are stored as given; this emitter supplies the networks used for
    /// interstitials.
    /// </summary>
    public readonly AdNetworkEmitter adNetworks;
    
    public InterstitialsCfg(
      int refreshPeriod, int firstInterstitialDelay, int cooldownBetweenInterstitials,
      AdNetworkEmitter adNetworks
    ) {
      this.refreshPeriod = refreshPeriod;
      this.firstInterstitialDelay = firstInterstitialDelay;
      this.cooldownBetweenInterstitials = cooldownBetweenInterstitials;
      this.adNetworks = adNetworks;
    }

    public override string ToString() {
      return $"Interstitials[" +
              $"{nameof(refreshPeriod)}: {refreshPeriod}, " +
              $"{nameof(cooldownBetweenInterstitials)}: {cooldownBetweenInterstitials}, " +
              $"{nameof(firstInterstitialDelay)}: {firstInterstitialDelay}, " +
              $"{nameof(adNetworks)}: {adNetworks}" +
              $"]";
    }
  }

  public struct OfferwallsCfg {
    public readonly ReadOnlyCollection<OfferwallEntry> entries;
    public readonly bool disableForNoAds;

    public OfferwallsCfg(ReadOnlyCollection<OfferwallEntry> entries, bool disableForNoAds) {
      this.entries = entries;
      this.disableForNoAds = disableForNoAds;
    }

    /// <summary>
    /// Picks one entry at random with probability proportional to its weight and returns its
    /// network type; the result is an Option, so callers must handle the case where nothing is
    /// picked.
    /// </summary>
    public Option<AdNetwork> randomType => entries.randomElementByWeight(_ => _.weight).map(_ => _.type);

    /// <summary>
    /// Equality uses only type and weight, which are the struct's only fields, so the comparer
    /// below gives the same answers as Equals and GetHashCode here.
    /// </summary>
    public struct OfferwallEntry : IEquatable<OfferwallEntry>{
      public readonly AdNetwork type;
      public readonly float weight;

      public OfferwallEntry(AdNetwork type, float weight) {
        this.type = type;
        this.weight = weight;
      }

      /// A comparer that compares only type and weight.
      public static IEqualityComparer<OfferwallEntry> typeWeightComparer { get; } =
        new TypeWeightEqualityComparer();

      sealed class TypeWeightEqualityComparer : IEqualityComparer<OfferwallEntry> {
        public bool Equals(OfferwallEntry x, OfferwallEntry y) {
          // float.Equals treats two NaN weights as equal, unlike ==, so entries with NaN weights
          // still compare equal to themselves.
          return x.type == y.type && x.weight.Equals(y.weight);
        }

        public int GetHashCode(OfferwallEntry obj) {
          // unchecked lets the multiplication wrap on overflow instead of throwing when the
          // project builds with checked arithmetic.
          unchecked {
            // Mixes the enum's integer value with the weight hash; for example a type whose value
            // is 2 contributes 794 before the XOR with the weight's hash.
            return ((int) obj.type*397) ^ obj.weight.GetHashCode();
          }
        }
      }

      public bool Equals(OfferwallEntry other) {
        return type == other.type && weight.Equals(other.weight);
      }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        // Null and boxed values of any other type give false; a boxed OfferwallEntry is unboxed
        // and compared by type and weight.
        return obj is OfferwallEntry && Equals((OfferwallEntry) obj);
      }

      public override int GetHashCode() {
        return ((int) type*397) ^ weight.GetHashCode();
      }

      /// <summary>
      /// Both operators delegate to Equals, so == and != follow the same type-and-weight rule.
      /// </summary>
      public static bool operator ==(OfferwallEntry left, OfferwallEntry right) {
        return left.Equals(right);
      }

      public static bool operator !=(OfferwallEntry left, OfferwallEntry right) {
        return !left.Equals(right);
      }
      
      public override string ToString() {
        return $"OfferwallEntry[type: {type}, weight: {weight}]";
      }
    }

    public override string ToString() {
      return $"Offerwalls[entries: {entries}, disableForNoAds: {disableForNoAds}]";
    }
  }

  public struct IncentivizedCfg {
    public readonly AdNetworkEmitter adNetworks;

    public IncentivizedCfg(AdNetworkEmitter adNetworks) {
      this.adNetworks = adNetworks;
    }

    public override string ToString() {
      return $"Incentivized[adNetworks: {adNetworks}]";
    }
  }

  public struct BatchCfg {
    public readonly string androidApiKey, iosApiKey;
    public readonly SetupCallbacks setupCallbacks;

    public BatchCfg(string androidApiKey, string iosApiKey, SetupCallbacks setupCallbacks) {
      this.androidApiKey = androidApiKey;
      this.iosApiKey = iosApiKey;
      this.setupCallbacks = setupCallbacks;
    }

    public struct SetupCallbacks {
      /// <summary>
      /// Not readonly, so either callback can be replaced on a copy of the struct.
      /// </summary>
      public Act<BatchPlugin> beforeStart, afterStart;

      public SetupCallbacks(Act<BatchPlugin> beforeStart, Act<BatchPlugin> afterStart) {
        this.beforeStart = beforeStart;
        this.afterStart = afterStart;
      }

      /// <summary>
      /// A default SetupCallbacks has null delegates, so this value, with two callbacks that do
      /// nothing, is the one to use when no setup work is needed.
      /// </summary>
      public static readonly SetupCallbacks empty = new SetupCallbacks(_ => { }, _ => { });
    }

    public override string ToString() {
      return $"Batch[" +
             $"{nameof(androidApiKey)}: {androidApiKey}, " +
             $"{nameof(iosApiKey)}: {iosApiKey}, " +
             $"{nameof(setupCallbacks)}: {setupCallbacks}" +
             "]";
    }
  }

  public struct SuperAwesomeCfg {
    public readonly int bannerId, interstitialId, videoId;
    /// <summary>
    /// Top and bottom banners each get their own size.
    /// </summary>
    public readonly SuperAwesome.SABannerAd.BannerSize topBannerSize, bottomBannerSize;
    public readonly bool isParentalGateEnabled;

    public SuperAwesomeCfg(
      int bannerId, int interstitialId, int videoId,
      SuperAwesome.SABannerAd.BannerSize topBannerSize, SuperAwesome.SABannerAd.BannerSize bottomBannerSize,
      bool isParentalGateEnabled
    ) {
      this.bannerId = bannerId;
      this.interstitialId = interstitialId;
      this.videoId = videoId;
      this.topBannerSize = topBannerSize;
      this.bottomBannerSize = bottomBannerSize;
      this.isParentalGateEnabled = isParentalGateEnabled;
    }

    public override string ToString() {
      return $"{nameof(SuperAwesomeCfg)}[" +
             $"{nameof(bannerId)}: {bannerId}, {nameof(interstitialId)}: {interstitialId}, " +
             $"{nameof(videoId)}: {videoId}, {nameof(topBannerSize)}: {topBannerSize}, " +
             $"{nameof(bottomBannerSize)}: {bottomBannerSize}, {nameof(isParentalGateEnabled)}: {isParentalGateEnabled}" +
             $"]";
    }
  }

  public struct BannerCfg {
    public enum Type {
      /// <summary>
      /// Explicit values keep Top at 0 and Bottom at 1 even if the members are reordered.
      /// </summary>
      Top = 0, Bottom = 1
    }

    public readonly Type type;
    public readonly AdNetworkEmitter adNetworks;

    public BannerCfg(Type type, AdNetworkEmitter adNetworks) {
      this.type = type;
      this.adNetworks = adNetworks;
    }

    public override string ToString() {
      return $"Banner[type: {type}, adNetworks: {adNetworks}]";
    }
  }
  #endregion

  public class LinksCfg {
    /// <summary>
    /// The constructor reads the six named keys once; later lookups go through get or the indexer.
    /// </summary>
    private readonly IConfig links;
    
    public readonly string googlePlus, twitter, facebook, moreGames, rate, web;
    /// <summary>
    /// Each key is read through getString during construction, so the six named links are fixed
    /// once the object exists.
    /// </summary>
    public LinksCfg(IConfig links) {
      this.links = links;
      googlePlus = get("g+");
      twitter = get("twitter");
      facebook = get("facebook");
      moreGames = get("more-games");
      rate = get("rate");
      web = get("web");
    }

    public string get(string key) { return links.getString(key); }

    /// <summary>
    /// Unlike get, this uses optString and returns an Option, so it suits keys that may be missing.
    /// </summary>
    public Option<string> this[string key] { get { return links.optString(key); } }
    public override string ToString() {
      return $"Links({links})";
    }
  }

  public class IAPData {
    public readonly string noAdsSku;
    public readonly Future<bool> noAdsPurchasedOnStart;
    public readonly IRxVal<bool> noAdsPurchased;

    public IAPData(string noAdsSku) {
      this.noAdsSku = noAdsSku;
      
      // Runs on each purchase state value; when it is true, the ads are shut down as soon as the
      // ads future completes.
      TLPIAB.purchaseState(noAdsSku).subscribe(purchased => {
        // Kill the Ads immediately, this is important to do since purchaseUpdated
        // may be triggered by a user purchase.
        if (purchased) {
          ObroVia.instance.ads.onSuccess(ads => ads.suicide());
        }
      });
      // When billing is not supported, this becomes a successful false without querying the store;
      // otherwise it asks the store whether the SKU was purchased.
      noAdsPurchasedOnStart = TLPIAB.billingSupported.flatMap(supported => supported
                                                                             ? checkNoAdsPurchased()
                                                                             : Future.successful(false));
      // Exposes the reactive purchase state to callers, separately from the subscription above.
      noAdsPurchased = TLPIAB.purchaseState(noAdsSku);
    }

    Future<bool> checkNoAdsPurchased() {
      // Asks the store directly whether this SKU has been bought, as a one-shot future.
      return TLPIAB.querySKUpurchased(noAdsSku);
    }

    public override string ToString() {
      return $"AndroidIAPData[noAdsSku: {noAdsSku}, noAdsPurchasedOnStart: {noAdsPurchasedOnStart}, noAdsPurchased: {noAdsPurchased}]";
    }
  }
}

#region Android externs
namespace com.beltelor.ObroVia.Android {
  public static class LVLChecker {
    /// <summary>
    /// Decodes the key first, so an invalid base64 key throws FormatException right here instead of
    /// producing a failed future.
    /// </summary>
    public static Future<Unit> check(float timeoutS, string base64PublicKey) {
      return check(timeoutS, Convert.FromBase64String(base64PublicKey));
    }

    public static Future<Unit> check(float timeoutS, byte[] publicKey) {
      // Turns an error message into a failed future with an IllegalStateException, so every
      // failure path reports the same way.
      Fn<string, Future<Unit>> failedFuture = msg =>
        Future.failed<Unit>(new IllegalStateException(msg));
      // Verification runs only after the service responds; a failure from the service itself
      // passes through flatMap without reaching this lambda.
      return LVLService.check(timeoutS).flatMap(response => {
        // The signature covers the UTF-8 bytes of the signed text, while the signature itself
        // arrives as base64 and is decoded before the check.
        var dataA = Encoding.UTF8.GetBytes(response.signedData);
        var signatureA = Convert.FromBase64String(response.signature);
        var result = CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(dataA, signatureA, publicKey);

        // A false verification stops here, before the signed text is parsed or compared.
        if (!result) return failedFuture("Cannot validate server response!");
        else {
          // I am also using the ResponseData class because I don't want to rely on positional data of
          // Java class
          var parsedDataE = ResponseData.parse(response.signedData);
          // A parse error on the left becomes a failed future; on the right, the field check's
          // None means all checks passed and gives a successful unit, and Some carries the message
          // for a failed future.
          return parsedDataE.fold(
            failedFuture,
            parsedData =>
              check(response, parsedData).fold(
                () => Future.successful(F.unit),
                failedFuture
              )
          );
        }
      });
    }

    /// <summary>
    /// Returns the first failing rule as Some(message), or None when all rules pass; the order
    /// matters because only the first failure is reported.
    /// </summary>
    static Option<string> check(LVLService.Response response, ResponseData parsedData) {
      // Each message includes both the raw response and the parsed data so the mismatch can be
      // seen in full.
      Fn<string, Option<string>> err = prefix => F.some(
        $"{prefix}: [response={response}] [parsed={parsedData}]"
      );
      // The four comparisons make sure the parsed signed text agrees with the fields the service
      // reported separately.
      if (response.responseCode != parsedData.responseCode) {
        return err("Response codes don't match");
      }
      if (response.nonce != parsedData.nonce) {
        return err("Nonce doesn't match");
      }
      if (response.packageName != parsedData.packageName) {
        return err("Package name doesn't match");
      }
      if (response.versionCode != parsedData.versionCode) {
        return err("Version code doesn't match");
      }
      // Rejects a null or empty user id even when all other fields match.
      if (string.IsNullOrEmpty(parsedData.userId)) {
        return err("User ID is empty");
      }
      // This runs after the codes have been found equal; for example, if both sides report 3, the
      // message is "Bad response code" rather than a mismatch.
      if (parsedData.responseCode != 0) {
        return err("Bad response code");
      }
      return F.none<string>();
    }

    /// <summary>
    /// Holds the fields parsed from the signed text; timestamp and extra are kept but not used by
    /// the checks above.
    /// </summary>
    struct ResponseData {
      public readonly int responseCode;
      public readonly long nonce;
      public readonly long timestamp;
      public readonly string packageName, versionCode, userId, extra;

      public ResponseData(
        int responseCode, long nonce, long timestamp, string packageName, string versionCode, string userId,
        string extra
      ) {
        this.responseCode = responseCode;
        this.nonce = nonce;
        this.timestamp = timestamp;
        this.packageName = packageName;
        this.versionCode = versionCode;
        this.userId = userId;
        this.extra = extra;
      }

      public override string ToString() {
        return $"responseCode: {responseCode}, nonce: {nonce}, timestamp: {timestamp}, " +
               $"packageName: {packageName}, versionCode: {versionCode}, userId: {userId}, extra: {extra}";
      }

      /// <summary>
      /// Parses signed data according to the protocol:
      /// http://developer.android.com/guide/google/play-licensing/server-side-verification.html#server-response
      ///
      /// Parse errors are represented as left side of either in string format.
      /// </summary>
      public static Either<string, ResponseData> parse(string signedData) {
        // Splits only at the first colon, so "0|1|p|5|u|9:a:b" gives "0|1|p|5|u|9" before the
        // colon and "a:b" as the extra data.
        var secondSplit = signedData.Split(new [] {':'}, 2);
        var firstHalf = secondSplit[0];
        // With no colon there is no second part, and extra becomes an empty string.
        var extraData = secondSplit.get(1).getOrElse("");
        var firstHalfSplit = firstHalf.Split('|');

        // Fewer than six pipe-separated fields is an error; extra fields beyond six are accepted
        // and ignored.
        if (firstHalfSplit.Length < 6)
          return F.left<string, ResponseData>("Wrong number of fields.");

        // Response code, nonce and timestamp are parsed here; the package name, version code and
        // user id stay as raw strings.
        var responseCodeE = firstHalfSplit[0].parseInt();
        var nonceE = firstHalfSplit[1].parseLong();
        var packageName = firstHalfSplit[2];
        var versionCode = firstHalfSplit[3];
        // Application-defined user identifier.
        var userId = firstHalfSplit[4];
        // The timestamp is taken from the sixth field, after the user id, although the constructor
        // takes it right after the nonce.
        var timestampE = firstHalfSplit[5].parseLong();

        // Chains the three parses in the order response code, nonce, timestamp, so the first
        // failing parse's error is the one returned; if all succeed, the result is a ResponseData.
        return responseCodeE.flatMapRight(
          responseCode => nonceE.flatMapRight(
            nonce => timestampE.mapRight(
              timestamp => new ResponseData(
                responseCode, nonce, timestamp, packageName, versionCode, userId, extraData
              )
            )
          )
        );
      }
    }
  }
}
#endregion
