/*
 * Shapes a Ferr2D path terrain from a sum of noise-weighted sine waves and scatters coins over it.
 * Outside play mode, Update rewrites the path vertices every frame and rebuilds the terrain; in
 * play mode, Start places groups of coins along the same curve.
 */
using System;
using UnityEngine;

namespace Assets.Code.Utils {
    [ExecuteInEditMode]
    public class HillGenerator : MonoBehaviour {
        public Vector2 scale = Vector2.one;
        public float size = 1;
        public float steps = 10;
        public Vector3[] vars;

        public GameObject coinPrefab;
        public float coinOffset;
        public float coinSpacing;
        public float coinInterval;
        public int coinCount;

        public void Update() {
            if (!Application.isPlaying) {
                Ferr2DT_PathTerrain t = GetComponent<Ferr2DT_PathTerrain>();
                Ferr2D_Path path = t.Path;
                var newPath = new System.Collections.Generic.List<Vector2>();

                for (int i = 0; i < steps; i++) {
                    // Samples X from 0 up to but not including size; size 1 and steps 10 give 0,
                    // 0.1, up to 0.9.
                    float X = size / steps * i;
                    newPath.Add(new Vector2(X * scale.x, (float) hillFunction(X) * scale.y));
                }

                path.pathVerts = newPath;
                t.Build(false);
            }
        }

        public void Start() {
            // Requiring a positive advance per group keeps the while loop from running forever.
            if (!Application.isPlaying || coinInterval + coinSpacing * coinCount <= 0) return;
            float x = 0;
            // With interval 5, spacing 1, count 3 and a width of 20, groups start at x 5, 13 and
            // 21, and the loop ends at 24.
            while (x < size * scale.x) {
                x+= coinInterval;
                for (int i = 0; i < coinCount; i++) {
                    putCoin(new Vector2(x, (float) hillFunction(x / scale.x) * scale.y + coinOffset));
                    x += coinSpacing;
                }
            }
        }

        private void putCoin(Vector2 pos) {
            GameObject coin = Instantiate(coinPrefab);
            coin.transform.position = pos;
        }

        public double hillFunction(double x) {
            double ret = 0;
            for (int i = 0; i < vars.Length; i++) {
                // vars[i].x scales the sine frequency, vars[i].y is the second Perlin coordinate
                // and vars[i].z the amplitude; an empty array gives 0.
                ret += Math.Sin(x * vars[i].x) * Mathf.PerlinNoise((float) x, vars[i].y) * vars[i].z;
            }

            return ret;
        }
    }
}
