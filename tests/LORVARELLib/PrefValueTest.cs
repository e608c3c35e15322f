using System;
using System.IO;
using com.beltelor.LORVARELLib.Data;
using Xunit;

public class PrefValueTest {
  static PrefValueTest() {
    if (Environment.GetEnvironmentVariable("GAME_PREFS_FILE") == null)
      Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid()}.txt"));
  }

  [Fact]
  public void valuesRoundTripThroughPlayerPrefs() {
    var key = "test-" + Guid.NewGuid();
    Assert.True(PrefValue.boolean(key, true).read);
    PrefValue.boolean(key, true).write(false);
    Assert.False(PrefValue.boolean(key, true).read);
    var rx = PrefValue.Val.integer(key + "i", 1).toRxRef();
    rx.value = 7;
    Assert.Equal(7, PrefValue.Val.integer(key + "i", 1).read);
    PrefValue.Val.str(key + "s", "").write("a\tb");
    Assert.Equal("a\tb", PrefValue.Val.str(key + "s", "").read);
  }
}
