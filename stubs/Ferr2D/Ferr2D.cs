// Stand-in for Ferr2D Terrain Tools (global namespace): the path component with its Hermite spline point, the
// path terrain that builds a fill mesh (and a collider) from its path, and the terrain material asset.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour {
  public List<Vector2> pathVerts = new List<Vector2>();

  // The point at aPercentage (0..1) between vertex i and i + 1 of a Hermite (Catmull-Rom) spline through the
  // vertices; end tangents use the end vertices again.
  public static Vector2 HermiteGetPt(List<Vector2> aSegment, int i, float aPercentage) {
    var last = aSegment.Count - 1;
    Vector2 p0 = aSegment[Mathf.Max(i - 1, 0)], p1 = aSegment[i];
    Vector2 p2 = aSegment[Mathf.Min(i + 1, last)], p3 = aSegment[Mathf.Min(i + 2, last)];
    float t = aPercentage, t2 = t * t, t3 = t2 * t;
    var m0 = (p2 - p0) * 0.5f;
    var m1 = (p3 - p1) * 0.5f;
    return p1 * (2 * t3 - 3 * t2 + 1) + m0 * (t3 - 2 * t2 + t) + m1 * (t3 - t2) + p2 * (3 * t2 - 2 * t3);
  }
}

public class Ferr2DT_TerrainMaterial : ScriptableObject {
  public Material fillMaterial;
}

[RequireComponent(typeof(Ferr2D_Path))]
public class Ferr2DT_PathTerrain : MonoBehaviour, Ferr2D_IPath, Ferr.IProceduralMesh {
  public Ferr2DT_FillMode fill = Ferr2DT_FillMode.Closed;
  public float fillY; // bottom of a skirt fill, in local space
  public bool createCollider = true;
  [SerializeField] Ferr2DT_TerrainMaterial terrainMaterial;
  Mesh mesh;

  public Ferr2D_Path Path { get { return GetComponent<Ferr2D_Path>(); } }

  public Ferr2DT_TerrainMaterial TerrainMaterial {
    get { return terrainMaterial; }
    set {
      terrainMaterial = value;
      if (mesh != null) Build(false);
    }
  }

  public Mesh MeshData { get { return mesh; } }

  public MeshFilter MeshFilter {
    get {
      var mf = GetComponent<MeshFilter>();
      return mf != null ? mf : gameObject.AddComponent<MeshFilter>();
    }
  }

  // Fills the path polygon (Closed) or the area between the path and fillY (Skirt) with triangles.
  public void Build(bool aFullBuild) {
    var pts = new List<Vector2>(Path.pathVerts);
    var skirt = fill == Ferr2DT_FillMode.Skirt || fill == Ferr2DT_FillMode.FillOnlySkirt;
    if (skirt && pts.Count > 1) {
      pts.Add(new Vector2(pts[pts.Count - 1].x, fillY));
      pts.Add(new Vector2(pts[0].x, fillY));
    }
    var verts = new Vector3[pts.Count];
    for (var i = 0; i < pts.Count; i++) verts[i] = pts[i];
    if (mesh == null) mesh = new Mesh { name = name + " mesh" };
    mesh.triangles = new int[0];
    mesh.vertices = verts;
    mesh.triangles = fill == Ferr2DT_FillMode.None ? new int[0] : triangulate(pts).ToArray();
    MeshFilter.mesh = mesh;
    if (createCollider && GetComponent<Collider2D>() == null) gameObject.AddComponent<Collider2D>(); // the edge collider
    if (terrainMaterial == null) return;
    var mr = GetComponent<MeshRenderer>();
    if (mr == null) mr = gameObject.AddComponent<MeshRenderer>();
    mr.material = terrainMaterial.fillMaterial;
  }

  // Ear clipping of a simple polygon; triangles wound clockwise.
  static List<int> triangulate(List<Vector2> p) {
    var tris = new List<int>();
    var idx = new List<int>();
    var area = 0f;
    for (var i = 0; i < p.Count; i++) {
      idx.Add(i);
      var j = (i + 1) % p.Count;
      area += p[i].x * p[j].y - p[j].x * p[i].y;
    }
    var found = true;
    while (idx.Count > 2 && found) {
      found = false;
      for (var i = 0; i < idx.Count && !found; i++) {
        int a = idx[(i + idx.Count - 1) % idx.Count], b = idx[i], c = idx[(i + 1) % idx.Count];
        if (cross(p[a], p[b], p[c]) * area <= 0) continue;
        found = true;
        foreach (var k in idx) {
          if (k != a && k != b && k != c && inside(p[k], p[a], p[b], p[c])) { found = false; break; }
        }
        if (!found) continue;
        tris.AddRange(area > 0 ? new[] { a, c, b } : new[] { a, b, c });
        idx.RemoveAt(i);
      }
    }
    return tris;
  }

  static float cross(Vector2 a, Vector2 b, Vector2 c) {
    return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
  }

  static bool inside(Vector2 p, Vector2 a, Vector2 b, Vector2 c) {
    float d1 = cross(a, b, p), d2 = cross(b, c, p), d3 = cross(c, a, p);
    return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
  }
}
