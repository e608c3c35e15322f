/*
 * Shows one atlas region on a mesh. It makes that region's pixels fully opaque in a copy of the
 * atlas texture, and the copy then replaces the material's texture.
 */
using UnityEngine;

namespace Assets.Code.Spine {
  public class SpineAtlasTest : MonoBehaviour {
    [SerializeField] AtlasAsset atlasAsset;
    [SpineAtlasRegion, SerializeField] string atlasRegion;
    [SerializeField] Color color1;
    [SerializeField] Color color2;

    MeshFilter mf;
    MeshRenderer mr;

    void Awake() {
      mf = gameObject.AddComponent<MeshFilter>();
      mr = gameObject.AddComponent<MeshRenderer>();

      var region = atlasAsset.GetAtlas().FindRegion(atlasRegion);
      // Get mesh and material.
      Material origMat;
      mf.mesh = atlasAsset.GenerateMesh(atlasRegion, null, out origMat);
      mr.material = origMat;

      // Edits a copy rather than the texture asset; the copy is uploaded with mipmaps after the
      // loop.
      var tex = Object.Instantiate((Texture2D) origMat.mainTexture);
      var pixels = tex.GetPixels32();

      // Region UVs are scaled to pixels: columns run from x to w-1 and rows from h up to y-1, so
      // the row loop runs only when v2 maps below v.
      var x = (int) (region.u * tex.width);
      var y = (int) (region.v * tex.height);
      var w = (int) (region.u2 * tex.width);
      var h = (int) (region.v2 * tex.height);

      for (var i = x; i < w; i++) {
        for (var j = h; j < y; j++) {
          // Row-major index into the GetPixels32 array, whose rows go from bottom to top.
          var pos = i + j * tex.width;
          var color = pixels[pos];
          color.a = 255;
          pixels[pos] = color;
        }
      }

      tex.SetPixels32(pixels);
      tex.Apply(true);

      origMat.mainTexture = tex;
    }
  }
}
