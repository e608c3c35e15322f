/*
 * LibTessDotNet tessellation options: contour orientation, output element type and winding rule.
 * Input vertices carry a position plus user data, and CombineCallback merges data when
 * tessellation creates a vertex.
 */
namespace LibTessDotNet {
  public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);

  public enum ContourOrientation {
    Original,
    Clockwise,
    CounterClockwise
  }

  public struct ContourVertex {
    public Vec3 Position;
    public object Data;
  }

  public enum ElementType {
    Polygons,
    ConnectedPolygons,
    BoundaryContours
  }

  public enum WindingRule {
    EvenOdd,
    NonZero,
    Positive,
    Negative,
    AbsGeqTwo
  }
}
