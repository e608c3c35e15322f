/*
 * Keeps two Ferr2D terrain pieces of width size leapfrogging under the main camera. terrain1 names
 * the rear piece and terrain2 the front one, and lastGenerated is the right edge of the front
 * piece; each move regenerates one piece's vertices and swaps the two names.
 */
using UnityEngine;

namespace Assets.Code.Utils {
    public class HillTerrain : MonoBehaviour {
        public HillGeneratorBase generator;
        public float size = 100;
        public float spacing = 10;
        public Ferr2DT_PathTerrain terrain1;
        public Ferr2DT_PathTerrain terrain2;

        private float lastGenerated;

        public void Start() {
            generateTerrain(terrain1, 0);
            generateTerrain(terrain2, size);
            lastGenerated = size * 2;
        }

        private void generateTerrain(Ferr2DT_PathTerrain terrain, float offset) {
            generator.generateSegment(terrain.Path.pathVerts, offset, offset + size, spacing);
            terrain.Build(false);
        }

        public void FixedUpdate() {
            Camera cam = Camera.main;
            if (cam == null) return;
            float camPos = cam.transform.position.x;
            // With size 100, Start leaves lastGenerated at 200; passing x 150 moves the rear piece
            // to 200 to 300 and sets lastGenerated to 300.
            if (camPos > lastGenerated - size / 2) {
                generateTerrain(terrain1, lastGenerated);
                lastGenerated += size;
                swapTerrans();
                return;
            }

            // Going back below lastGenerated minus 5/3 size (133.3 after that move) returns the
            // front piece to the rear; the gap between the two thresholds stops the pieces
            // flipping back and forth.
            if (camPos < lastGenerated - size * (5f / 3f)) {
                lastGenerated -= size;
                generateTerrain(terrain2, lastGenerated - size * 2);
                swapTerrans();
                return;
            }
        }

        private void swapTerrans() {
            Ferr2DT_PathTerrain t = terrain1;
            terrain1 = terrain2;
            terrain2 = t;
        }
    }
}
