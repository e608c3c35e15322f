/*
 * An optional value: either some value or none.
 */
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public struct Option<A> : IEquatable<Option<A>> {
    public static Option<A> None => new Option<A>();

    readonly A value;
    public readonly bool isSome;

    public Option(A value) { this.value = value; isSome = true; }

    /// None of the same type.
    public Option<A> none => None;
    public bool isDefined => isSome;
    public bool isEmpty => !isSome;

    public A get { get {
      if (isSome) return value;
      throw new InvalidOperationException($"#get on None of {typeof(A)}");
    } }

    public A getOrElse(A orElse) => isSome ? value : orElse;
    public A getOrElse(Fn<A> orElse) => isSome ? value : orElse();
    public A getOrNull() => isSome ? value : default(A);
    public Option<A> orElse(Option<A> other) => isSome ? this : other;

    public Option<B> map<B>(Fn<A, B> f) => isSome ? new Option<B>(f(value)) : Option<B>.None;
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) => isSome ? f(value) : Option<B>.None;
    public Option<A> filter(Fn<A, bool> predicate) => isSome && predicate(value) ? this : None;

    public B fold<B>(Fn<B> ifEmpty, Fn<A, B> ifSome) => isSome ? ifSome(value) : ifEmpty();
    public B fold<B>(B ifEmpty, Fn<A, B> ifSome) => isSome ? ifSome(value) : ifEmpty;

    public void voidFold(Action ifEmpty, Action<A> ifSome) {
      if (isSome) ifSome(value); else ifEmpty();
    }

    public void each(Act<A> f) { if (isSome) f(value); }

    /// Runs f on the value and returns this option.
    public Option<A> tap(Act<A> f) { each(f); return this; }

    public IEnumerable<A> asEnum() {
      if (isSome) yield return value;
    }

    public bool Equals(Option<A> other) =>
      isSome == other.isSome && (!isSome || EqualityComparer<A>.Default.Equals(value, other.value));
    public override bool Equals(object obj) => obj is Option<A> o && Equals(o);
    public override int GetHashCode() => isSome ? EqualityComparer<A>.Default.GetHashCode(value) + 1 : 0;

    public override string ToString() => isSome ? $"Some({value})" : "None";
  }

  public static class OptionExts {
    public static Option<A> some<A>(this A a) => new Option<A>(a);
    /// None for null.
    public static Option<A> opt<A>(this A a) => F.opt(a);
    public static Option<A> flatten<A>(this Option<Option<A>> opt) => opt.isSome ? opt.get : Option<A>.None;
  }

  public static class BoolExts {
    public static Option<A> opt<A>(this bool condition, A a) => condition ? new Option<A>(a) : Option<A>.None;
    public static Option<A> opt<A>(this bool condition, Fn<A> a) => condition ? new Option<A>(a()) : Option<A>.None;
  }
}
