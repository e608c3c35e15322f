/*
 * A value of one of two types: left (by convention the error side) or right.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>
  /// Only one of the two fields is meaningful, chosen by isLeft; the other holds its type's
  /// default. A default(Either) has isLeft false, so it reads as Right(default(B)).
  /// </summary>
  public struct Either<A, B> {
    readonly A _left;
    readonly B _right;
    public readonly bool isLeft;

    public Either(A left) { _left = left; _right = default(B); isLeft = true; }
    public Either(B right) { _left = default(A); _right = right; isLeft = false; }

    public Option<A> leftValue => isLeft ? F.some(_left) : F.none<A>();
    public Option<B> rightValue => isLeft ? F.none<B>() : F.some(_right);

    public C fold<C>(Fn<A, C> onLeft, Fn<B, C> onRight) => isLeft ? onLeft(_left) : onRight(_right);

    public void voidFold(Act<A> onLeft, Act<B> onRight) {
      if (isLeft) onLeft(_left); else onRight(_right);
    }

    public Either<C, D> map<C, D>(Fn<A, C> onLeft, Fn<B, D> onRight) =>
      isLeft ? new Either<C, D>(onLeft(_left)) : new Either<C, D>(onRight(_right));

    /// <summary>
    /// The left is rebuilt rather than returned so that its right type can change from B to C.
    /// </summary>
    public Either<A, C> mapRight<C>(Fn<B, C> f) => isLeft ? new Either<A, C>(_left) : new Either<A, C>(f(_right));
    /// <summary>
    /// A left passes through without calling f; f may itself return a left, which ends the chain
    /// there.
    /// </summary>
    public Either<A, C> flatMapRight<C>(Fn<B, Either<A, C>> f) => isLeft ? new Either<A, C>(_left) : f(_right);

    public override string ToString() => isLeft ? $"Left({_left})" : $"Right({_right})";
  }

  /// `a.left().r<B>()` and `b.right().l<A>()` build an Either, naming only the missing type.
  public static class EitherExts {
    /// <summary>
    /// For example, "bad".left().r&lt;int&gt;() gives an Either&lt;string, int&gt; that is
    /// Left(bad), and 5.right().l&lt;string&gt;() gives Right(5).
    /// </summary>
    public static LeftBuilder<A> left<A>(this A a) => new LeftBuilder<A>(a);
    public static RightBuilder<B> right<B>(this B b) => new RightBuilder<B>(b);

    public struct LeftBuilder<A> {
      readonly A a;
      public LeftBuilder(A a) { this.a = a; }
      public Either<A, B> r<B>() => new Either<A, B>(a);
    }

    public struct RightBuilder<B> {
      readonly B b;
      public RightBuilder(B b) { this.b = b; }
      public Either<A, B> l<A>() => new Either<A, B>(b);
    }
  }
}
