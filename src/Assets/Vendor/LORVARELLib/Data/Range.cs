/*
 * An inclusive range of ints, set in the inspector.
 */
using System;

namespace com.beltelor.LORVARELLib.Data {
  [Serializable]
  public struct Range {
    public int from, to;

    public Range(int from, int to) { this.from = from; this.to = to; }

    /// A random int in [from, to].
    public int random => UnityEngine.Random.Range(from, to + 1);
  }
}
