/*
 * Packs two colours into every vertex. color1's RGB and color2's red become the vertex colour,
 * color2's green and blue become uv2, and both alphas are dropped. For example, color2
 * (0.2,0.4,0.6) gives vertex alpha 0.2 and uv2 (0.4,0.6).
 */
using UnityEngine;

namespace Assets.Code.Spine {
  class SpineHelpers {
    public static void setMesh2Colors(Mesh mesh, Color color1, Color color2) {
      Color meshColor = new Color(color1.r, color1.g, color1.b, color2.r);
      Vector2 meshUv2 = new Vector2(color2.g, color2.b);
      var len = mesh.vertexCount;

      var colors = new Color[len];
      var uv2 = new Vector2[len];
      for (var i = 0; i < len; i++) {
        colors[i] = meshColor;
        uv2[i] = meshUv2;
      }

      mesh.colors = colors;
      mesh.uv2 = uv2;
    }
  }
}
