// Stand-in for LibTessDotNet's Vec3: the vertex position of a tessellation contour.
namespace LibTessDotNet {
  public struct Vec3 {
    public float X, Y, Z;
  }
}
