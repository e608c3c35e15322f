/*
 * A filesystem path.
 */
namespace com.beltelor.LORVARELLib.Filesystem {
  public struct PathStr {
    public readonly string path;

    public PathStr(string path) { this.path = path; }

    /// The path with '/' separators.
    public string unixString => path.Replace('\\', '/');

    public override string ToString() => path;
  }
}
