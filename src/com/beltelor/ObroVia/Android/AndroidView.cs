/*
 * The Android activity's view: immersive full screen without the navigation bar.
 */
using com.beltelor.LORVARELLib.Android;
using UnityEngine;

namespace com.beltelor.ObroVia.Android {
  public static class AndroidView {
    // android.view.View.SYSTEM_UI_FLAG_*
    const int HIDE_NAVIGATION = 0x2, FULLSCREEN = 0x4, LAYOUT_STABLE = 0x100, LAYOUT_HIDE_NAVIGATION = 0x200,
      LAYOUT_FULLSCREEN = 0x400, IMMERSIVE_STICKY = 0x1000;

    /// <summary>
    /// Does nothing outside Android; the flags are set on the decor view on the UI thread, where
    /// Android requires view changes to be made.
    /// </summary>
    public static void hideNavigationBar(bool stableLayout) {
      if (Application.platform != RuntimePlatform.Android) return;
      // Without stableLayout this is 0x1606, and with it 0x1706.
      var flags = HIDE_NAVIGATION | FULLSCREEN | LAYOUT_HIDE_NAVIGATION | LAYOUT_FULLSCREEN | IMMERSIVE_STICKY
        | (stableLayout ? LAYOUT_STABLE : 0);
      AndroidActivity.runOnUI(() =>
        AndroidActivity.current.cjo("getWindow").cjo("getDecorView").Call("setSystemUiVisibility", flags)
      );
    }
  }
}
