/*
 * Tag string constants, so every tag comparison uses the same spelling.
 */
namespace Assets.Code {
  static class Tag {
    public const string COIN = "coin";
    public const string FINISH = "finish";
    public const string MUD = "mud";
    public const string MENU = "menu";
    public const string FIRE = "fire";
  }
}
