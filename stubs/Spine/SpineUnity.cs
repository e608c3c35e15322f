// Stand-in for the Spine-Unity runtime (old global-namespace layout): SkeletonRenderer, SkeletonAnimation,
// SkeletonDataAsset, AtlasAsset and the inspector attributes. Skeleton and atlas data are set in code by a host
// (there are no exported files); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject {
  public Spine.SkeletonData skeletonData; // what the exported skeleton file holds; empty if none was given
  Spine.AnimationStateData stateData;

  public Spine.SkeletonData GetSkeletonData(bool quiet) {
    return skeletonData ?? (skeletonData = new Spine.SkeletonData());
  }

  public Spine.AnimationStateData GetAnimationStateData() {
    return stateData ?? (stateData = new Spine.AnimationStateData(GetSkeletonData(false)));
  }
}

public class AtlasAsset : ScriptableObject {
  public Spine.Atlas atlas; // what the atlas file holds; empty if none was given

  public Spine.Atlas GetAtlas() {
    return atlas ?? (atlas = new Spine.Atlas(new List<Spine.AtlasRegion>()));
  }

  // A quad of the region's size (times scale) with its UVs, and the region page's material; null if not found.
  public Mesh GenerateMesh(string name, Mesh mesh, out Material material, float scale = 0.01f) {
    var region = GetAtlas().FindRegion(name);
    material = null;
    if (region == null) return null;
    if (mesh == null) mesh = Spine.Unity.SpineMesh.NewMesh();
    float x = region.width * scale / 2, y = region.height * scale / 2;
    mesh.vertices = new[] { new Vector3(-x, -y, 0), new Vector3(-x, y, 0), new Vector3(x, y, 0), new Vector3(x, -y, 0) };
    mesh.uv = new[] { new Vector2(region.u, region.v2), new Vector2(region.u, region.v), new Vector2(region.u2, region.v), new Vector2(region.u2, region.v2) };
    mesh.triangles = new[] { 0, 1, 2, 2, 3, 0 };
    material = (Material) region.page.rendererObject;
    return mesh;
  }
}

public class SkeletonRenderer : MonoBehaviour {
  public SkeletonDataAsset skeletonDataAsset;
  public bool use2Colors; // this game's runtime change: slots are tinted with two colours
  [NonSerialized] public bool valid;
  [NonSerialized] public Spine.Skeleton skeleton;

  public Spine.Skeleton Skeleton {
    get {
      Initialize(false);
      return skeleton;
    }
  }

  public virtual void Awake() { Initialize(false); }

  public virtual void Initialize(bool overwrite) {
    if (valid && !overwrite) return;
    valid = false;
    skeleton = null;
    if (skeletonDataAsset == null) return;
    skeleton = new Spine.Skeleton(skeletonDataAsset.GetSkeletonData(false));
    valid = true;
  }

  public virtual void LateUpdate() {} // builds the render mesh in Spine-Unity; nothing is drawn here
}

public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation {
  [NonSerialized] public Spine.AnimationState state;
  public float timeScale = 1;
  public bool loop;
  [SerializeField] string _animationName;

  public event UpdateBonesDelegate UpdateLocal;
  public event UpdateBonesDelegate UpdateWorld;
  public event UpdateBonesDelegate UpdateComplete;

  // Track 0's animation; setting another name starts it (with `loop`), empty clears the track.
  public string AnimationName {
    get {
      if (!valid) return _animationName;
      var entry = state.GetCurrent(0);
      return entry == null ? null : entry.animationName;
    }
    set {
      if (value == AnimationName) return;
      _animationName = value;
      if (!valid) return;
      if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
      else state.SetAnimation(0, value, loop);
    }
  }

  public override void Initialize(bool overwrite) {
    if (valid && !overwrite) return;
    base.Initialize(overwrite);
    if (!valid) return;
    state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
    if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
  }

  void Update() {
    if (!valid) return;
    var dt = Time.deltaTime * timeScale;
    state.Update(dt);
    state.Apply(skeleton);
    if (UpdateLocal != null) UpdateLocal(this);
    if (UpdateWorld != null) UpdateWorld(this);
    if (UpdateComplete != null) UpdateComplete(this);
  }
}

public class SpineSlot : Attribute {
  public string startsWith, dataField;
  public bool containsBoundingBoxes;

  public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false) {
    this.startsWith = startsWith;
    this.dataField = dataField;
    this.containsBoundingBoxes = containsBoundingBoxes;
  }
}

public class SpineAnimation : Attribute {}

public class SpineAtlasRegion : Attribute {}

namespace Spine.Unity {
  public static class SpineMesh {
    public static Mesh NewMesh() {
      return new Mesh { name = "Skeleton Mesh" };
    }
  }
}
