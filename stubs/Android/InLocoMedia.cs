// Stands in for the InLoco Media (Ubee) Android SDK reached over JNI: in.ubee.api.UbeeOptions, Ubee, ads.AdType,
// ads.AdView (banner), ads.interstitial.InterstitialAd, ads.AdError, and the maker's adapter
// com.beltelor.inlocomedia_unity_adapter.InterstitialListener that forwards to the C# proxy; no ad server.
using UnityEngine;

namespace Stubs.Android {
  [JavaClass("in.ubee.api.UbeeOptions")]
  public class UbeeOptionsJava {
    internal const string NAME = "InLocoMedia";
    static readonly UbeeOptionsJava instance = new UbeeOptionsJava();
    public string adsKey, adsSecret;
    public bool logEnabled;
    public static UbeeOptionsJava getInstance(object context) => instance;
    public void setAdsKey(string key, string secret) { adsKey = key; adsSecret = secret; }
    public void setLogEnabled(bool enabled) => logEnabled = enabled;
  }

  [JavaClass("in.ubee.api.Ubee")]
  public static class UbeeJava {
    public static void init(object context, object options) => AdStandIn.record(UbeeOptionsJava.NAME, "init");
  }

  [JavaClass("in.ubee.api.ads.AdType")]
  public class InLocoAdTypeJava {
    public static readonly InLocoAdTypeJava SMART_BANNER = new InLocoAdTypeJava();
  }

  [JavaClass("in.ubee.api.ads.AdError")]
  public class InLocoAdErrorJava {
    readonly string name;
    public InLocoAdErrorJava(string name) { this.name = name; }
    public string toString() => name;
  }

  [JavaClass("in.ubee.api.ads.AdView")]
  public class InLocoAdViewJava : AndroidView {
    bool loaded, resumed;
    public InLocoAdViewJava(object context) { }
    /// <summary>
    /// The ad type is ignored here, so every banner loads and shows alike, whereas the SDK's AdView
    /// takes its format from it.
    /// </summary>
    public void setType(object type) { }
    public bool isLoaded() => loaded;
    public void loadAd() => AdStandIn.load(UbeeOptionsJava.NAME, "banner", () => { loaded = true; update(); }, null);
    public void onPause() { resumed = false; update(); }
    public void onResume() { resumed = true; update(); }
    public override void setVisibility(int v) { base.setVisibility(v); update(); }

    void update() {
      if (loaded && resumed && visibility == VISIBLE) AdStandIn.showView(UbeeOptionsJava.NAME);
      else AdStandIn.hideView(UbeeOptionsJava.NAME);
    }
  }

  [JavaClass("in.ubee.api.ads.interstitial.InterstitialAd")]
  public class InLocoInterstitialJava {
    object listener;
    bool ready;
    public InLocoInterstitialJava(object context) { }
    public void setInterstitialAdListener(object l) => listener = l;

    public void loadAd() => AdStandIn.load(UbeeOptionsJava.NAME, "interstitial",
      () => { ready = true; AdStandIn.callJava(listener, "onAdReady"); },
      () => AdStandIn.callJava(listener, "onAdError", "NO_FILL"));

    public void show() {
      if (!ready) return;
      ready = false;
      AdStandIn.show(UbeeOptionsJava.NAME, "interstitial",
        () => AdStandIn.callJava(listener, "onAdOpened"), () => AdStandIn.callJava(listener, "onAdClosed"));
    }
  }

  [JavaClass("com.beltelor.inlocomedia_unity_adapter.InterstitialListener")]
  public class InLocoInterstitialListenerJava {
    readonly AndroidJavaProxy proxy;
    public InLocoInterstitialListenerJava(AndroidJavaProxy proxy) { this.proxy = proxy; }
    public void onAdReady() => proxy.Invoke("onAdReady", new object[] { null });
    public void onAdOpened() => proxy.Invoke("onAdOpened", new object[] { null });
    public void onAdClosed() => proxy.Invoke("onAdClosed", new object[] { null });
    public void onAdError(string error) =>
      proxy.Invoke("onAdError", new object[] { null, new AndroidJavaObject("in.ubee.api.ads.AdError", error) });
  }
}
