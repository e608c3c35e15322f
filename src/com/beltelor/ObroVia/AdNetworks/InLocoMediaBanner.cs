/*
 * Wraps one InLocoMedia smart banner view attached to the activity's decor view. The constructor
 * builds and attaches the view on the UI thread, then sets the initialized flag, starts a load and
 * immediately pauses and hides the view. Until that UI-thread work has run, every member does
 * nothing or reports not loaded. onResume and onPause switch both the SDK view state and its
 * visibility.
 */
using System;
using com.beltelor.ObroVia.Config;
using UnityEngine;
using com.beltelor.LORVARELLib.Android;

namespace com.beltelor.ObroVia.AdNetworks {
  class InLocoMediaBanner {
    /// <summary>
    /// A single SMART_BANNER type object is read once and shared by every banner.
    /// </summary>
    static readonly AndroidJavaObject bannerType = 
      Droid.jc("in.ubee.api.ads.AdType").GetStatic<AndroidJavaObject>("SMART_BANNER");

    volatile bool initialized;
    volatile AndroidJavaObject adView;
    
    public InLocoMediaBanner(BannerCfg.Type type) {
      AndroidActivity.runOnUI(() => {
        var adView = Droid.jo("in.ubee.api.ads.AdView", AndroidActivity.context);
        adView.Call("setType", bannerType);
        // Top gives 48 | 1 = 49 and any other type gives 80 | 1 = 81, so the banner is always
        // centered horizontally.
        var verticalGravity = type == BannerCfg.Type.Top ? GRAVITY_TOP : GRAVITY_BOTTOM;
        var layoutParams = 
          Droid.jo("android.widget.FrameLayout$LayoutParams", 
            WRAP_CONTENT, WRAP_CONTENT, verticalGravity | GRAVITY_CENTER_HORIZONTAL
          );
        Droid.cjo(Droid.cjo(AndroidActivity.current, "getWindow"), "getDecorView").Call("addView", adView, layoutParams);

        // adView is assigned before initialized is set, so code that sees initialized as true also
        // sees the view.
        this.adView = adView;
        this.initialized = true;
        loadAd();
        // Every banner starts hidden; callers make it visible with onResume.
        onPause();
      });
    }

    public void loadAd() {
      if (initialized) {
        AndroidActivity.runOnUI(() => { adView.Call("loadAd"); });
      }
    }

    public bool loaded {
      get {
        if (!initialized) return false;
        return Droid.c<bool>(adView, "isLoaded");
      }
    }

    public void onPause() {
      if (!initialized) return;
      AndroidActivity.runOnUI(() => {
        adView.Call("onPause");
        adView.Call("setVisibility", GONE);
      });
    }

    public void onResume() {
      if (!initialized) return;
      AndroidActivity.runOnUI(() => {
        adView.Call("onResume");
        adView.Call("setVisibility", VISIBLE);
      });
    }

    /// <summary>
    /// These are the Android View and layout values: VISIBLE 0, GONE 8, WRAP_CONTENT -2, and
    /// Gravity TOP 48, BOTTOM 80, CENTER_HORIZONTAL 1.
    /// </summary>
    const int VISIBLE = 0x00000000;
    const int GONE = 8;
    const int WRAP_CONTENT = -2;
    const int GRAVITY_TOP = 48;
    const int GRAVITY_BOTTOM = 80;
    const int GRAVITY_CENTER_HORIZONTAL = 1;
  }
}
