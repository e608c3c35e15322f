/*
 * The networks of one ad kind with their weights, from configuration:
 *   "services": {"networks": [{"name": "admob", "weight": 3}, {"name": "chartboost", "weight": 1}]}
 * They form a rotation where each network comes up as often as its weight, spread out (smooth
 * weighted round robin); a request walks it from where the last one stopped, starting at a random
 * place. A network with weight 0 is off.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.ObroVia.AdNetworks;

namespace com.beltelor.ObroVia.Config {
  public class AdNetworkEmitter {
    public readonly string kind;
    readonly AdNetwork[] rotation;
    public readonly StartIndex startIndex;

    /// One walk around the rotation: the sum of the weights.
    public int totalCount => rotation.Length;

    public AdNetworkEmitter(string kind, IList<Tpl<AdNetwork, int>> weights, int start) {
      this.kind = kind;
      var on = weights.Where(t => t._2 > 0).ToArray();
      var total = on.Sum(t => t._2);
      var current = new int[on.Length];
      rotation = new AdNetwork[total];
      for (var step = 0; step < total; step++) {
        var best = 0;
        for (var i = 0; i < on.Length; i++) {
          current[i] += on[i]._2;
          if (current[i] > current[best]) best = i;
        }
        current[best] -= total;
        rotation[step] = on[best]._1;
      }
      startIndex = new StartIndex(total == 0 ? 0 : start % total);
    }

    public static AdNetworkEmitter apply(IConfig services, string kind) {
      var weights = services.getSubConfigList("networks").Select(c =>
        F.t(AdNetworkNames.map[c.getString("name")], c.getInt("weight"))
      ).ToList();
      return new AdNetworkEmitter(kind, weights, UnityEngine.Random.Range(0, int.MaxValue));
    }

    public bool networkEnabled(AdNetwork network) => rotation.Contains(network);

    public struct StartIndex {
      public readonly int index;
      public StartIndex(int index) { this.index = index; }

      /// Endless: the rotation over and over, from this index.
      public IEnumerator<AdNetwork> GetEnumerator(AdNetworkEmitter emitter) {
        if (emitter.rotation.Length == 0) yield break;
        for (var i = index; ; i = (i + 1) % emitter.rotation.Length) yield return emitter.rotation[i];
      }
    }

    public override string ToString() =>
      $"AdNetworkEmitter[{kind}: {string.Join(", ", rotation)}, start: {startIndex.index}]";
  }
}
