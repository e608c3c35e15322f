/*
 * Matching a value by its runtime type: value.match().returning<R>().when<T>(f)...getOrElse(f).
 * The first `when` whose type the value has gives the result.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional.Matching {
  public static class MatchExts {
    public static Matcher<A> match<A>(this A value) => new Matcher<A>(value);
  }

  public struct Matcher<A> {
    readonly A value;
    public Matcher(A value) { this.value = value; }
    public ReturningMatcher<A, R> returning<R>() => new ReturningMatcher<A, R>(value, F.none<R>());
  }

  public struct ReturningMatcher<A, R> {
    readonly A value;
    readonly Option<R> result;

    public ReturningMatcher(A value, Option<R> result) { this.value = value; this.result = result; }

    public ReturningMatcher<A, R> when<T>(Fn<T, R> f) =>
      result.isEmpty && value is T t ? new ReturningMatcher<A, R>(value, F.some(f(t))) : this;

    public R getOrElse(Fn<R> f) => result.getOrElse(f);
  }
}
