/*
 * A one-to-one map that can be looked up from either side.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Collection {
  public class BiMap<A, B> : IEnumerable<KeyValuePair<A, B>> {
    readonly Dictionary<A, B> aToB = new Dictionary<A, B>();
    readonly Dictionary<B, A> bToA = new Dictionary<B, A>();

    /// <summary>
    /// Checks both sides before adding to either, so a duplicate on one side throws and leaves both
    /// dictionaries unchanged, still mirror images of each other.
    /// </summary>
    public void Add(A a, B b) {
      if (aToB.ContainsKey(a) || bToA.ContainsKey(b))
        throw new ArgumentException($"BiMap already has {a} or {b}");
      aToB.Add(a, b);
      bToA.Add(b, a);
    }

    /// <summary>
    /// A key missing from either side throws KeyNotFoundException from the dictionary indexer.
    /// </summary>
    public B this[A a] => aToB[a];
    public A this[B b] => bToA[b];

    /// <summary>
    /// Pairs come in the order of the A-to-B dictionary.
    /// </summary>
    public IEnumerator<KeyValuePair<A, B>> GetEnumerator() => aToB.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
