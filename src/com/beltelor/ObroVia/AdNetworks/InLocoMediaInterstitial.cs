/*
 * Loads one InLocoMedia interstitial on the UI thread and tracks its outcome through a Java proxy
 * listener. The constructor creates the listener, then schedules creation of the Java ad, which
 * gets a wrapper around that proxy and is asked to load. The SDK reports back through Invoke,
 * which sets the listener's loaded or failed flag. isReady and hasFailed combine those flags with
 * initialized, and show acts only once initialized is set.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Android;

namespace com.beltelor.ObroVia.AdNetworks {
  class InLocoMediaInterstitial {
    volatile AndroidJavaObject interstitialAd;
    public volatile bool initialized;
    public readonly InLocoMediaInterstitialListener interstitialListener;

    public InLocoMediaInterstitial() {
      interstitialListener = new InLocoMediaInterstitialListener();
      
      // The listener already exists when the UI-thread work runs, so the Java wrapper can be built
      // around it.
      AndroidActivity.runOnUI(this.loadInterstitial);
    }
    
    void loadInterstitial() {      
      var interstitialAd = Droid.jo("in.ubee.api.ads.interstitial.InterstitialAd", AndroidActivity.context);
      var interstitialListenerJo = Droid.jo("com.beltelor.inlocomedia_unity_adapter.InterstitialListener", interstitialListener);
      interstitialAd.Call("setInterstitialAdListener", interstitialListenerJo);
      interstitialAd.Call("loadAd");
      
      // The field is set before initialized, so any code that sees initialized as true also sees
      // the ad.
      this.interstitialAd = interstitialAd;
      initialized = true;
    }

    public void show() {
      if (initialized) AndroidActivity.runOnUI(() => interstitialAd.Call("show"));
    }

    public bool isReady() {
      return initialized && interstitialListener.loaded;
    }

    public bool hasFailed() {
      return initialized && interstitialListener.failed;
    }
  }

  class InLocoMediaInterstitialListener : AndroidJavaProxy {
    /// <summary>
    /// Java callbacks set these flags, which only ever change from false to true; a listener is
    /// never reset, so retrying needs a new interstitial object.
    /// </summary>
    public bool loaded;
    public bool failed;
    public InLocoMediaInterstitialListener() : base("com.beltelor.inlocomedia_unity_adapter.InterstitialListenerInterface") { }

    public override AndroidJavaObject Invoke(string methodName, object[] args) {
      if (Log.isDebug) Log.rdebug($"InLocoMedia interstitial event : {methodName}");
      if (methodName == "onAdError") {
        // args[1] is treated as the error object, and only its string form is logged.
        if (Log.isDebug) Log.rdebug($"InLocoMedia interstitial failed code: {((AndroidJavaObject)args[1]).Call<string>("toString")}");
        failed = true;
      }
      if (methodName == "onAdReady") {
        loaded = true;
      }

      // Every callback gets null back; no handled method returns a value to Java.
      return null;
    }
  }
}
