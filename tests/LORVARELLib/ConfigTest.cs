using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using Xunit;

public class ConfigTest {
  static readonly IConfig cfg = Config.parseJson(
    "{\"game\": {\"show\": true, \"delay\": 1.5, \"names\": [\"a\", \"b\"], \"size\": \"320x50\", \"sub\": {\"n\": 3}}}",
    "test"
  );

  [Fact]
  public void readsPresentPaths() {
    Assert.True(cfg.getBool("game.show"));
    Assert.Equal(1.5f, cfg.getFloat("game.delay"));
    Assert.Equal(F.some(true), cfg.optBool("game.show"));
    Assert.Equal(new[] { "a", "b" }, cfg.optStringList("game.names").get);
    Assert.Equal(320, cfg.getSize("game.size").width);
    Assert.Equal(3, cfg.getSubConfig("game").getSubConfig("sub").getInt("n"));
  }

  [Fact]
  public void absentPathsAreNoneOrAnErrorNamingThePath() {
    Assert.Equal(F.none<float>(), cfg.optFloat("game.missing"));
    Assert.Equal(F.none<IConfig>(), cfg.optSubConfig("other.sub"));
    var e = Assert.Throws<Config.ConfigContentError>(() => cfg.getSubConfig("game.sub").getString("x"));
    Assert.Contains("game.sub.x", e.Message);
  }

  [Fact]
  public void wrongTypesAndBadJsonAreErrors() {
    Assert.Contains("game.show", Assert.Throws<Config.ConfigContentError>(() => cfg.getInt("game.show")).Message);
    Assert.Equal(F.none<string>(), cfg.optString("game.delay"));
    Assert.Throws<Config.ConfigContentError>(() => cfg.getStringList("game.sub"));
    Assert.Throws<Config.ConfigContentError>(() => Config.parseJson("{\"a\": ", "bad"));
  }
}
