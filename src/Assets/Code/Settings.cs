/*
 * Three global on/off flags, each a boolean PrefValue under a fixed key with a default of true,
 * wrapped as an RxRef.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code {
  static class Settings {
    public static RxRef<bool> soundsEnabled = PrefValue.boolean("sounds-enabled", true).toRxRef();
    public static RxRef<bool> musicEnabled = PrefValue.boolean("music-enabled", true).toRxRef();
    public static RxRef<bool> accelerometerControls = PrefValue.boolean("accelerometer-controls", true).toRxRef();
  }
}
