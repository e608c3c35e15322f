using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.ObroVia.Config;
using Xunit;

public class ObroViaConfigTest {
  // The backend's configuration, edited by `change`.
  static LORVARELConfig parse(Action<JsonNode> change = null) {
    var json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.json")).Replace("$BACKEND", "http://127.0.0.1:1"));
    change?.Invoke(json);
    var ctor = typeof(LORVARELConfig).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];
    try { return (LORVARELConfig) ctor.Invoke(new object[] { Config.parseJson(json.ToJsonString(), "test"), F.none<LORVARELConfig.GeocodeResult>() }); }
    catch (TargetInvocationException e) { throw e.InnerException; }
  }

  static JsonNode ads(JsonNode root) => root["obrovia"]["ads"];

  [Fact]
  public void theBackendsConfigurationParses() {
    var c = parse();
    Assert.Equal("pub-0000000000000000", c.admob.publisherId);
    Assert.Equal(InMobiBridge.AgeGroup.BELOW_18, c.inMobi.ageGroup.get);
    Assert.Equal(1002, c.wapStartCfg2.appId);
    Assert.Equal(KidozSDK.Kidoz.PANEL_TYPE.BOTTOM, c.kidoz.offerwallMode.rightValue.get.panelType);
    Assert.Equal(650, c.revmob.bottomBannerRect.y);
    Assert.Equal(BannerCfg.Type.Bottom, c.banner.get.type);
    Assert.True(c.interstitials.get.adNetworks.networkEnabled(AdNetwork.Vungle));
    Assert.False(c.incentivized.get.adNetworks.networkEnabled(AdNetwork.AdMob));
    Assert.Equal(3, c.offerwalls.entries.Count);
    Assert.IsType<AdsEnabledWhen.IfNotPurchased>(c.adsEnabledWhen);
  }

  [Fact]
  public void aMissingOrMistypedKeyIsAnErrorNamingIt() {
    var missing = Assert.Throws<Config.ConfigContentError>(() => parse(j => ads(j)["vungle"].AsObject().Remove("app-id")));
    Assert.Contains("obrovia.ads.vungle.app-id", missing.Message);
    var mistyped = Assert.Throws<Config.ConfigContentError>(() => parse(j => ads(j)["smaato"]["publisher-id"] = "one"));
    Assert.Contains("obrovia.ads.smaato.publisher-id", mistyped.Message);
    Assert.ThrowsAny<Exception>(() => parse(j => ads(j)["banner"]["services"]["networks"][0]["name"] = "no-such-network"));
  }

  [Fact]
  public void adsAreEnabledAsConfigured() {
    Fn<string, IAdsEnabledWhen> when = v => parse(j => ads(j)["enabled-when"]["value"] = v).adsEnabledWhen;
    Assert.IsType<AdsEnabledWhen.Never>(when("never"));
    Assert.IsType<AdsEnabledWhen.IfNotPurchased>(when("always"));
    Assert.IsType<AdsEnabledWhen.IfNotPurchased>(when("if-not-purchased"));
    Assert.Equal(10, ((AdsEnabledWhen.Unlicensed) when("unlicensed")).timeoutS);
    Assert.ThrowsAny<Exception>(() => when("sometimes"));
  }
}

public class ObroViaMediationTest {
  class Analytics : Client {
    public readonly List<string> events = new List<string>();
    public void Event(string category, string action, string label = null) => events.Add($"{category}/{action}/{label}");
    public void AppView(string screenName) {}
  }

  static AdNetworkEmitter emitter(string json) =>
    AdNetworkEmitter.apply(Config.parseJson(json, "test"), "banners");

  [Fact]
  public void theEmitterWalksNetworksByWeightEndlessly() {
    var e = emitter("{\"networks\": [{\"name\": \"admob\", \"weight\": 3}, {\"name\": \"chartboost\", \"weight\": 1}, {\"name\": \"vungle\", \"weight\": 0}]}");
    Assert.Equal(4, e.totalCount);
    Assert.True(e.networkEnabled(AdNetwork.Chartboost));
    Assert.False(e.networkEnabled(AdNetwork.Vungle));
    var walk = new List<AdNetwork>();
    var it = e.startIndex.GetEnumerator(e);
    for (var i = 0; i < 12 && it.MoveNext(); i++) walk.Add(it.Current);
    Assert.Equal(12, walk.Count);
    for (var i = 0; i + 4 <= 12; i++) Assert.Single(walk.Skip(i).Take(4), n => n == AdNetwork.Chartboost);
    Assert.False(emitter("{\"networks\": []}").startIndex.GetEnumerator(emitter("{\"networks\": []}")).MoveNext());
  }

  [Fact]
  public void theFirstNetworkThatShowsWinsEachTriedOnce() {
    var analytics = new Analytics();
    var tried = new List<AdNetwork>();
    var networks = new[] { AdNetwork.AdMob, AdNetwork.Chartboost, AdNetwork.AdMob, AdNetwork.Vungle, AdNetwork.UnityAds }.AsEnumerable();
    Fn<AdNetwork, Future<bool>> tryFn = n => {
      tried.Add(n);
      if (n == AdNetwork.Chartboost) return Future.failed<bool>(new Exception("SDK failed"));
      return Future.successful(n == AdNetwork.Vungle);
    };
    var shown = LorvarelAdsImpl.tryDifferentNetworksFuture(new HashSet<AdNetwork>(), 5, networks.GetEnumerator(),
      LorvarelAdsImpl.TryDifferentNetworksPurpose.interstitial, tryFn, Log.defaultLogger, analytics);
    Assert.Equal(AdNetwork.Vungle, shown.pureValue.get.get);
    Assert.Equal(new[] { AdNetwork.AdMob, AdNetwork.Chartboost, AdNetwork.Vungle }, tried);
    Assert.Equal(new[] { "ad-interstitial/show/vungle" }, analytics.events);

    var none = LorvarelAdsImpl.tryDifferentNetworksFuture(new HashSet<AdNetwork>(), 2, networks.GetEnumerator(),
      LorvarelAdsImpl.TryDifferentNetworksPurpose.banner, n => Future.successful(false), Log.defaultLogger, analytics);
    Assert.True(none.pureValue.get.isEmpty);
    Assert.Equal("ad-banner/no-fill/", analytics.events.Last());
  }
}

public class ObroViaReportingTest {
  [Fact]
  public void aDsnGivesTheStoreUrlAndKeys() {
    var dsn = SentryAPI.DSN.fromDSN("http://pub:sec@127.0.0.1:9000/7").rightValue.get;
    Assert.Equal("http://127.0.0.1:9000/api/7/store/", dsn.reportingUrl.ToString());
    Assert.Equal("sec", dsn.keys.secretKey);
    Assert.True(SentryAPI.DSN.fromDSN("").isLeft);
    Assert.True(SentryAPI.DSN.fromDSN("http://127.0.0.1/7").isLeft);
  }
}
