using Assets.Code.Models;
using Xunit;

public class StarsTest {
  [Fact]
  public void aStarGotNowWinsOverOneGotBefore() {
    Assert.Equal(AdvancedLevelResult.StarState.GOT_NOW, AdvancedLevelResult.calcStarState(true, true));
    Assert.Equal(AdvancedLevelResult.StarState.GOT_BEFORE, AdvancedLevelResult.calcStarState(true, false));
    Assert.Equal(AdvancedLevelResult.StarState.NEVER_GOT, AdvancedLevelResult.calcStarState(false, false));
  }
}
