using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Utils
{
    [RequireComponent(typeof(MeshFilter))]
    public class WaterMeshGenerator : MonoBehaviour
    {
        [FormerlySerializedAs("interval")] public float intervalX = 1;
        public float intervalZ = 1;
        public float raycastOffset = 20f;
        public float raycastLength = 50f;
        public float lowerTerrain = 10f;
        public Vector2 textureScale = Vector2.one;
        public AnimationCurve curveZ = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public float angleThreshold = 5;

        public Transform startPoint;
        public Transform endPoint;

        public Transform startPoint2;
        public Transform endPoint2;

        public Transform startPoint3;
        public Transform endPoint3;

        private float transformY;

        internal void Start()
        {
            // Casts that begin inside a collider would otherwise hit it at once; turning this off
            // while generating lets getY step down through stacked colliders, and it is set back
            // afterwards.
            Physics2D.queriesStartInColliders = false;
            generate();
            Physics2D.queriesStartInColliders = true;
        }

        private void generate()
        {
            var filter = GetComponent<MeshFilter>();

            // getY subtracts this, so its heights are relative to the object's position.
            transformY = transform.position.y;

            var startPointLocal = startPoint.localPosition;
            var endPointLocal = endPoint.localPosition;
            var startPointLocal2 = startPoint2.localPosition;
            var endPointLocal2 = endPoint2.localPosition;

            var lengthX = (startPointLocal - endPointLocal).magnitude;
            var lengthZ = (startPointLocal - startPointLocal2).magnitude;

            // With a 10-unit edge and intervalX 1, countX is 12, so the loop below takes 13
            // samples, x = 0 to 12.
            var countX = Mathf.CeilToInt((endPointLocal - startPointLocal).magnitude / intervalX) + 2;
            var countZ = Mathf.CeilToInt((startPointLocal - startPointLocal2).magnitude / intervalZ) + 1;

            var line = new List<Vector3>();
            var lineT = new List<float>();

            for (int x = 0; x <= countX; x++)
            {
                var progress = x / (float) countX;
                var normal = Vector3.Lerp(startPointLocal, endPointLocal, progress);
                var height = getY(normal) - lowerTerrain;
                normal.y = height;
                // Drops the previous point while it lies almost on a straight path from the one
                // before it to the new point: three points at equal height give a 0-degree angle,
                // so the middle one goes. Its progress is removed too, keeping lineT aligned with
                // line.
                while (line.Count >= 2)
                {
                    var p1 = line[line.Count - 1];
                    var p0 = line[line.Count - 2];

                    var angle = Vector3.Angle(p1 - p0, normal - p1);
                    if (angle < angleThreshold)
                    {
                        line.RemoveAt(line.Count - 1);
                        lineT.RemoveAt(lineT.Count - 1);
                    }
                    else break;
                }
                line.Add(normal);
                lineT.Add(progress);
            }

            var nodes = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();

            for (var index = 0; index < line.Count; index++)
            {
                var progress = lineT[index];
                var normal = line[index];
                // The far point uses the kept point's own progress, so pruning shifts neither the
                // far edge nor the U coordinate.
                var normal2 = Vector3.Lerp(startPointLocal2, endPointLocal2, progress);

                for (var z = 0; z <= countZ; z++)
                {
                    var zValue = z / (float) countZ;
                    // Height follows curveZ between the terrain height and the far line's height,
                    // while x and z move linearly.
                    var height = Mathf.Lerp(normal.y, normal2.y, curveZ.Evaluate(zValue));
                    var nodeNormal = Vector3.Lerp(normal, normal2, zValue);
                    nodeNormal.y = height;
                    nodes.Add(nodeNormal);
                    uvs.Add(new Vector2(lengthX * textureScale.x * progress,
                        lengthZ * textureScale.y * zValue));

                    if (index != 0 && z != 0)
                    {
                        // Each column holds countZ + 1 vertices, so nodes.Count - countZ - 3 is
                        // the previous column at row z - 1 and nodes.Count - 2 is this column at
                        // row z - 1. With countZ 2, the node at column 1, row 1 gives the quad 0,
                        // 1, 3, 4.
                        makeQuad(triangles, nodes.Count - countZ - 1 - 2, nodes.Count - 2);
                    }
                }
            }

            if (startPoint3 != null)
            {
                var startPoint3Local = startPoint3.localPosition;
                var endPoint3Local = endPoint3.localPosition;
                var z = (startPointLocal2 - startPoint3Local).magnitude;
                nodes.Add(startPointLocal2);
                nodes.Add(startPoint3Local);
                nodes.Add(endPointLocal2);
                nodes.Add(endPoint3Local);

                uvs.Add(new Vector2(0, 0));
                uvs.Add(new Vector2(0, z * textureScale.y));
                uvs.Add(new Vector2(lengthX * textureScale.x, 0));
                uvs.Add(new Vector2(lengthX * textureScale.x, z * textureScale.y));

                // The corners were added in the order makeQuad splits into triangles (0,1,2) and
                // (1,3,2).
                makeQuad(triangles, nodes.Count - 4);
            }

            var mesh = new Mesh();
            mesh.vertices = nodes.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = uvs.ToArray();

            filter.mesh = mesh;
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

        private float getY(Vector3 point)
        {
            point += transform.position;
            var worldPoint = (Vector2) (point + Vector3.up * raycastOffset);
            var worldEndpoint = worldPoint - Vector2.up * raycastLength;

            // A hundredth of a unit along the cast direction, used to start each cast just past
            // the last hit and to probe just above it.
            var intervalDir = (worldEndpoint - worldPoint).normalized / 100f;

            int passThroughMask = 16;

            var result = point.y;

            while (true)
            {
                if ((worldEndpoint - worldPoint).sqrMagnitude < 0.001f) break;

                // Each pass finds the next surface below the last hit. A hit with no collider just
                // above it is a top surface, and later passes overwrite result, so the lowest such
                // top wins. If nothing qualifies, the sample's own y is kept.
                var hit = Physics2D.Linecast(worldPoint + intervalDir, worldEndpoint, passThroughMask);
                if (hit.collider == null) break;
                worldPoint = hit.point;
                if (Physics2D.OverlapPoint(worldPoint - intervalDir, passThroughMask) == null) result = worldPoint.y;
            }

            return result - transformY;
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
