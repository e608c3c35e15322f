/*
 * Builds a surface mesh spanning two or more Ferr2D paths, in edit mode as well as in play. Each
 * path is parametrised by normalised arc length, all paths are sampled at the same fractions, and
 * each neighbouring pair is joined by segmentsZ rows whose height follows curveZ. init builds it
 * once per enable; OnDisable destroys it and clears the state so the next enable rebuilds.
 * normalizedToGlobal maps a pair of 0–1 coordinates onto the same surface in world space.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils
{
    [RequireComponent(typeof(MeshFilter))]
    [ExecuteInEditMode]
    public class WavyMeshGenerator : MonoBehaviour
    {
        public Ferr2D_Path[] lines;

        public float intervalX = 1;
        public int segmentsZ = 5;
        public Vector2 textureScale = Vector2.one;
        public AnimationCurve curveZ = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public float angleThreshold = 5;

        private List<Vector3> nodes;

        internal void OnEnable() { init(); }
        internal void OnDisable()
        {
            // Destroy cannot be used outside play mode, so the editor uses DestroyImmediate; the
            // mesh is hidden and never saved, so it has to be freed here.
            if (Application.isPlaying) Destroy(mesh);
            else DestroyImmediate(mesh);
            nodes = null;
            uvs = null;
            triangles = null;
            lengths = null;
            inited = false;
        }

        private List<Vector2> uvs;
        private List<int> triangles;

        /// <summary>
        /// Per path, each vertex's arc length from the start divided by the total, so values run
        /// from 0 to just over 1.
        /// </summary>
        private float[][] lengths;

        private bool inited;

        private void init()
        {
            // Blocks a second build until OnDisable clears the flag; normalizedToGlobal calls init
            // so lengths exist before it reads them.
            if (inited) return;
            inited = true;
            generate();
        }

        Mesh mesh;

        private void generate()
        {
            var filter = GetComponent<MeshFilter>();

            // With fewer than two paths there is nothing to span, so no mesh is built.
            if (lines.Length < 2) return;

            nodes = new List<Vector3>();
            uvs = new List<Vector2>();
            triangles = new List<int>();

            var lengthX = calcLength(lines[0].pathVerts);
            // The column count comes from the first path's length only, while every path is
            // sampled at the same fractions.
            var countX = Mathf.CeilToInt(lengthX / intervalX) + 2;

            lengths = new float[lines.Length][];
            for (var i = 0; i < lines.Length; i++)
            {
                var pathVerts = lines[i].pathVerts;
                var floats = lengths[i] = new float[pathVerts.Count];
                var length = 0f;
                floats[0] = 0f;
                for (var j = 0; j < pathVerts.Count - 1; j++)
                {
                    length += Vector2.Distance(pathVerts[j], pathVerts[j + 1]);
                    floats[j + 1] = length;
                }

                for (var j = 0; j < pathVerts.Count; j++)
                {
                    floats[j] /= length;
                }

                // The last entry sits just above 1 so that t = 1 still falls inside the final
                // segment in getPoint: segment lengths 3 and 1 give 0, 0.75, 1.000001.
                floats[pathVerts.Count - 1] = 1.000001f;
            }

            var startZ = lines[0].transform.position.z;
            for (int x = 0; x <= countX; x++)
            {
                var t = x / (float) countX;
                for (int i = 0; i < lines.Length - 1; i++)
                {
                    var point1 = lines[i].transform.TransformPoint(getPoint(lines[i].pathVerts, lengths[i], t));
                    var point2 = lines[i + 1].transform.TransformPoint(
                        getPoint(lines[i + 1].pathVerts, lengths[i + 1], t));

                    // Pairs after the first skip z = 0 because that row is the previous pair's
                    // last row, so each column holds segmentsZ * (lines.Length - 1) + 1 vertices;
                    // three paths with segmentsZ 5 give 11.
                    for (int z = i == 0 ? 0 : 1; z <= segmentsZ; z++)
                    {
                        var zValue = z / (float) segmentsZ;
                        var height = Mathf.Lerp(point1.y, point2.y, curveZ.Evaluate(zValue));
                        var normal = Vector3.Lerp(point1, point2, zValue);
                        normal.y = height;
                        // Positions are sampled in world space and stored in this object's local
                        // space.
                        nodes.Add(transform.InverseTransformPoint(normal));
                        uvs.Add(new Vector2(lengthX * textureScale.x * t,
                            (normal.z - startZ) * textureScale.y));

                        if (x != 0 && z != 0)
                        {                                                                              
                            // The first index is the previous column at row z - 1, one column size
                            // plus one back from the new vertex; the second is this column at row
                            // z - 1. makeQuad joins each with the vertex above it.
                            makeQuad(triangles, nodes.Count - 2 - segmentsZ * (lines.Length - 1) - 1,
                                nodes.Count - 2);
                        }
                    }
                }
            }

            mesh = new Mesh();
            mesh.vertices = nodes.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.RecalculateNormals();
            mesh.hideFlags = HideFlags.HideAndDontSave;

            filter.mesh = mesh;
        }

        private Vector3 getPoint(List<Vector2> verts, float[] floats, float t)
        {
            // Binary search for the first segment whose end fraction, plus a small tolerance, is
            // at least t. With 0, 0.75, 1.000001, t 0.5 gives segment 0 at local 0.67 and t 0.9
            // gives segment 1 at about 0.6.
            int from = 0, to = floats.Length - 2;
            while (from < to)
            {
                var mid = (from + to) / 2;

                if (floats[mid + 1] + 0.000001f < t) from = mid + 1;
                else to = mid;
            }

            // Hermite interpolation inside that segment, using where t falls between its two end
            // fractions.
            return Ferr2D_Path.HermiteGetPt(verts, from, (t - floats[from]) / (floats[from + 1] - floats[from]));
        }

        public Vector3 normalizedToGlobal(float x, float y)
        {
            init();

            // y spans all paths: with three paths, y 0.75 gives localY 1.5, halfway between paths
            // 1 and 2; y 1 gives index 2, clamped to the last pair at its far edge.
            var localY = y * (lines.Length - 1);

            var index = Mathf.FloorToInt(localY);
            localY -= index;

            if (index < 0)
            {
                index = 0;
                localY = 0;
            }
            else if (index >= lines.Length - 1)
            {
                index = lines.Length - 2;
                localY = 1;
            }

            var clamped = Mathf.Clamp01(x);


            var point1 = lines[index].transform.TransformPoint(getPoint(lines[index].pathVerts, lengths[index],
                clamped));
            var point2 = lines[index + 1].transform.TransformPoint(
                getPoint(lines[index + 1].pathVerts, lengths[index + 1], clamped));

            var modifiedY = Mathf.Clamp01(localY);
            // Same height rule as the mesh rows, so the point lies on the generated surface, but
            // it is returned in world space.
            var height = Mathf.Lerp(point1.y, point2.y, curveZ.Evaluate(modifiedY));
            var normal = Vector3.Lerp(point1, point2, modifiedY);
            normal.y = height;
            return normal;
        }

        private void addPart(Ferr2D_Path pathA, Ferr2D_Path pathB, int segments, float width)
        {
            var vertsA = pathA.pathVerts;
            var lenA = calcLength(vertsA);

            var vertsB = pathB.pathVerts;
            var lenB = calcLength(vertsB);

            var segA = 0;
            var segAPercent = 0f;
            var segB = 0;
            var segBPercent = 0f;

            var zA = pathA.transform.position.z;
            var zB = pathB.transform.position.z;
            var lengthZ = Mathf.Abs(zA - zB);

            for (int x = 0; x <= segments; x++)
            {
                var t = x / (float) segments;
                var tA = calcPercentage(vertsA, lenA, ref segA, ref segAPercent, t);
                var tB = calcPercentage(vertsB, lenB, ref segB, ref segBPercent, t);

                var nodeA =
                    pathA.transform.TransformPoint(Ferr2D_Path.HermiteGetPt(vertsA, segA, tA));
                var nodeB =
                    pathB.transform.TransformPoint(Ferr2D_Path.HermiteGetPt(vertsB, segB, tB));

                for (int z = 0; z <= segmentsZ; z++)
                {
                    var zValue = z / (float) segmentsZ;
                    var height = Mathf.Lerp(nodeA.y, nodeB.y, curveZ.Evaluate(zValue));
                    var normal = Vector3.Lerp(nodeA, nodeB, zValue);
                    normal.y = height;
                    nodes.Add(transform.InverseTransformPoint(normal));
                    uvs.Add(new Vector2(width * textureScale.x * t, lengthZ * textureScale.y * zValue));

                    if (x != 0 && z != 0)
                    {
                        makeQuad(triangles, nodes.Count - segmentsZ - 3, nodes.Count - 2);
                    }
                }
            }
        }

        private float calcPercentage(List<Vector2> verts, float len, ref int segment, ref float segmentPercentage,
            float t)
        {
            var p = 0f;

            p = (t - segmentPercentage) / (Vector2.Distance(verts[segment], verts[segment + 1]) / len);

            while (p > 1)
            {
                segmentPercentage = segmentPercentage + (Vector2.Distance(verts[segment], verts[segment + 1]) / len);

                segment++;

                if (segment <= verts.Count - 2)
                {
                    p = ((t - segmentPercentage) / ((Vector2.Distance(verts[segment], verts[segment + 1])) / len));
                }
                else
                {
                    p = 0;
                }
            }

            return p;
        }

        /// <summary>
        /// Total polyline length of the vertices; zero for fewer than two.
        /// </summary>
        private float calcLength(List<Vector2> verts)
        {
            var len = 0f;

            for (int x = 0; x < verts.Count - 1; x++)
            {
                len += Vector2.Distance(verts[x], verts[x + 1]);
            }
            return len;
        }

        private void makeQuad(List<int> triangles, int startIndex)
        {
            triangles.Add(startIndex);
            triangles.Add(startIndex + 1);
            triangles.Add(startIndex + 2);

            triangles.Add(startIndex + 1);
            triangles.Add(startIndex + 3);
            triangles.Add(startIndex + 2);
        }

        private void makeQuad(List<int> triangles, int startIndex1, int startIndex2)
        {
            triangles.Add(startIndex1);
            triangles.Add(startIndex1 + 1);
            triangles.Add(startIndex2);

            triangles.Add(startIndex1 + 1);
            triangles.Add(startIndex2 + 1);
            triangles.Add(startIndex2);
        }

        private void drawX(Vector2 point, float size, Color color, float duration)
        {
            Debug.DrawLine(new Vector3(point.x - size, point.y - size), new Vector3(point.x + size, point.y + size),
                color, duration);
            Debug.DrawLine(new Vector3(point.x + size, point.y - size), new Vector3(point.x - size, point.y + size),
                color, duration);
        }
    }
}
