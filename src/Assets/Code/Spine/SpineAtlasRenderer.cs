/*
 * Renders one atlas region as a standalone mesh. Two tint colours are packed into its vertex data
 * by SpineHelpers, and its material can be swapped for a prototype-based variant from
 * SpineAttachmentMaterial. Awake adds the mesh components and builds once, and each setter stores
 * its value and rebuilds everything through refresh.
 */
using UnityEngine;

namespace Assets.Code.Spine {
  public class SpineAtlasRenderer : MonoBehaviour {
    [SerializeField] AtlasAsset atlasAsset;
    [SpineAtlasRegion, SerializeField] string atlasRegion;
    [SerializeField] Color color1;
    [SerializeField] Color color2;

    MeshFilter mf;
    MeshRenderer mr;
    Material materialPrototype;

    void Awake() {
      // The components are added here, so the object must not need them set up beforehand.
      mf = gameObject.AddComponent<MeshFilter>();
      mr = gameObject.AddComponent<MeshRenderer>();

      refresh();
    }

    void refresh() {
      Material origMat;
      // Get mesh and material.
      mf.mesh = atlasAsset.GenerateMesh(atlasRegion, mf.mesh, out origMat);
      // The colours are written after the mesh is generated, so every refresh reapplies them.
      SpineHelpers.setMesh2Colors(mf.mesh, color1, color2);

      // With no prototype, as on the first build in Awake, the atlas's own material is used
      // unchanged.
      if (origMat != null && materialPrototype != null) {
        origMat = SpineAttachmentMaterial.convertMaterial(origMat, materialPrototype);
      }

      mr.material = origMat;
    }

    public void set2Colors(Color color1, Color color2) {
      this.color1 = color1;
      this.color2 = color2;
      refresh();
    }

    public void setAtlasRegion(string atlasRegion) {
      this.atlasRegion = atlasRegion;
      refresh();
    }

    public void setMaterialPrototype(Material materialPrototype) {
      this.materialPrototype = materialPrototype;
      refresh();
    }
  }
}
