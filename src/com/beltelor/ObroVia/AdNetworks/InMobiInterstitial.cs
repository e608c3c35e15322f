/*
 * Builds a StandardInterstitial around a Java interstitial made by the bridge's static
 * createInterstitial, given the placement id and the listener proxy that receives its callbacks.
 */
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Android;

namespace com.beltelor.ObroVia.AdNetworks {
  public class InMobiInterstitial : StandardInterstitial {
    public InMobiInterstitial(long placementId, InMobiAdListener listener) : base(
      Droid.csjo(InMobiBridge.klass, "createInterstitial", placementId, listener)
    ) {}
  }
}
