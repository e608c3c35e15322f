/// <summary>
/// Terrain edge directions: Top to Bottom take 0 to 3, while None is set to 100.
/// </summary>
public enum Ferr2DT_TerrainDirection {
  Top,
  Left,
  Right,
  Bottom,
  None = 100
}
