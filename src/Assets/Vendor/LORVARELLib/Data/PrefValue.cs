/*
 * Typed values kept in PlayerPrefs under a key, with a default for a missing key. Booleans are
 * kept as ints 0/1. Every write is saved at once.
 */
using System;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  public static class PrefValue {
    public static Val<bool> boolean(string key, bool defaultValue) => Val.boolean(key, defaultValue);
    public static Val<float> flt(string key, float defaultValue) => Val.flt(key, defaultValue);

    public class Val<A> {
      public readonly string key;
      readonly A defaultValue;
      readonly Fn<string, A, A> get;
      readonly Act<string, A> set;

      public Val(string key, A defaultValue, Fn<string, A, A> get, Act<string, A> set) {
        this.key = key;
        this.defaultValue = defaultValue;
        this.get = get;
        this.set = set;
      }

      public A read => get(key, defaultValue);

      public void write(A value) {
        set(key, value);
        PlayerPrefs.Save();
      }

      /// A reactive reference starting at the stored value; its changes are written back.
      public RxRef<A> toRxRef() {
        var rx = new RxRef<A>(read);
        rx.changes().subscribe(t => write(t._2));
        return rx;
      }

      public override string ToString() => $"PrefValue({key}={read})";
    }

    public static class Val {
      public static Val<int> integer(string key, int defaultValue) =>
        new Val<int>(key, defaultValue, PlayerPrefs.GetInt, PlayerPrefs.SetInt);
      public static Val<float> flt(string key, float defaultValue) =>
        new Val<float>(key, defaultValue, PlayerPrefs.GetFloat, PlayerPrefs.SetFloat);
      public static Val<string> str(string key, string defaultValue) =>
        new Val<string>(key, defaultValue, PlayerPrefs.GetString, PlayerPrefs.SetString);
      public static Val<bool> boolean(string key, bool defaultValue) =>
        new Val<bool>(
          key, defaultValue,
          (k, d) => PlayerPrefs.GetInt(k, d ? 1 : 0) != 0,
          (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0)
        );
    }
  }
}
