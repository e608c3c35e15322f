/*
 * Drives a Smaato interstitial through a Java SDK object and forwards that object's listener
 * callbacks as C# events on the main thread. The constructor builds and configures the Java object
 * on the Android UI thread and stores it only at the end. Until that has run, show and load do
 * nothing and isInterstitialReady returns false.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using F = com.beltelor.LORVARELLib.Functional.F;

// ReSharper disable once CheckNamespace
namespace com.beltelor.ObroVia.AdNetworks {
  public class SmaatoInterstitial {
    AndroidJavaObject interstitial;

    public SmaatoInterstitial(SmaatoCfg cfg, SmaatoInterstitialAdListener listener) {
      AndroidActivity.runOnUI(() => {
        // The object is built in a local and copied to the field only after every setting is
        // applied, so the null checks below see either nothing or a configured object.
        var interstitial = new AndroidJavaObject(
          "com.smaato.soma.interstitial.Interstitial",
          SomaUnityPlugin.activity
        );

        var adSettings = interstitial.Call<AndroidJavaObject>("getAdSettings");
        // The ids are cast to long so the JNI call matches long-typed setter signatures.
        adSettings.Call("setPublisherId", (long) cfg.publisherId);
        adSettings.Call("setAdspaceId",   (long) cfg.interstitialAdSpaceId);

        interstitial.Call("setLocationUpdateEnabled", cfg.locationUpdate);

        var userSettings = interstitial.Call<AndroidJavaObject>("getUserSettings");
        // The banner COPPA, search-query and keyword settings are reused for the interstitial.
        userSettings.Call("setCOPPA", cfg.bannerEnableCoppa);

        cfg.bannerSearchQuery .each(s => userSettings.Call("setSearchQuery", s));
        cfg.bannerKeywordList .each(s => userSettings.Call("setKeywordList", s));

        // A null listener is accepted, and the interstitial is then left without one.
        if (listener != null) interstitial.Call("setInterstitialAdListener", listener);

        this.interstitial = interstitial;
      });
    }

    public void show() {
      if (interstitial != null) AndroidActivity.runOnUI(() => interstitial.Call("show"));
    }

    public bool isInterstitialReady { get {
      // Queries the Java object synchronously on the calling thread, not through runOnUI.
      return interstitial != null && interstitial.Call<bool>("isInterstitialReady");
    } }

    public void load() {
      if (interstitial != null) 
        AndroidActivity.runOnUI(() => interstitial.Call("asyncLoadNewBanner"));
    }
  }

  /// <summary>
  /// Java proxy for the SDK's listener interface; the SDK calls its methods, and each raises the
  /// event of matching name.
  /// </summary>
  public class SmaatoInterstitialAdListener : AndroidJavaProxy {
    public event Action readyToShow;
    public event Action willShow;
    public event Action willOpenLandingPage;
    public event Action willClose;
    public event Action failedToLoadAd;

    public SmaatoInterstitialAdListener() : base("com.smaato.soma.interstitial.InterstitialAdListener") { }

    /// <summary>
    /// The delegate is read when the callback arrives; if it is null, nothing is queued, and
    /// otherwise the call is moved to the main thread.
    /// </summary>
    static void invoke(Action a) {
      if (a != null) {
        ASync.OnMainThread(() => a());
      }
    }

    public void onReadyToShow()         { invoke(readyToShow); }
    public void onWillShow()            { invoke(willShow); }
    public void onWillOpenLandingPage() { invoke(willOpenLandingPage); }
    public void onWillClose()           { invoke(willClose); }
    public void onFailedToLoadAd()      { invoke(failedToLoadAd); }
  }
}
