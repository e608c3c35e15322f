/*
 * Extension methods on engine types: game objects, vectors, colors, and random picks with the
 * engine's random generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class GameObjectExts {
    /// The component of type A on go, added when missing.
    public static A EnsureComponent<A>(this GameObject go) where A : Component {
      var c = go.GetComponent<A>();
      return c != null ? c : go.AddComponent<A>();
    }

    public static A getComponentInChildren<A>(this GameObject go, bool includeInactive) =>
      go.GetComponentInChildren<A>(includeInactive);

    public static void setLayerRecursively(this GameObject go, int layer) {
      go.layer = layer;
      foreach (Transform child in go.transform) child.gameObject.setLayerRecursively(layer);
    }

    /// Clicks on the object, through its UIClickForwarder.
    public static Reactive.IObservable<Unit> uiClick(this GameObject go) =>
      go.EnsureComponent<UIClickForwarder>().onClick;

    public static Reactive.IObservable<Unit> uiClick(this Component c) => c.gameObject.uiClick();
  }

  public static class VectorExts {
    /// The vector with the given coordinates replaced.
    public static Vector3 with3(
      this Vector3 v, Option<float> x = default, Option<float> y = default, Option<float> z = default
    ) => new Vector3(x.getOrElse(v.x), y.getOrElse(v.y), z.getOrElse(v.z));
  }

  public static class ColorExts {
    public static Color withAlpha(this Color c, float alpha) => new Color(c.r, c.g, c.b, alpha);

    /// Multiplies each channel.
    public static Color mult(this Color c, float r = 1, float g = 1, float b = 1, float a = 1) =>
      new Color(c.r * r, c.g * g, c.b * b, c.a * a);

    /// Hue, saturation and value (each 0..1) in r, g and b; alpha is kept.
    public static Color RGBToHSV(this Color c) {
      var max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
      var delta = max - Mathf.Min(c.r, Mathf.Min(c.g, c.b));
      float h = 0;
      if (delta > 0) {
        if (max == c.r) h = (c.g - c.b) / delta;
        else if (max == c.g) h = 2 + (c.b - c.r) / delta;
        else h = 4 + (c.r - c.g) / delta;
        h /= 6;
        if (h < 0) h += 1;
      }
      return new Color(h, max > 0 ? delta / max : 0, max, c.a);
    }

    /// The inverse of RGBToHSV.
    public static Color HSVToRGB(this Color hsv) {
      float h = (hsv.r - Mathf.Floor(hsv.r)) * 6, s = hsv.g, v = hsv.b;
      var i = (int) h;
      var f = h - i;
      float p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
      switch (i) {
        case 0: return new Color(v, t, p, hsv.a);
        case 1: return new Color(q, v, p, hsv.a);
        case 2: return new Color(p, v, t, hsv.a);
        case 3: return new Color(p, q, v, hsv.a);
        case 4: return new Color(t, p, v, hsv.a);
        default: return new Color(v, p, q, hsv.a);
      }
    }
  }

  public static class RandomExts {
    /// A random element, none for an empty list.
    public static Option<A> random<A>(this IList<A> list) =>
      list.Count == 0 ? F.none<A>() : F.some(list[Random.Range(0, list.Count)]);

    /// A random element, each picked with a chance proportional to its weight.
    public static Option<A> randomElementByWeight<A>(this IEnumerable<A> items, Fn<A, float> weight) {
      var arr = items.ToArray();
      var total = arr.Sum(a => weight(a));
      if (total <= 0) return F.none<A>();
      var point = Random.value * total;
      foreach (var a in arr) {
        var w = weight(a);
        if (point < w) return F.some(a);
        point -= w;
      }
      return F.some(arr.Last(a => weight(a) > 0));
    }
  }

  /// A raycast target that draws nothing, so that an object without a graphic gets pointer events.
  public class UIEventsHack : Graphic {
    protected override void OnPopulateMesh(VertexHelper vh) => vh.Clear();
  }
}
