/*
 * A/B tests from configuration: {"variants": [{"name": "a", "weight": 1}, ...]}. A client is put in
 * one variant by weight, the same one on every start (from a hash of the test name and client id).
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Configuration;

namespace com.beltelor.LORVARELLib.ABTest {
  public struct ABTestVariant {
    public readonly string name;
    public readonly int weight;

    public ABTestVariant(string name, int weight) {
      this.name = name;
      this.weight = weight;
    }

    public override string ToString() => $"ABTestVariant[{name}, weight: {weight}]";
  }

  public class ABTest {
    public readonly string name;
    public readonly IList<ABTestVariant> variants;

    public ABTest(string name, IList<ABTestVariant> variants) {
      this.name = name;
      this.variants = variants;
    }

    public static ABTest fromConfig(string name, IConfig cfg) {
      var variants = cfg.getSubConfigList("variants")
        .Select(v => new ABTestVariant(v.getString("name"), v.getInt("weight"))).ToList();
      if (variants.Count == 0 || variants.Any(v => v.weight <= 0))
        throw new Config.ConfigContentError($"A/B test '{name}' needs variants with positive weights: {cfg}");
      return new ABTest(name, variants);
    }

    public ABTestVariant getAssignedVariant(string clientId) {
      uint hash = 2166136261; // FNV-1a
      foreach (var c in name + "|" + clientId) hash = (hash ^ c) * 16777619;
      var point = (int) (hash % (uint) variants.Sum(v => v.weight));
      foreach (var v in variants) {
        if (point < v.weight) return v;
        point -= v.weight;
      }
      return variants[variants.Count - 1];
    }
  }
}
