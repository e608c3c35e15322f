// Stands in for the Smaato SOMA Unity plugin: its C# half (SomaUnityPlugin banner calls, SomaEventManager events)
// and the Java classes the callers reach over JNI (com.smaato.soma.SomaUnityPlugin.mBannerView and its parent view,
// com.smaato.soma.interstitial.Interstitial with its settings and InterstitialAdListener); no ad server.
using System;
using Stubs;
using UnityEngine;

public class SomaEventManager : MonoBehaviour {
  public static event Action onReceiveBannerEvent, noAdAvailableEvent, onWillOpenLandingPageEvent, onWillCloseLandingPageEvent;
  internal static void receiveBanner() => onReceiveBannerEvent?.Invoke();
  internal static void noAdAvailable() => noAdAvailableEvent?.Invoke();
}

public static class SomaUnityPlugin {
  internal const string NAME = "Smaato";
  static bool received, shown;

  public static AndroidJavaObject activity =>
    new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

  public static void initBannerView(long publisherId, long adSpaceId, int size, int position) {
    AdStandIn.record(NAME, $"banner view {publisherId}/{adSpaceId} size={size} position={position}");
    Stubs.Android.SomaUnityPluginJava.mBannerView = new Stubs.Android.SomaBannerView();
    received = false;
    hideView();
  }

  public static void setAdType(int type) => AdStandIn.record(NAME, "banner ad type " + type);
  public static void setSearchQuery(string query) => AdStandIn.record(NAME, "search query " + query);
  public static void setKeywordList(string keywords) => AdStandIn.record(NAME, "keywords " + keywords);
  public static void setCOPPA(bool coppa) => AdStandIn.record(NAME, "COPPA=" + coppa);
  public static void setLocationUpdateEnabled(bool enabled) => AdStandIn.record(NAME, "location update=" + enabled);
  public static void setAutoReloadFrequency(int seconds) => AdStandIn.record(NAME, "auto reload every " + seconds);
  public static void setAutoReloadEnabled(bool enabled) => AdStandIn.record(NAME, "auto reload=" + enabled);

  public static void asyncLoadNewBanner() => AdStandIn.load(NAME, "banner", () => {
    received = true;
    if (shown) AdStandIn.showView(NAME);
    SomaEventManager.receiveBanner();
  }, SomaEventManager.noAdAvailable);

  public static void showView() {
    shown = true;
    if (received) AdStandIn.showView(NAME);
  }

  public static void hideView() {
    shown = false;
    AdStandIn.hideView(NAME);
  }
}

namespace Stubs.Android {
  [JavaClass("com.smaato.soma.SomaUnityPlugin")]
  public class SomaUnityPluginJava {
    public static SomaBannerView mBannerView;
  }

  public class SomaBannerView {
    public readonly AndroidView parent = new AndroidView();
    public bool scalingEnabled = true;
    public AndroidView getParent() => parent;
    public void setScalingEnabled(bool enabled) => scalingEnabled = enabled;
  }

  public class SomaSettings {
    public long publisherId, adspaceId;
    public bool coppa;
    public string searchQuery, keywordList;
    public void setPublisherId(long id) => publisherId = id;
    public void setAdspaceId(long id) => adspaceId = id;
    public void setCOPPA(bool on) => coppa = on;
    public void setSearchQuery(string q) => searchQuery = q;
    public void setKeywordList(string k) => keywordList = k;
  }

  [JavaClass("com.smaato.soma.interstitial.Interstitial")]
  public class SmaatoInterstitialJava {
    readonly SomaSettings adSettings = new SomaSettings(), userSettings = new SomaSettings();
    AndroidJavaProxy listener;
    bool ready, locationUpdate;

    public SmaatoInterstitialJava(object activity) { }
    public SomaSettings getAdSettings() => adSettings;
    public SomaSettings getUserSettings() => userSettings;
    public void setLocationUpdateEnabled(bool enabled) => locationUpdate = enabled;
    public void setInterstitialAdListener(AndroidJavaProxy l) => listener = l;
    public bool isInterstitialReady() => ready;

    public void asyncLoadNewBanner() =>
      AdStandIn.load(SomaUnityPlugin.NAME, $"interstitial {adSettings.publisherId}/{adSettings.adspaceId}",
        () => { ready = true; fire("onReadyToShow"); }, () => fire("onFailedToLoadAd"));

    public void show() {
      if (!ready) return;
      ready = false;
      AdStandIn.show(SomaUnityPlugin.NAME, "interstitial", () => fire("onWillShow"), () => fire("onWillClose"));
    }

    void fire(string method) => listener?.Invoke(method, new object[0]);
  }
}
