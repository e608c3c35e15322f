/*
 * Conversions between screen percentages and pixels.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class ScreenUtils {
    public static float pWidthToAbs(float percent) => Screen.width * percent / 100f;
    public static float pHeightToAbs(float percent) => Screen.height * percent / 100f;
  }
}
