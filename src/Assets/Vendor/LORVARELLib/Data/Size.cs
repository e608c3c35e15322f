/*
 * A width and height in pixels, written "WxH".
 */
namespace com.beltelor.LORVARELLib.Data {
  public struct Size {
    public readonly int width, height;

    public Size(int width, int height) { this.width = width; this.height = height; }

    public override string ToString() => $"{width}x{height}";
  }
}
