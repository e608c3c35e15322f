/*
 * Turns InMobi ad callbacks from the Java side into C# events. The base class is given the name of
 * the Java listener interface. Each private on... method matches one callback by name and forwards
 * it to its event through invoke.
 */
using System;
using com.beltelor.LORVARELLib.Android.Ads;

namespace com.beltelor.ObroVia.AdNetworks {
  public class InMobiAdListener : BaseAdListener {
    public enum StatusCode {
      /// <summary>
      /// onAdLoadFailed casts the incoming int straight to this enum, so 0 maps to
      /// NETWORK_UNREACHABLE, 1 to NO_FILL, and so on in declared order.
      /// </summary>
      NETWORK_UNREACHABLE, NO_FILL, REQUEST_INVALID, REQUEST_PENDING, REQUEST_TIMED_OUT, INTERNAL_ERROR, SERVER_ERROR, AD_ACTIVE, EARLY_REFRESH_REQUEST
    }

    public delegate void OnAdLoadFailed(StatusCode status, string statusMessage);

    public InMobiAdListener() : base("com.beltelor.inmobi.IUnityAdListener") { }

    public event Action adRewardActionCompleted;
    void onAdRewardActionCompleted() { invoke(adRewardActionCompleted); }

    public event Action adDisplayed;
    void onAdDisplayed() { invoke(adDisplayed); }
    
    public event Action adDismissed;
    void onAdDismissed() { invoke(adDismissed); }
    
    public event Action adInteraction;
    void onAdInteraction() { invoke(adInteraction); }
    
    public event Action adLoadSucceeded;
    void onAdLoadSucceeded() { invoke(adLoadSucceeded); }
    
    public event OnAdLoadFailed adLoadFailed;
    void onAdLoadFailed(int status, string statusMessage) {
      // The status arrives as an int and is cast to StatusCode; when there are no subscribers,
      // nothing is passed to invoke.
      if (null != adLoadFailed) invoke(() => adLoadFailed((StatusCode) status, statusMessage));
    }

    public event Action userLeftApplication;
    void onUserLeftApplication() { invoke(userLeftApplication); }
  }
}
