/*
 * The rest of LorvarelAdsImpl: hiding the banners.
 */
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

public partial class LorvarelAdsImpl {
  public void hideBanner() {
    bannerFns.Values.each(b => b.hide());
    lastBannerNetwork = F.none<AdNetwork>();
  }
}
