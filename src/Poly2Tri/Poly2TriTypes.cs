/*
 * Poly2Tri orientation results, the sweep algorithm, and triangulation modes.
 */
namespace Poly2Tri {
  public enum Orientation {
    CW,
    CCW,
    Collinear
  }

  public enum TriangulationAlgorithm {
    DTSweep
  }

  public enum TriangulationMode {
    Unconstrained,
    Constrained,
    Polygon
  }
}
