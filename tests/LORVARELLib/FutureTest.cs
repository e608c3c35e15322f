using System;
using System.Threading;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using Assets.Vendor.LORVARELLib.Concurrent;
using Xunit;

public class FutureTest {
  [Fact]
  public void completesOnceAndRunsCallbacksBeforeAndAfterCompletion() {
    var f = new FutureImpl<int>();
    int before = 0, after = 0;
    f.onSuccess(a => before = a);
    Assert.True(f.value.isEmpty);
    f.completeSuccess(1);
    f.onSuccess(a => after = a);
    Assert.Equal((1, 1), (before, after));
    Assert.False(f.tryCompleteSuccess(2));
    Assert.Throws<IllegalStateException>(() => f.completeError(new Exception()));
    Assert.Equal(F.some(1), f.pureValue);
  }

  [Fact]
  public void mapsFlatMapsAndRecovers() {
    var p = new FutureImpl<int>();
    var mapped = p.map(a => a * 2).flatMap(a => Future.successful(a + 1));
    var failed = p.map<int, int>(a => throw new ArgumentException("bad"));
    var recovered = failed.recover(e => F.some(-1));
    Assert.True(mapped.value.isEmpty);
    p.completeSuccess(5);
    Assert.Equal(F.some(11), mapped.pureValue);
    Assert.IsType<ArgumentException>(failed.pureError.get);
    Assert.Equal(F.some(-1), recovered.pureValue);
    var error = Future.failed<int>(new Exception("x"));
    Assert.True(error.map(a => a + 1).pureError.isDefined);
    Assert.Equal(F.some(7), error.recover(e => F.some(Future.successful(7))).pureValue);
  }

  [Fact]
  public void firstOfSuccessfulSkipsFailuresAndFailsWhenAllFail() {
    var a = new FutureImpl<int>();
    var b = new FutureImpl<int>();
    var first = Future.firstOfSuccessful(new Future<int>[] { a, b });
    a.completeError(new Exception("a"));
    Assert.True(first.value.isEmpty);
    b.completeSuccess(2);
    Assert.Equal(F.some(2), first.pureValue);
    var none = Future.firstOfSuccessful(new[] { Future.failed<int>(new Exception("last")) });
    Assert.Equal("last", none.pureError.get.Message);
  }

  [Fact]
  public void completesFromAnotherThread() {
    var f = new FutureImpl<int>();
    var done = new ManualResetEventSlim();
    f.onSuccess(_ => done.Set());
    new Thread(() => f.completeSuccess(3)).Start();
    Assert.True(done.Wait(5000));
    Assert.Equal(F.some(3), f.pureValue);
  }

  // Answers on a thread of its own, or keeps the callback to answer late.
  class Executor : OtherThreadExecutor<int> {
    public int answer;
    public Act<int> late;
    public void execute(Act<int> onSuccess, Act<Exception> onError) {
      if (answer > 0) new Thread(() => onSuccess(answer)).Start(); else late = onSuccess;
    }
  }

  [Fact]
  public void aSyncOpReturnsTheAnswerAndTimesOutWithoutOneEvenAfterALateAnswer() {
    var executor = new Executor { answer = 4 };
    var op = new SyncOtherThreadOp<int>(executor, 100);
    Assert.Equal(4, op.execute());
    executor.answer = 0;
    Assert.Throws<TimeoutException>(() => op.execute());
    executor.late(5);
    Assert.Throws<TimeoutException>(() => op.execute());
  }
}
