/*
 * Pairs a named A/B test with the variant assigned to the current analytics client id. When
 * analytics is enabled, it reports views and named actions for that variant as analytics events.
 */
using com.beltelor.LORVARELLib.ABTest;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.ObroVia.Extensions {
  class ABTestWithGA {
    readonly string name;
    public readonly ABTestVariant variant;
    readonly bool useAnalytics;

    /// <summary>
    /// Reads "analytics-name" and "use-analytics" from cfg, falling back to the test name and true.
    /// For example, name "shop" with no overrides sends events under the category "AB shop".
    /// </summary>
    public static ABTestWithGA a(string name, IConfig cfg) {
      return new ABTestWithGA(
        cfg.optString("analytics-name").getOrElse(name),
        ABTest.fromConfig(name, cfg).getAssignedVariant(ObroVia.analyticsClientId),
        cfg.optBool("use-analytics").getOrElse(true)
      );
    }

    public ABTestWithGA(string name, ABTestVariant variant, bool useAnalytics) {
      this.name = name;
      this.variant = variant;
      this.useAnalytics = useAnalytics;
    }

    public void registerView() {
      if (useAnalytics)
        ObroVia.instance.analytics.Event(
          "AB " + name, variant.name, "AB View"
        );
    }

    public void registerAcion(string action) {
      if (useAnalytics)
        ObroVia.instance.analytics.Event(
          "AB " + name, variant.name, action
        );
    }
  }
}
