/*
 * Adapters implement the StartApp wrapper's listener interfaces and re-raise each callback as a C#
 * event on the thread that made the call; a callback with no subscriber does nothing.
 */
using StartApp;
using System;

// ReSharper disable once CheckNamespace
namespace com.beltelor.ObroVia.AdNetworks {
  public class StartAppAdEventListener : StartAppWrapper.AdEventListener {
    public event Action receiveAd;
    public event Action failedToReceiveAd;

    public void onReceiveAd() { 
      if (receiveAd != null) receiveAd();
    }
    public void onFailedToReceiveAd() { 
      if (failedToReceiveAd != null) failedToReceiveAd();
    }
  }

  /// <summary>
  /// The display callbacks map one to one: adHidden raises onAdHidden, adDisplayed raises
  /// onAdDisplayed and adClicked raises onAdClicked.
  /// </summary>
  public class StartAppAdDisplayListener : StartAppWrapper.AdDisplayListener {
    public event Action onAdHidden;
    public event Action onAdDisplayed;
    public event Action onAdClicked;

    public void adHidden() {
      if (onAdHidden != null) onAdHidden();
    }
    public void adDisplayed() {
      if (onAdDisplayed != null) onAdDisplayed();
    }
    public void adClicked() {
      if (onAdClicked != null) onAdClicked();
    }
  }
}
