/*
 * Wraps the Java-side bridge class for the ad network: static calls initialise it and set its log
 * level and video test mode. The listener classes name the Java interfaces they stand in for, and
 * each public method raises the matching C# event when the Java side calls it. The banner and
 * interstitial classes ask the bridge to create the Java ad object and hand it to the
 * StandardBanner and StandardInterstitial bases. Optional targeting values are converted into
 * sentinels before they reach Java.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using static com.beltelor.LORVARELLib.Android.Droid;
using Object = System.Object;

namespace com.beltelor.ObroVia.AdNetworks {
  public static class InneractiveBridge {
    /// <summary>
    /// Every bridge call below, including ad creation, goes through this one class reference.
    /// </summary>
    public static readonly AndroidJavaClass klass = 
      new AndroidJavaClass("com.beltelor.inneractive.UnityBridge");

    public static void init() => klass.CallStatic("init");
    /// <summary>
    /// The level crosses to Java as its integer value.
    /// </summary>
    public static void setLogLevel(AndroidLogLevel level) => klass.CallStatic("setLogLevel", (int) level);
    public static void setVideoTestMode(bool enabled) => klass.CallStatic("setVideoTestMode", enabled);
    // source [ErrorCode.java]
    public enum ErrorCode {
      /// <summary>
      /// The failed method casts the raw int to this enum, so member order sets the mapping: 0 is
      /// NO_FILL and 11 is UNSPECIFIED. An int outside 0 to 11 becomes an unnamed enum value rather
      /// than an error.
      /// </summary>
      NO_FILL, SERVER_INTERNAL_ERROR, SERVER_INVALID_RESPONSE, SDK_INTERNAL_ERROR, 
      CANCELLED, CONNECTION_TIMEOUT, CONNECTION_ERROR, UNKNOWN_APP_ID, INVALID_INPUT, 
      ERROR_CODE_NATIVE_VIDEO_NOT_SUPPORTED, NATIVE_ADS_NOT_SUPPORTED_FOR_OS, UNSPECIFIED
    }

    /// <summary>
    /// A missing age is sent as 0.
    /// </summary>
    internal static int ageToJava(this Option<int> age) => age.getOrElse(0);
    /// <summary>
    /// A missing gender is sent as -1; a present one is sent as its enum's integer value.
    /// </summary>
    internal static int toJava(this Option<InneractiveCfg.Gender> gender) => 
      gender.fold(-1, g => (int) g);
  }

  // source [banner/IUnityAdListener.java]
  public abstract class InneractiveBaseAdListener : BaseAdListener {
    protected InneractiveBaseAdListener(string javaInterface) : base(javaInterface) {}

    public event Action onLoaded;
    public event Action onDefaultLoaded;
    public event Action onClick;
    public event Action onAdWillOpenExternalApp;
    public event Action onInternalBrowserDismissed;
    public event Action<InneractiveBridge.ErrorCode> onFailure;

    public void loaded() { invoke(onLoaded); }

    public void defaultLoaded() { invoke(onDefaultLoaded); }

    /// <param name="errorCode">
    /// <see cref="InneractiveBridge.ErrorCode"/>
    /// </param>
    public void failed(int errorCode) { invoke(onFailure, (InneractiveBridge.ErrorCode) errorCode); }

    public void clicked() { invoke(onClick); }

    public void adWillOpenExternalApp() { invoke(onAdWillOpenExternalApp); }

    public void internalBrowserDismissed() { invoke(onInternalBrowserDismissed); }
  }

  public class InneractiveBannerAdListener : InneractiveBaseAdListener {
    /// <summary>
    /// The string names the Java listener interface this object stands in for; the interstitial
    /// listener below uses a separate interface.
    /// </summary>
    public InneractiveBannerAdListener() : base("com.beltelor.inneractive.banner.IUnityAdListener") { }

    public event Action onExpanded;
    public event Action onCollapsed;
    public event Action onResized;

    public void expanded() { invoke(onExpanded); }

    public void collapsed() { invoke(onCollapsed); }

    public void resized() { invoke(onResized); }
  }

  // source [interstitial/IUnityAdListener.java]
  public class InneractiveInterstitialAdListener : InneractiveBaseAdListener {
    public InneractiveInterstitialAdListener() : 
      base("com.beltelor.inneractive.interstitial.IUnityAdListener") {}

    public event Action onShow;
    public event Action onDismiss;
    public event Action onVideoCompleted;

    public void shown() { invoke(onShow); }

    public void dismissed() { invoke(onDismiss); }

    public void videoCompleted() { invoke(onVideoCompleted); }
  }

  // source [banner/UnityBanner.java]
  public class InneractiveBanner : StandardBanner {
    /// <summary>
    /// Arguments reach Java by position, so their order must match the Java createBanner signature;
    /// an empty zip code or keyword list is passed as null.
    /// </summary>
    public InneractiveBanner(
      string appId, bool isTopBanner, InneractiveBannerAdListener listener, int refreshInterval,
      Option<int> age, Option<InneractiveCfg.Gender> gender, Option<string> zipCode, Option<string> keywords
    ) : base(
      InneractiveBridge.klass.csjo("createBanner", 
        appId, isTopBanner, listener, refreshInterval, age.ageToJava(), gender.toJava(),
        zipCode.getOrNull(), keywords.getOrNull()
      )
    ) {}
  }

  // source [interstitial/UnityInterstitial.java]
  public class InneractiveInterstitial : StandardInterstitial {
    /// <summary>
    /// Unlike the banner, the listener goes last here, after the mute button flag, following
    /// createInterstitial's argument order.
    /// </summary>
    public InneractiveInterstitial(
        string appId, Option<int> age, Option<InneractiveCfg.Gender> gender,
        Option<string> zipCode, Option<string> keywords, 
        bool showMuteButton, InneractiveInterstitialAdListener listener
    ) : base(
          InneractiveBridge.klass.csjo("createInterstitial", 
            appId, age.ageToJava(), gender.toJava(), zipCode.getOrNull(), keywords.getOrNull(),
            showMuteButton, listener
          )
      ) {}      
  }
}
