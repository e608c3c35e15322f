/*
 * Declares the ad-service contract. Interstitials resolve to an optional AdNetwork, and
 * showIncentivized may give no future at all. Loading and availability are exposed as reactive
 * values. The contract also covers banners, per-network initialization, shared signals, an
 * offerwall future, and suicide with its suicided flag.
 */
using System;
using com.beltelor.ObroVia.AdNetworks;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Object = UnityEngine.Object;

public interface LORVARELAds {
  Future<Option<AdNetwork>> showInterstitial();
  IRxVal<bool> interstitialLoading { get; }

  IRxVal<bool> incentivizedAdAvailable { get; }
  Option<Future<bool>> showIncentivized();

  /// <summary> Shows banner if banners are enabled. Returns if
  /// banner is shown. </summary>
  bool showBanner();
  void hideBanner();

  bool networkInitialized(AdNetwork network);

  void suicide();
  bool suicided { get; }

  AdNetworkSignals signals { get; }

  Future<Option<LorvarelOfferwall>> offerwall { get; }
}
