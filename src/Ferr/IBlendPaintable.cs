/*
 * Contract for objects that take blend painting. OnSetPaintObject runs when the object is chosen
 * and returns a bool. A stroke then runs OnBeginPaint, OnPaint with brush point, size, strength
 * and colour, then OnEndPaint. OverridePainting is exposed as a flag.
 */
using UnityEngine;

#pragma warning disable 0219

namespace Ferr {
  public interface IBlendPaintable {
    /// <summary>
    /// Override painting
    /// </summary>
    bool OverridePainting { get; }

    /// <summary>
    /// Fires when painting.
    /// </summary>
    void OnPaint(Vector3 aBrushPoint, float aBrushSize, float aBrushStrength, Color aColor);

    /// <summary>
    /// Fires when setting a new paint object.
    /// </summary>
    bool OnSetPaintObject();

    /// <summary>
    /// Fires when beginning to paint.
    /// </summary>
    void OnBeginPaint();

    /// <summary>
    /// Fires when end painting.
    /// </summary>
    void OnEndPaint();
  }
}
