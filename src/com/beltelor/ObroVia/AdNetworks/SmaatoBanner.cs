/*
 * Wraps the Smaato plugin's banner view. On the Android UI thread, the constructor initialises the
 * plugin banner with a size and position and takes the plugin's static banner view and its parent.
 * It then applies the config's targeting, starts a load and hides the banner. show and hide switch
 * the parent view's visibility and the plugin's own view together, and both use parentView, which
 * is assigned inside that queued constructor work.
 */
using System;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace com.beltelor.ObroVia.AdNetworks {
  public class SmaatoBanner {
    /// <summary>
    /// These codes go to initBannerView: tablets get LEADERBOARD, other devices BANNER_320_50, and
    /// Top maps to POS_TOP while anything else maps to POS_BOT.
    /// </summary>
    const int LEADERBOARD = 2;
    const int BANNER_320_50 = 0;
    const int POS_TOP = 0;
    const int POS_BOT = 1;

    AndroidJavaObject parentView;

    public SmaatoBanner(SmaatoCfg cfg, BannerCfg.Type type) {
      AndroidActivity.runOnUI(() => {
        SomaUnityPlugin.initBannerView(
          cfg.publisherId, cfg.bannerAdSpaceId,
          AdNetworkProviderHelpers.isTablet ? LEADERBOARD : BANNER_320_50,
          type == BannerCfg.Type.Top ? POS_TOP : POS_BOT
        );
        // The static view is read after initBannerView has run in the same UI-thread block.
        var bannerView = new AndroidJavaClass(
          "com" + ".smaato.soma.SomaUnityPlugin"
        ).GetStatic<AndroidJavaObject>("mBannerView");
        parentView = bannerView.Call<AndroidJavaObject>("getParent");

        bannerView.Call("setScalingEnabled", false);

        SomaUnityPlugin.setAdType(convert(cfg.bannerType));
        cfg.bannerSearchQuery.each(SomaUnityPlugin.setSearchQuery);
        cfg.bannerKeywordList.each(SomaUnityPlugin.setKeywordList);
        SomaUnityPlugin.setCOPPA(cfg.bannerEnableCoppa);
        SomaUnityPlugin.setLocationUpdateEnabled(cfg.locationUpdate);
        SomaUnityPlugin.asyncLoadNewBanner();
        // Hiding right after the load request keeps a new banner invisible until show is called.
        hide();
      });
    }

    public void hide() {
      AndroidActivity.runOnUI(() => {
        SomaUnityPlugin.hideView();
        parentView.Call("setVisibility", 8); // View.GONE == 8
      });
    }

    public void show() {
      // syncronizing parent view and SomaUnityPlugin additional views
      AndroidActivity.runOnUI(() => {
        parentView.Call("setVisibility", 0); // View.VISIBLE == 0
        SomaUnityPlugin.showView();
      });
    }

    /// <summary>
    /// Maps the config enum to the integer ad type for setAdType: ALL 0, IMAGE 1, RICH_MEDIA 2,
    /// TEXT 3. Any other value throws ArgumentException, which surfaces inside the constructor's
    /// UI-thread callback.
    /// </summary>
    static int convert(SmaatoCfg.BannerType type) {
      switch (type) {
        case SmaatoCfg.BannerType.ALL: return 0;
        case SmaatoCfg.BannerType.IMAGE: return 1;
        case SmaatoCfg.BannerType.RICH_MEDIA: return 2;
        case SmaatoCfg.BannerType.TEXT: return 3;
        default: throw new ArgumentException("Unknown banner type: " + type);
      }
    }
  }
}
