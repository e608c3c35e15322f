/*
 * Two ad-interface implementations that never show an ad. Every request ends at once with an empty
 * result: interstitial and offerwall futures are already completed with none, and incentivized
 * calls return none instead of a future. The silent version reports failure for banner and network
 * checks and always reads as shut down; the logging one passes each call to Log.rdebug and reports
 * success.
 */
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Logger;

public class LorvarelAdsNoOpImpl : LORVARELAds {
  public Future<Option<AdNetwork>> showInterstitial() {
    return Future.successful(F.none<AdNetwork>());
  }

  public Option<Future<bool>> showIncentivized() {
    return F.none<Future<bool>>();
  }

  public Option<Future<bool>> showIncentivized(AdNetwork network) {
    return F.none<Future<bool>>();
  }

  public bool showBanner() {
    return false;
  }

  public void hideBanner() {
  }

  public bool networkInitialized(AdNetwork network) {
    return false;
  }

  public void suicide() {
  }

  /// <summary>
  /// Reads true even before suicide is called, since nothing here changes it.
  /// </summary>
  public bool suicided { get { return true; } }

  public IRxVal<bool> interstitialLoading { get; } = RxRef.a(false);
  public IRxVal<bool> incentivizedAdAvailable { get; } = RxRef.a(false);

  public AdNetworkSignals signals => AdNetworkSignals.empty;

  /// <summary>
  /// The expression body builds a new completed future on each read.
  /// </summary>
  public Future<Option<LorvarelOfferwall>> offerwall => Future.successful(F.none<LorvarelOfferwall>());
}

public class LorvarelAdsLoggerImpl : LORVARELAds {
  public Future<Option<AdNetwork>> showInterstitial() {
    Log.rdebug("Showing interstitial");
    return Future.successful(F.none<AdNetwork>());
  }

  public Option<Future<bool>> showIncentivized() {
    Log.rdebug("Showing Incentivized View");
    return F.none<Future<bool>>();
  }

  public Option<Future<bool>> showIncentivized(AdNetwork network) {
    // The isDebug check skips formatting the network name when debug output is off.
    if (Log.isDebug) Log.rdebug(string.Format("Showing Incentivized View using : {0}", AdNetworkNames.name(network)));
    return F.none<Future<bool>>();
  }

  public bool showBanner() {
    Log.rdebug("Showing banner");
    return true;
  }

  public void hideBanner() {
    Log.rdebug("Hiding banner");
  }

  public bool networkInitialized(AdNetwork network) {
    if (Log.isDebug) Log.rdebug(string.Format("Initializing network : {0}", AdNetworkNames.name(network)));
    return true;
  }

  public void suicide() {
    if (Log.isDebug) Log.rdebug("ADS Suiciding");
    // This is the only setter of the flag, and it never goes back to false.
    suicided = true;
  }

  public bool suicided { get; private set; }

  public IRxVal<bool> interstitialLoading { get; } = RxRef.a(false);
  public IRxVal<bool> incentivizedAdAvailable { get; } = RxRef.a(false);
  public AdNetworkSignals signals { get { return AdNetworkSignals.empty; } }

  /// <summary>
  /// Unlike the silent version, one completed future is created once and reused.
  /// </summary>
  public Future<Option<LorvarelOfferwall>> offerwall { get; } = Future.successful(F.none<LorvarelOfferwall>());
}
