/*
 * Builds a StandardBanner around a Java banner made by the bridge's static createBanner, passing
 * placement id, position, width, height, refresh interval and the listener proxy in that order.
 */
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Data;

namespace com.beltelor.ObroVia.AdNetworks {
  public class InMobiBanner : StandardBanner {
    public InMobiBanner(
      long placementId, bool isTopBanner, Size size, int refreshInterval, InMobiAdListener listener
    ) : base(Droid.csjo(InMobiBridge.klass, "createBanner", placementId, isTopBanner, size.width, size.height, refreshInterval, listener)) {}
  }
}
