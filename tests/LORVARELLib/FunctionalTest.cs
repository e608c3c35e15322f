using System;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Xunit;

public class FunctionalTest {
  [Fact]
  public void optionTakesTheBranchOfItsState() {
    var some = F.some(2);
    var none = F.none<int>();
    Assert.Equal(Option<int>.None, F.opt<string>(null).map(s => s.Length));
    Assert.Equal(F.some(3), some.map(a => a + 1));
    Assert.Equal(none, none.map(a => a + 1));
    Assert.Equal(none, some.flatMap(a => F.none<int>()));
    Assert.Equal(none, some.filter(a => a > 2));
    Assert.Equal("2", some.fold("empty", a => a.ToString()));
    Assert.Equal("empty", none.fold(() => "empty", a => a.ToString()));
    Assert.Equal(5, none.getOrElse(5));
    Assert.Throws<InvalidOperationException>(() => none.get);
    var ran = "";
    none.voidFold(() => ran += "empty", a => ran += a);
    some.voidFold(() => ran += "empty", a => ran += a);
    Assert.Equal("empty2", ran);
    Assert.Equal(F.some(1), true.opt(1));
    Assert.Equal(none, false.opt(() => 1));
  }

  [Fact]
  public void eitherTakesTheBranchOfItsSideAndRightMapsStopAtALeft() {
    Either<string, int> left = F.left<string, int>("err"), right = 3.right().l<string>();
    Assert.Equal("err", left.fold(l => l, r => "right"));
    Assert.Equal(F.some("err"), left.leftValue);
    Assert.Equal(F.none<int>(), left.rightValue);
    Assert.Equal(F.some(4), right.mapRight(a => a + 1).rightValue);
    Assert.Equal(F.some("err"), left.flatMapRight(a => F.right<string, int>(a)).leftValue);
    Assert.True("x".parseInt().isLeft);
    Assert.Equal(F.some(42L), "42".parseLong().rightValue);
  }
}
