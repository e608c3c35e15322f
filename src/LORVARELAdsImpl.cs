/*
 * Chooses and shows ads across the ad network providers that one config enables. The constructor
 * builds the providers and stores each one's banner, interstitial and incentivized functions in
 * per-network dictionaries. It also prepares a network enumerator for each ad format. The public
 * show methods walk those enumerators through one shared selection routine, which tries networks
 * in turn until one shows an ad or the try limit runs out. Interstitials also have a time-based
 * cooldown, a periodic refresh coroutine and a counter of shows still loading. After suicide, the
 * banner, interstitial and incentivized show methods return false or none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.ObroVia;
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Smooth.Pools;
using UnityEngine;

public partial class LorvarelAdsImpl : LORVARELAds {
  /// <summary>
  /// Supplies the per-selection set of networks already tried; each set is cleared when it is
  /// released back, so a borrowed set starts empty.
  /// </summary>
  private static readonly Pool<HashSet<AdNetwork>> visitedSetPool = 
    new Pool<HashSet<AdNetwork>>(
      () => new HashSet<AdNetwork>(),
      a => a.Clear()
    );

  /// <summary>
  /// Each pair holds the format's network count, used as the try limit, and an enumerator built
  /// from the config's start index. The enumerator is kept across calls, so each selection
  /// continues from where the previous one stopped.
  /// </summary>
  private readonly Option<Tpl<int, IEnumerator<AdNetwork>>> banner;
  private readonly Option<Tpl<int, IEnumerator<AdNetwork>>> interstitial;
  private readonly Option<Tpl<int, IEnumerator<AdNetwork>>> incentivized;

  private readonly int cooldownBetweenInterstitials;
  /// <summary>
  /// Time in whole seconds at which the last interstitial was shown; the next one is allowed once
  /// Time.time reaches this plus the cooldown.
  /// </summary>
  private int lastInterstitial;

  public AdNetworkSignals signals { get; }
  public Future<Option<LorvarelOfferwall>> offerwall { get; }
  public IRxVal<bool> interstitialLoading { get; }
  public IRxVal<bool> incentivizedAdAvailable { get; }
  public bool suicided { get; private set; }

  private readonly HashSet<AdNetwork> initializedNetworks = new HashSet<AdNetwork>();
  private readonly IDictionary<AdNetwork, BannerFns> bannerFns = new Dictionary<AdNetwork, BannerFns>();
  private readonly IDictionary<AdNetwork, ShowInterstitialFn> showInterstitialFns = new Dictionary<AdNetwork, ShowInterstitialFn>();
  /// <summary>
  /// Number of interstitial show futures that were not yet complete when started;
  /// interstitialLoading is true while this is above zero.
  /// </summary>
  private readonly IRxRef<int> _interstitialsLoading = RxRef.a(0);
  private readonly IDictionary<AdNetwork, IncentivizedFns> incentivizedFns = new Dictionary<AdNetwork, IncentivizedFns>();
  private Option<AdNetwork> lastBannerNetwork = F.none<AdNetwork>();

  /// <summary>
  /// Used in debug logs and as the analytics category, for example "ad-banner".
  /// </summary>
  public enum TryDifferentNetworksPurpose {
    banner, interstitial, incentivized
  }

  /// <summary>
  /// Starts as a no-op; setup chains each provider's interstitial refresh onto it.
  /// </summary>
  private Act refreshInterstitialFn = () => { };

  public LorvarelAdsImpl(LORVARELConfig config) {
    // Each factory yields a provider only when the config enables it, so the array holds just the
    // configured networks.
    var providers = new[] {
      TestAdNet.factory,
      AdMobAdNet.factory,
      AdBuddizAdNet.factory,
      AppLovinAdNet.factory,
      AdColonyAdNet.factory,
      ChartboostAdNet.factory,
      RevMobAdNet.factory,
      UnityAdsAdNet.factory,
      InMobiAdNet.factory,
      InneractiveAdNet.factory,
      MoPubAdNet.factory,
      StartAppAdNet.factory,
      SmaatoAdNet.factory,
      SupersonicAdNet.factory,
      SupersonicVideoAdNet.factory,
      WapStartAdNet.createFactory(AdNetwork.WapStart, _ => _.wapStartCfg),
      WapStartAdNet.createFactory(AdNetwork.WapStart2, _ => _.wapStartCfg2),
      KidozAdNet.factory,
      OGuryAdNet.factory,
      InLocoMediaAdNet.factory,
      VungleAdNet.factory,
      SuperAwesomeAdNet.factory,
      SuperAwesomeVideoAdNet.factory
    }.SelectMany(f => f.create(config).asEnum()).ToArray();

    // Setup must run before the interstitial config below starts the refresh coroutine, otherwise
    // that coroutine's first call could run before every refresh function has been chained in.
    providers.each(setup);

    signals = AdNetworkSignalsExts.fold(providers.Select(p => p.signals));

    banner = config.banner.map(cfg => F.t(cfg.adNetworks.totalCount, cfg.adNetworks.startIndex.GetEnumerator(cfg.adNetworks)));
    interstitial = config.interstitials.map(cfg => {
      // The coroutine runs for the app's lifetime and has no stop condition.
      ASync.StartCoroutine(refreshInterstitialsCoroutine(cfg.refreshPeriod));
      return F.t(cfg.adNetworks.totalCount, cfg.adNetworks.startIndex.GetEnumerator(cfg.adNetworks));
    });
    incentivized = config.incentivized.map(cfg => F.t(cfg.adNetworks.totalCount, cfg.adNetworks.startIndex.GetEnumerator(cfg.adNetworks)));
    // Only providers whose incentivized ads are enabled in the config take part, and the value is
    // true when any of them reports an ad.
    incentivizedAdAvailable = RxVal.anyOf(
      providers.collect(
        p => p.incentivizedFns.filter(_ => config.adNetIncentivizedEnabled(p.network))
      ).Select(p => p.hasAd),
      true
    );

    // Build a dict of network -> offerwall providers
    var offerwallProviders = providers.collect(
      p => p.offerwall.map(fns => F.t(p.network, fns))
    ).ToDictionary(t => t._1, t => t._2);
    
    // With disableForNoAds set, this waits for the no-ads purchase result and yields no offerwall
    // when it was bought. Otherwise it proceeds at once. A randomly chosen type that no provider
    // supports logs an error and also yields none.
    offerwall =
      (config.offerwalls.disableForNoAds
        ? config.noAdsPurchased.map(purchased => (!purchased).opt(config))
        : Future.successful(F.some(config), "[Future.successful]")
      ).map(optCfg => {
        return optCfg.flatMap(cfg => 
          cfg.offerwalls.randomType.flatMap(type => {
            if (Log.isDebug) Log.rdebug($"Offerwall {type} selected.");
            var fns = offerwallProviders.get(type);
            if (fns.isEmpty) Log.error($"{type} offerwall selected from config, but it doesn't declare offerwall support!");
            return fns;
          }
        ));
      });

    // Ready to roll!
    lastInterstitial = config.interstitials.map(
      a => a.firstInterstitialDelay - a.cooldownBetweenInterstitials
    ).getOrElse(() => int.MinValue);
    cooldownBetweenInterstitials = config.interstitials.map(
      a => a.cooldownBetweenInterstitials
    ).getOrElse(() => 0);
    if (Log.isDebug)
      _interstitialsLoading.subscribe(count => Log.rdebug($"Interstitials loading: {count}"));
    interstitialLoading = _interstitialsLoading.map(count => count > 0);

    if (DConsole.enabled) registerToDConsole(providers);
  }

  /// <summary>
  /// Adds debug console commands that list providers by capability and show, hide or enable ads per
  /// network or through normal selection.
  /// </summary>
  private void registerToDConsole(IAdNetworkProvider[] providers) {
    var r = DConsole.instance.registrarFor("LORVARELAds");
    r.register("Suicide", suicide);

    Action<string, Func<IAdNetworkProvider, bool>> showProvidersList = (name, predicate) =>
      r.register($"Show {name} providers", () => providers.Where(predicate).Select(_ => _.network).ToArray().asString());

    showProvidersList("all", _ => true);
    r.register("Show all detailed providers", () => providers.asString(true));
    showProvidersList("banner", _ => _.bannerFns.isDefined);
    showProvidersList("interstitial", _ => _.interstitialFns.isDefined);
    showProvidersList("incentivized", _ => _.incentivizedFns.isDefined);
    showProvidersList("offerwall", _ => _.offerwall.isDefined);

    // Show / hide
    r.register("Hide banner", hideBanner);
    r.register("Show banner", showBanner);

    // Adds one "Show banner <network>" command per banner-capable provider, next to the general
    // command above.
    registerDConsoleShow<bool>(r, "Show banner", providers, _ => _.bannerFns.isDefined, showBanner);

    r.register<Option<AdNetwork>>("Show Interstitial", showInterstitial);
    registerDConsoleShow<bool>(
      r, "Show interstitial", providers, _ => _.interstitialFns.isDefined, showInterstitial
    );

    // Incentivized -------
    r.register("Has Incentivized?", () => incentivizedAdAvailable.value);
    r.register("Show Incentivized", showIncentivized);
    providers.Where(p => p.incentivizedFns.isDefined).each(p => {
      r.register($"Has {p.network} Incentivized?", () => this.isIncentivizedAvailable(p.network));
      r.register($"Show {p.network} Incentivized", () => this.showIncentivized(p.network));
    });

    // Offerwalls -----
    Action<LorvarelOfferwall, string> registerOfferwall = (ow, type) =>
    ow.fns.voidFold(
      gameHandled => {
        r.register($"[Game] {type} offerwall ready?", () => gameHandled.isReady.value);
        r.register($"[Game] {type} offerwall show", gameHandled.show);
      }, 
      sdkHandled => {
        r.register($"[SDK] Enable {type} offerwall", sdkHandled.enable);
        r.register($"[SDK] Disable {type} offerwall", sdkHandled.disable);
      }
    );
    offerwall.onSuccess(owOpt => owOpt.each(ow => registerOfferwall(ow, "LORVARELAds")));
    providers
      .Where(p => p.offerwall.isDefined)
      .each(p => registerOfferwall(p.offerwall.get, p.network.ToString()));
  }

  public bool networkInitialized(AdNetwork network) =>
    initializedNetworks.Contains(network);
  
  private static void registerDConsoleShow(
    IEnumerable<IAdNetworkProvider> providers, Func<IAdNetworkProvider, bool> predicate, Action<IAdNetworkProvider> register
  ) {
    providers.Where(predicate).each(register);
  }

  /// <summary>
  /// This overload takes show functions that return a future, such as the per-network interstitial
  /// show; the one below takes synchronous ones, such as the per-network banner show.
  /// </summary>
  private static void registerDConsoleShow<A>(
    DConsoleRegistrar r,
    string name,
    IEnumerable<IAdNetworkProvider> providers,
    Func<IAdNetworkProvider, bool> predicate,
    Fn<AdNetwork, Future<A>> show
  ) {
    registerDConsoleShow(
      providers, predicate, 
      provider => r.register($"{name} {provider.network}", () => show(provider.network))
    );
  }

  private static void registerDConsoleShow<A>(
    DConsoleRegistrar r,
    string name,
    IEnumerable<IAdNetworkProvider> providers,
    Func<IAdNetworkProvider, bool> predicate,
    Fn<AdNetwork, A> show
  ) {
    registerDConsoleShow(
      providers, predicate, 
      provider => r.register($"{name} {provider.network}", () => show(provider.network))
    );
  }

  /// <summary>
  /// Hides any banner and sets the flag that makes later show calls return false or none.
  /// </summary>
  public void suicide() {
    if (Log.isDebug) Log.rdebug("LORVARELAds suicided");
    hideBanner();
    suicided = true;
  }

  /// <summary>
  /// Records the provider's banner, interstitial and incentivized functions under its network, then
  /// marks the network initialized; a later provider for the same network overwrites the earlier
  /// entries.
  /// </summary>
  private void setup(IAdNetworkProvider provider) {
    provider.bannerFns.each(t => { 
      bannerFns[provider.network] = t;
      if (Log.isDebug) Log.rdebug($"{provider.network} banners initialized.");
    });
    provider.interstitialFns.each(t => {
      refreshInterstitialFn = F.andThen(refreshInterstitialFn, () => t.refresh());
      showInterstitialFns[provider.network] = t.show;
      if (Log.isDebug) Log.rdebug($"{provider.network} interstitials initialized.");
    });
    provider.incentivizedFns.each(t => {
      incentivizedFns[provider.network] = t;
      if (Log.isDebug) Log.rdebug($"{provider.network} incentivized initialized.");
    });
    ObroVia.instance.analytics.Event("ad-network", "init", AdNetworkNames.name(provider.network));

    this.initializedNetworks.Add(provider.network);
  }

  public bool showBanner() {
    // Any current banner is hidden first, so a failed attempt leaves no banner visible.
    hideBanner();
    if (suicided) return false;
    return banner.map(t => {
      // Each attempt goes through showBanner(network), which hides again before showing;
      // lastBannerNetwork becomes none when no network succeeds.
      lastBannerNetwork = tryDifferentNetworks(
        t._1, t._2, TryDifferentNetworksPurpose.banner, network => showBanner(network)
      );
      return lastBannerNetwork.isDefined;
    }).getOrElse(false);
  }
  
  private bool showBanner(AdNetwork network) {
    hideBanner();
    if (suicided) return false;
    return bannerFns.get(network).fold(
      () => false,
      bfns => bfns.show()
    );
  }

  /// <summary>
  /// Asks every interstitial provider to refresh immediately and then once every period seconds.
  /// </summary>
  private IEnumerator refreshInterstitialsCoroutine(int period) {
    var wait = new WaitForSeconds(period);
    while (true) {
      if (Log.isDebug) Log.rdebug("Requested new interstitials");
      refreshInterstitialFn();
      yield return wait;
    }
  }

  private bool isIncentivizedAvailable(AdNetwork network) {
    return incentivizedFns.get(network).fold(
      () => false,
      incFns => incFns.hasAd.value
    );
  }
  
  public Option<Future<bool>> showIncentivized() =>
    incentivized.flatMap(t => {
      // Networks are chosen by whether they report an ad available right now, and only the chosen
      // one is shown; a show that then fails or returns none does not fall back to another
      // network.
      var networkOpt = tryDifferentNetworks(
        t._1, t._2, TryDifferentNetworksPurpose.incentivized, isIncentivizedAvailable
      );
      return networkOpt.flatMap(showIncentivized);
    });

  private Option<Future<bool>> showIncentivized(AdNetwork network) =>
    suicided
      ? F.none<Future<bool>>()
      : incentivizedFns.get(network).flatMap(a => a.show());

  public Future<Option<AdNetwork>> showInterstitial() {
    if (suicided) return Future.successful(F.none<AdNetwork>(), "[Future.successful]");

    var now = (int) Time.time; // Target has no long: http://forum.unity3d.com/threads/long-vs-int-as-generic-type-parameter.192628/#post-1266585
    var nextInterstitialTime = lastInterstitial + cooldownBetweenInterstitials;
    
    // For example, lastInterstitial 100 with a 30-second cooldown rejects calls until Time.time
    // reaches 130.
    if (now < nextInterstitialTime) {
      if (Log.isDebug) Log.rdebug($"Last interstitial shown at {lastInterstitial}, now is {now}, needed at least {nextInterstitialTime}");
      return Future.successful(F.none<AdNetwork>(), "[Future.successful]");
    }

    return interstitial.fold(
      () => {
        if (Log.isDebug) Log.rdebug($"{nameof(showInterstitial)}(): interstitials are disabled.");
        return Future.successful(F.none<AdNetwork>(), "[Future.successful]");
      }, 
      t => {
        return tryDifferentNetworksFuture(
          t._1, t._2, TryDifferentNetworksPurpose.interstitial, showInterstitial
        );
      }
    );
  }

  private Future<bool> showInterstitial(AdNetwork network) {
    if (suicided) return Future.successful(false, "[Future.successful]");
    return showInterstitialFns.get(network).fold(
      () => Future.successful(false, "[Future.successful]"),
      f => {
        var future = f();
        // The counter is raised only for futures not already complete, and lowered on completion
        // whether the show succeeded or failed.
        if (future.value.isEmpty) {
          _interstitialsLoading.value++;
          future.onComplete(_ => _interstitialsLoading.value--);
        }
        future.onSuccess(shown => {
          // Only a show reported as successful restarts the cooldown.
          if (shown) lastInterstitial = (int) Time.time;
        });
        return future;
      }
    );
  }

  /// Returns network that was selected.
  private static Option<AdNetwork> tryDifferentNetworks(
    int maxTries, IEnumerator<AdNetwork> networks, TryDifferentNetworksPurpose purpose, Fn<AdNetwork, bool> tryFn
  ) {
    // Each attempt is wrapped in an already-completed future, so the whole chain completes before
    // returning and pureValue can be read directly.
    var future = tryDifferentNetworksFuture(
      maxTries, networks, purpose, network => Future.successful(tryFn(network), "[Future.successful]")
    );
    return future.pureValue.get;
  }
  
  private static Future<Option<AdNetwork>> tryDifferentNetworksFuture(
    int maxTries, IEnumerator<AdNetwork> networks, TryDifferentNetworksPurpose purpose, Fn<AdNetwork, Future<bool>> tryFn
  ) {
    // The borrowed set is shared by every recursive step of this one selection and goes back to
    // the pool only when the final future completes.
    var testedNetworks = visitedSetPool.Borrow();
    if (Log.isDebug) Log.rdebug($"Trying to select Ad Network for {purpose}.");
    var future = tryDifferentNetworksFuture(
      testedNetworks, maxTries, networks, purpose, tryFn
    );
    future.onComplete(_ => visitedSetPool.Release(testedNetworks));
    return future;
  }

  private static Future<Option<AdNetwork>> tryDifferentNetworksFuture(
    HashSet<AdNetwork> testedNetworks, int maxTries, IEnumerator<AdNetwork> networks, 
    TryDifferentNetworksPurpose purpose, Fn<AdNetwork, Future<bool>> tryFn
  ) => tryDifferentNetworksFuture(
    testedNetworks, maxTries, networks, purpose, tryFn, Log.defaultLogger, ObroVia.instance.analytics
  );

  /// Returns network that was selected.
  public static Future<Option<AdNetwork>> tryDifferentNetworksFuture(
    HashSet<AdNetwork> testedNetworks, int maxTries, IEnumerator<AdNetwork> networks, 
    TryDifferentNetworksPurpose purpose, Fn<AdNetwork, Future<bool>> tryFn, ILog log, com.beltelor.GoogleAnalytics.Client analytics
  ) => tryDifferentNetworksFuture(
    0, testedNetworks, maxTries, networks, purpose, tryFn, log, analytics
  );
  private static Future<Option<AdNetwork>> tryDifferentNetworksFuture(
    int tried, HashSet<AdNetwork> testedNetworks, int maxTries, IEnumerator<AdNetwork> networks,
    TryDifferentNetworksPurpose purpose, Fn<AdNetwork, Future<bool>> tryFn, ILog log, com.beltelor.GoogleAnalytics.Client analytics
  ) {
    var networkOpt = F.none<AdNetwork>();
    // The tries counter goes up for skipped duplicates as well. For example, with limit 3 and the
    // sequence A, A, B, a failed A is followed by a skipped A at try 2 and then B at try 3. The
    // loop also stops when the enumerator runs out.
    while (networkOpt.isEmpty && networks.MoveNext() && tried < maxTries) {
      tried++;
      var network = networks.Current;
      if (testedNetworks.Contains(network)) continue;

      testedNetworks.Add(network);
      if (log.isDebug) log.debug($"Ad Network selection try {tried} for {purpose}: {network}");
      networkOpt = F.some(network);
    }

    // No candidate means a no-fill analytics event and none as the result.
    return networkOpt.fold(
      () => {
        analytics.Event($"ad-{purpose}", "no-fill");
        if (log.isDebug) log.debug($"Selection of {purpose} failed in {tried} tries.");
        return Future.successful(F.none<AdNetwork>(), "[Future.successful]");
      },
      network => {
        // Continues the same selection with the current try count, tested set and enumerator
        // position.
        Fn<Future<Option<AdNetwork>>> next = () => tryDifferentNetworksFuture(
          tried, testedNetworks, maxTries, networks, purpose, tryFn, log, analytics
        );
        return tryFn(network)
          .flatMap(shown => {
            if (shown) {
              analytics.Event($"ad-{purpose}", "show", AdNetworkNames.name(network));
              if (log.isDebug) log.debug($"Selected {networks.Current} (try {tried}) for {purpose}");
              return Future.successful(F.some(network), "[Future.successful]");
            }
            
            // A false result moves on to the next candidate.
            return next();
          })
          .recover(ex => {
            log.error($"While selecting ad network {network} for {purpose}", ex);
            // A failed attempt is logged and selection carries on as though the network had
            // returned false.
            return F.some(next());
          });
      }
    );
  }
}
