/// <summary>
/// Declares a path built with a full-rebuild flag, plus the terrain fill modes from closed to
/// skirt-only.
/// </summary>
public interface Ferr2D_IPath {
  void Build(bool aFullRebuild);
}

public enum Ferr2DT_FillMode {
  Closed,       // Fill closed.
  Skirt,        // Fill with skirt.
  None,         // No fill
  InvertedClosed,
  FillOnlyClosed,
  FillOnlySkirt
}
