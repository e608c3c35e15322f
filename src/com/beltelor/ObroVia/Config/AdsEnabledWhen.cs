/*
 * Three IAdsEnabledWhen rule classes grouped under one static class: Never, IfNotPurchased, and
 * Unlicensed, which carries its own settings. Each ToString gives a readable form.
 */
namespace com.beltelor.ObroVia.Config {
  public static class AdsEnabledWhen {
    /// <summary>
    /// Holds androidPublicKey and timeoutS, both set once in the constructor and echoed by
    /// ToString.
    /// </summary>
    public class Unlicensed : IAdsEnabledWhen {
      public readonly string androidPublicKey;
      public readonly float timeoutS;

      public Unlicensed(string androidPublicKey, float timeoutS) {
        this.androidPublicKey = androidPublicKey;
        this.timeoutS = timeoutS;
      }

      public override string ToString() =>
        $"Unlicensed[androidPublicKey: {androidPublicKey}, timeoutS: {timeoutS}]";
    }

    public class Never : IAdsEnabledWhen {
      public override string ToString() => "Never";
    }

    public class IfNotPurchased : IAdsEnabledWhen {
      public override string ToString() => "IfNotPurchased";
    }
  }
}
