/*
 * Constructors for the functional types: options, eithers, tuples, lazy values, tries, and small
 * collection helpers.
 */
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public static class F {
    public static readonly Unit unit = Unit._;

    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> none<A>() => Option<A>.None;
    /// None for null.
    public static Option<A> opt<A>(A a) => a == null ? Option<A>.None : new Option<A>(a);

    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) => new Tpl<A, B, C>(a, b, c);
    public static Tpl<A, B, C, D> t<A, B, C, D>(A a, B b, C c, D d) => new Tpl<A, B, C, D>(a, b, c, d);

    public static Either<A, B> left<A, B>(A a) => new Either<A, B>(a);
    public static Either<A, B> right<A, B>(B b) => new Either<A, B>(b);

    /// Throws in expression position, typed as the value the expression needs.
    public static A throws<A>(Exception ex) { throw ex; }

    /// <summary>
    /// create is called once for each index, 0 to size - 1, in order; a size of 0 gives an empty
    /// array and never calls create.
    /// </summary>
    public static A[] arrayFill<A>(int size, Fn<int, A> create) {
      var arr = new A[size];
      for (var i = 0; i < size; i++) arr[i] = create(i);
      return arr;
    }

    /// <summary>
    /// The params array itself is returned, so passing an existing array returns that same array,
    /// not a copy.
    /// </summary>
    public static A[] arr<A>(params A[] args) => args;
    /// <summary>
    /// Unlike arr, this copies the arguments into a new list.
    /// </summary>
    public static List<A> list<A>(params A[] args) => new List<A>(args);
    public static List<A> emptyList<A>(int capacity = 0) => new List<A>(capacity);

    /// <summary>
    /// If first throws, second does not run.
    /// </summary>
    public static Act andThen(Act first, Act second) => () => { first(); second(); };

    public static Lazy<A> lazy<A>(Fn<A> create) => new Lazy<A>(create);

    /// <summary>
    /// Any exception from action becomes an error Try instead of propagating; success carries unit.
    /// </summary>
    public static Try<Unit> doTry(Act action) {
      try { action(); return new Try<Unit>(unit); }
      catch (Exception e) { return new Try<Unit>(e); }
    }
  }

  public struct Unit {
    public static readonly Unit _ = new Unit();
    public override string ToString() => "()";
  }

  /// Computes its value on first access and keeps it.
  public class Lazy<A> {
    /// <summary>
    /// A non-null create means not yet computed. If create throws, it stays set and the next get
    /// calls it again; a null or default result is still kept.
    /// </summary>
    Fn<A> create;
    A value;

    public Lazy(Fn<A> create) { this.create = create; }

    public A get { get {
      if (create != null) { value = create(); create = null; }
      return value;
    } }

    /// Same as get, usable as a statement.
    public A getM() => get;
  }

  /// Runs a function on its first call only; later calls return the first result.
  public class Once<A, B> {
    /// <summary>
    /// Same pattern as Lazy: fn is cleared after a successful call. Later calls ignore their
    /// argument, so run(1) then run(2) both return fn(1).
    /// </summary>
    Fn<A, B> fn;
    B result;

    public Once(Fn<A, B> fn) { this.fn = fn; }

    public B run(A a) {
      if (fn != null) { result = fn(a); fn = null; }
      return result;
    }
  }

  public static class Once {
    /// <summary>
    /// from&lt;A&gt;() fixes the input type so that to(fn) can infer B from fn.
    /// </summary>
    public static Builder<A> from<A>() => new Builder<A>();

    public struct Builder<A> {
      public Once<A, B> to<B>(Fn<A, B> fn) => new Once<A, B>(fn);
    }
  }

  /// <summary>
  /// A default(Try) has a null ex, so it counts as a success holding default(A).
  /// </summary>
  public struct Try<A> {
    readonly A value;
    readonly Exception ex;

    public Try(A value) { this.value = value; ex = null; }
    /// <summary>
    /// A null exception is replaced with an ArgumentNullException so that this Try still reads as
    /// an error.
    /// </summary>
    public Try(Exception ex) { value = default(A); this.ex = ex ?? new ArgumentNullException(nameof(ex)); }

    public bool isError => ex != null;
    public Option<A> toOption => isError ? F.none<A>() : F.some(value);
    public Option<Exception> exception => isError ? F.some(ex) : F.none<Exception>();

    public void voidFold(Act<A> onValue, Act<Exception> onException) {
      if (isError) onException(ex); else onValue(value);
    }

    public override string ToString() => isError ? $"Error({ex})" : $"Success({value})";
  }

  public struct Tpl<A, B> {
    public readonly A _1; public readonly B _2;
    public Tpl(A a, B b) { _1 = a; _2 = b; }
    /// <summary>
    /// ua passes the components to f as separate arguments, in order.
    /// </summary>
    public R ua<R>(Fn<A, B, R> f) => f(_1, _2);
    public void ua(Act<A, B> f) => f(_1, _2);
    public override string ToString() => $"({_1},{_2})";
  }

  public struct Tpl<A, B, C> {
    public readonly A _1; public readonly B _2; public readonly C _3;
    public Tpl(A a, B b, C c) { _1 = a; _2 = b; _3 = c; }
    public R ua<R>(Fn<A, B, C, R> f) => f(_1, _2, _3);
    public void ua(Act<A, B, C> f) => f(_1, _2, _3);
    public override string ToString() => $"({_1},{_2},{_3})";
  }

  public struct Tpl<A, B, C, D> {
    public readonly A _1; public readonly B _2; public readonly C _3; public readonly D _4;
    public Tpl(A a, B b, C c, D d) { _1 = a; _2 = b; _3 = c; _4 = d; }
    public override string ToString() => $"({_1},{_2},{_3},{_4})";
  }
}
