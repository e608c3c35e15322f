/*
 * While ads or the debug console block the game's input: whether to show a spinner too.
 */
namespace com.beltelor.ObroVia {
  public struct BlockUI {
    public readonly bool showSpinner;
    public BlockUI(bool showSpinner) { this.showSpinner = showSpinner; }
    public override string ToString() => $"BlockUI[showSpinner: {showSpinner}]";
  }
}
