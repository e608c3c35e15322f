// Stands in for the AppLovin Unity plugin (banner, interstitial, incentivized interstitial on Android); no ad
// server. Like the plugin, it reports by sending event strings to the listener GameObject's onAppLovinEventReceived.
using System;
using Stubs;
using UnityEngine;

public class AppLovin {
  const string NAME = "AppLovin";
  static readonly AppLovin plugin = new AppLovin();
  string listener;
  bool interstitialReady, incentReady;

  public static AppLovin getDefaultPlugin() => plugin;

  public void setAdListener(string gameObjectName) => listener = gameObjectName;
  public void setSdkKey(string sdkKey) => AdStandIn.record(NAME, "sdk key " + sdkKey);
  public void initializeSdk() => AdStandIn.record(NAME, "initialize");
  public void setAdPosition(float x, float y) => AdStandIn.record(NAME, $"banner position {x},{y}");

  public void showAd() => AdStandIn.load(NAME, "banner", () => AdStandIn.showView(NAME), null);
  public void hideAd() => AdStandIn.hideView(NAME);

  public void preloadInterstitial() =>
    AdStandIn.load(NAME, "interstitial", () => { interstitialReady = true; send("LOADEDINTER"); }, () => send("LOADINTERFAILED"));

  public bool hasPreloadedInterstitial() => interstitialReady;

  public void showInterstitial() {
    if (!interstitialReady) return;
    interstitialReady = false;
    AdStandIn.show(NAME, "interstitial", () => send("DISPLAYEDINTER"), () => send("HIDDENINTER"));
  }

  public void loadIncentInterstitial() =>
    AdStandIn.load(NAME, "rewarded", () => { incentReady = true; send("LOADEDREWARDED"); }, () => send("LOADREWARDEDFAILED"));

  public bool isIncentInterstitialReady() => incentReady;

  public void showIncentInterstitial() {
    if (!incentReady) return;
    incentReady = false;
    AdStandIn.show(NAME, "rewarded",
      () => { send("DISPLAYEDREWARDED"); send("VIDEOBEGAN"); },
      () => send("HIDDENREWARDED"),
      () => { send("VIDEOSTOPPED"); send("REWARDAPPROVED"); });
  }

  void send(string evt) {
    if (listener != null) GameObject.Find(listener)?.SendMessage("onAppLovinEventReceived", evt);
  }
}
