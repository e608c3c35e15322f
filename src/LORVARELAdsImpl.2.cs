/*
 * The rest of LorvarelAdsImpl: hiding the banner that was shown last.
 */
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

public partial class LorvarelAdsImpl {
  public void hideBanner() {
    lastBannerNetwork.each(n => bannerFns.get(n).each(b => b.hide()));
    lastBannerNetwork = F.none<AdNetwork>();
  }
}
