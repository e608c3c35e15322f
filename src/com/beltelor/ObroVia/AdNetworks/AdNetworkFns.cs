using System;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  public class BannerFns {
    public readonly ShowBannerFn show;
    public readonly HideBannerFn hide;

    public BannerFns(AdNetwork network, ShowBannerFn show, HideBannerFn hide) {
      this.show = () => {
        try { return show(); }
        catch (Exception e) {
          Log.error($"Error while showing {network} banner", e);
          return false;
        }
      };
      this.hide = () => {
        try { hide(); }
        catch (Exception e) {
          Log.error($"Error while hiding {network} banner", e);
        }
      };
    }
  }

  public class InterstitialFns {
    /** Immutable. */
    public readonly AdNetwork network;
    public readonly RefreshInterstitialFn refresh;
    /** False if does not have interstitials. */
    public readonly ShowInterstitialFn show;
    
    public InterstitialFns(
      AdNetwork network, RefreshInterstitialFn refresh, ShowInterstitialFn show
    ) {
      this.network = network;
      this.refresh = () => {
        try { refresh(); }
        catch (Exception e) {
          Log.error($"Error while refreshing {network} interstitials", e);
        }
      };
      this.show = () => {
        try { return show(); }
        catch (Exception e) {
          Log.error($"Error while showing {network} interstitial", e);
          return Future.successful(false);
        }
      };
    }
  }

  public class IncentivizedFns {
    public readonly AdNetwork network;
    /** Show an incentivized ad video. Started only if hasAd is true when this is called.
     * Time in future is time, when its safe to try to start another video or show something
     * else (e.g. show a popup). */
    public readonly ShowIncentivizedFn show;
    /** True if we have an ad. Can be updated dynamically with each frame. */
    public readonly IRxVal<bool> hasAd;

    internal IncentivizedFns(
      AdNetwork network, IRxVal<bool> hasAd, InternalShowIncentivizedFn show
    ) {
      this.network = network;
      this.hasAd = hasAd;
      this.show = () => {
        try { return hasAd.value.opt(() => show()); }
        catch (Exception e) {
          Log.error($"Error while showing {network} incentivized", e);
          return F.none<Future<bool>>();
        }
      };
    }
  }

  public class SdkHandledOfferwallFns {
    public readonly AdNetwork network;
    /** Enables banner expansion to offerwall. Does not actually show the offerwall. */
    public readonly Act enable;
    /** Disables banner expansion to offerwall. Does not actually hide the offerwall. */
    public readonly Act disable;

    public SdkHandledOfferwallFns(AdNetwork network, Act enable, Act disable) {
      this.network = network;
      this.enable = () => {
        try { enable(); }
        catch (Exception e) {
          Log.error($"Error while enabling SDK handled offerwall {network}", e);
        }
      };
      this.disable = () => {
        try { disable(); }
        catch (Exception e) {
          Log.error($"Error while disabling SDK handled offerwall {network}", e);
        }
      };
    }

    public void setEnabled(bool enabled) {
      if (enabled) enable();
      else disable();
    }
  }

  public class GameHandledOfferwallFns {
    public readonly AdNetwork network;
    /** Shows an offerwall. Its the game's responsibility to check for isReady. */
    public readonly Act show;
    /** True if offerwall is ready. */
    public readonly IRxVal<bool> isReady;

    public GameHandledOfferwallFns(
      AdNetwork network, IRxVal<bool> isReady, Act show
    ) {
      this.network = network;
      this.isReady = isReady;
      this.show = () => {
        try { show(); }
        catch (Exception e) {
          Log.error($"Error while showing game handled offerwall {network}", e);
        }
      };
    }
  }
}
