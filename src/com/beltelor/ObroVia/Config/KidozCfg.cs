/*
 * The rest of KidozCfg: the offerwall mode where the game shows its own button.
 */
namespace com.beltelor.ObroVia.Config {
  public partial struct KidozCfg {
    public struct GameButton {
      public override string ToString() => "GameButton";
    }
  }
}
