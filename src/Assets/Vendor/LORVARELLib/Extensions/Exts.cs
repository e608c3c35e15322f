/*
 * Extension methods on values, strings, collections and arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class AnyExts {
    /// Runs f on the value and returns the value.
    public static A tap<A>(this A a, Act<A> f) { f(a); return a; }
    /// Applies f to the value, so that a value can be transformed in expression position.
    public static B mapVal<A, B>(this A a, Fn<A, B> f) => f(a);
    /// A sequence of the value alone.
    public static IEnumerable<A> Yield<A>(this A a) { yield return a; }
  }

  public static class StringFormatExts {
    /// string.Format with this format.
    public static string F(this string format, params object[] args) => string.Format(format, args);
  }

  public static class StringExts {
    /// At most maxLength first characters.
    public static string trimTo(this string s, int maxLength) =>
      s.Length <= maxLength ? s : s.Substring(0, maxLength);

    public static Either<string, int> parseInt(this string s) =>
      int.TryParse(s, out var i) ? F.right<string, int>(i) : F.left<string, int>($"Can't parse '{s}' as int");

    public static Either<string, long> parseLong(this string s) =>
      long.TryParse(s, out var l) ? F.right<string, long>(l) : F.left<string, long>($"Can't parse '{s}' as long");
  }

  public static class IEnumerableExts {
    public static void each<A>(this IEnumerable<A> enumerable, Action<A> f) {
      foreach (var a in enumerable) f(a);
    }

    /// The values f gives some for.
    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> enumerable, Fn<A, Option<B>> f) {
      foreach (var a in enumerable) {
        var b = f(a);
        if (b.isDefined) yield return b.get;
      }
    }

    public static Option<A> find<A>(this IEnumerable<A> enumerable, Fn<A, bool> predicate) {
      foreach (var a in enumerable) if (predicate(a)) return F.some(a);
      return F.none<A>();
    }

    public static string mkString<A>(
      this IEnumerable<A> enumerable, string separator, string start = null, string end = null
    ) {
      var sb = new StringBuilder(start);
      var first = true;
      foreach (var a in enumerable) {
        if (!first) sb.Append(separator);
        first = false;
        sb.Append(a);
      }
      return sb.Append(end).ToString();
    }

    /// [a, b, c], or one element a line when newlines is set; nested collections are shown too.
    public static string asString(this IEnumerable enumerable, bool newlines = false) {
      var items = enumerable.Cast<object>().Select(a =>
        a is IEnumerable e && !(a is string) ? e.asString(newlines) : (a?.ToString() ?? "null")
      );
      return newlines ? items.mkString(",\n  ", "[\n  ", "\n]") : items.mkString(", ", "[", "]");
    }
  }

  public static class DictionaryExts {
    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) =>
      dict.TryGetValue(key, out var v) ? F.some(v) : F.none<V>();
  }

  public static class ArrayExts {
    public static Option<A> get<A>(this A[] arr, int index) =>
      index >= 0 && index < arr.Length ? F.some(arr[index]) : F.none<A>();

    /// A new array with a added at the end.
    public static A[] addOne<A>(this A[] arr, A a) {
      var result = new A[arr.Length + 1];
      arr.CopyTo(result, 0);
      result[arr.Length] = a;
      return result;
    }
  }
}
