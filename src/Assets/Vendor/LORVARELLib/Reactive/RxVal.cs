/*
 * Reactive values: an IRxVal has a current value and notifies its subscribers when the value
 * changes (to a value not equal to the old one). Subscribing calls the subscriber at once with the
 * current value. An IRxRef can also be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface IRxVal<A> : IObservable<A> {
    A value { get; }
    new IRxVal<B> map<B>(Fn<A, B> f);
    IRxVal<Tpl<A, B>> zip<B>(IRxVal<B> other);
    IRxVal<Tpl<A, B, C>> zip<B, C>(IRxVal<B> other1, IRxVal<C> other2);
    /// (old value, new value) on each change.
    IObservable<Tpl<A, A>> changes();
    /// A read-only view.
    IRxVal<A> toVal();
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public class RxRef<A> : Observable<A>, IRxRef<A> {
    A _value;

    public RxRef(A initial) { _value = initial; }

    public A value {
      get { return _value; }
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        submit(value);
      }
    }

    public override ISubscription subscribe(Act<A> onEvent) {
      var s = base.subscribe(onEvent);
      onEvent(_value);
      return s;
    }

    public new IRxVal<B> map<B>(Fn<A, B> f) {
      RxRef<B> mapped = null;
      subscribe(a => {
        if (mapped == null) mapped = new RxRef<B>(f(a));
        else mapped.value = f(a);
      });
      return mapped;
    }

    public IRxVal<Tpl<A, B>> zip<B>(IRxVal<B> other) {
      var rx = new RxRef<Tpl<A, B>>(F.t(value, other.value));
      Act update = () => rx.value = F.t(value, other.value);
      subscribe(_ => update());
      other.subscribe(_ => update());
      return rx;
    }

    public IRxVal<Tpl<A, B, C>> zip<B, C>(IRxVal<B> other1, IRxVal<C> other2) {
      var rx = new RxRef<Tpl<A, B, C>>(F.t(value, other1.value, other2.value));
      Act update = () => rx.value = F.t(value, other1.value, other2.value);
      subscribe(_ => update());
      other1.subscribe(_ => update());
      other2.subscribe(_ => update());
      return rx;
    }

    public IObservable<Tpl<A, A>> changes() {
      var s = new Subject<Tpl<A, A>>();
      var first = true;
      var prev = default(A);
      subscribe(a => {
        var old = prev;
        prev = a;
        if (first) first = false;
        else s.push(F.t(old, a));
      });
      return s;
    }

    public IRxVal<A> toVal() => this;

    public override string ToString() => $"RxRef({_value})";
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A initial) => new RxRef<A>(initial);
  }

  public static class RxVal {
    /// Whether any of the values is `initial` (false for no values).
    public static IRxVal<bool> anyOf(this IEnumerable<IRxVal<bool>> vals, bool initial) {
      var arr = vals.ToArray();
      var rx = new RxRef<bool>(false);
      foreach (var v in arr) v.subscribe(_ => rx.value = arr.Any(a => a.value == initial));
      return rx;
    }

    /// whileNotCompleted until the future completes, then the values of its result.
    public static IRxVal<A> extractFuture<A>(Future<IRxVal<A>> future, A whileNotCompleted) {
      var rx = new RxRef<A>(whileNotCompleted);
      future.onSuccess(val => val.subscribe(a => rx.value = a));
      return rx;
    }

    /// None until the future succeeds, then its value.
    public static IRxVal<Option<A>> toRxVal<A>(this Future<A> future) {
      var rx = new RxRef<Option<A>>(F.none<A>());
      future.onSuccess(a => rx.value = F.some(a));
      return rx;
    }
  }
}
