using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Xunit;

public class ReactiveTest {
  [Fact]
  public void rxRefNotifiesCurrentValueAndChangesUntilUnsubscribed() {
    var rx = RxRef.a(1);
    var seen = new List<int>();
    var sub = rx.subscribe(seen.Add);
    rx.value = 1;
    rx.value = 2;
    sub.unsubscribe();
    rx.value = 3;
    Assert.Equal(new[] { 1, 2 }, seen);
  }

  [Fact]
  public void derivedValuesFollowTheirSources() {
    var a = RxRef.a(1);
    var b = RxRef.a("x");
    var mapped = a.map(v => v * 10);
    var zipped = a.zip(b);
    var changes = new List<Tpl<int, int>>();
    a.changes().subscribe(changes.Add);
    a.value = 2;
    b.value = "y";
    Assert.Equal(20, mapped.value);
    Assert.Equal(F.t(2, "y"), zipped.value);
    Assert.Equal(new[] { F.t(1, 2) }, changes);
    var anyTrue = RxVal.anyOf(new IRxVal<bool>[] { RxRef.a(false), a.map(v => v > 2) }, true);
    Assert.False(anyTrue.value);
    a.value = 3;
    Assert.True(anyTrue.value);
  }

  [Fact]
  public void subjectsPushToFilteredJoinedAndFutureSubscribers() {
    var s1 = new Subject<int>();
    var s2 = new Subject<int>();
    var seen = new List<int>();
    s1.join(s2).filter(v => v % 2 == 0).subscribe(seen.Add);
    var first = s2.toFuture();
    s1.push(2); s2.push(4); s2.push(5); s1.push(3);
    Assert.Equal(new[] { 2, 4 }, seen);
    Assert.Equal(F.some(4), first.pureValue);
  }
}
