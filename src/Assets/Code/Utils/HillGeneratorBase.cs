/*
 * Samples a hill curve into point lists. HillGeneratorBase maps x through scale into hillFunction,
 * which is flat zero here and is overridden by subclasses. generateSegment fills a list for a
 * range, and HillGeneratorDisplay draws such a list in the editor.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Logger;
using Smooth;
using UnityEngine;

namespace Assets.Code.Utils {
    public class HillGeneratorBase : MonoBehaviour {
        private static int MAX_STEPS = 100000;
        public Vector2 scale;

        public virtual void generateSegment(List<Vector2> points, double startX, double endX, double spacing) {
            points.Clear();
            double diff = endX - startX;
            // Steps is rounded down, so the real spacing diff/steps is at least the requested one;
            // the count is capped at MAX_STEPS.
            int steps = (int) (diff / spacing);
            if (steps > MAX_STEPS) {
                Log.info("generateSegment: too many steps " + steps);
                steps = MAX_STEPS;
            }

            // One extra point is added before startX and after endX: start 0, end 100 and spacing
            // 10 give 13 points from -10 to 110.
            for (int i = -1; i <= steps + 1; i++) {
                double X = startX + diff / steps * i;
                points.Add(new Vector2((float) X, (float) hillFunction(X / scale.x) * scale.y));
            }
        }

        public double hillFunctionScaled(double x) {
            return hillFunction(x / scale.x) * scale.y;
        }

        public virtual double hillFunction(double x) {
            return 0;
        }
    }

    [ExecuteInEditMode]
    public class HillGeneratorDisplay : MonoBehaviour {
        public HillGeneratorBase generator;
        public float size = 100;
        public float spacing = 10;

        private List<Vector2> list = new List<Vector2>();

        public void Update() {
            if (Application.isPlaying) return;
            if (generator == null) return;
            // Regenerated every editor frame, so changes to the generator show at once.
            generator.generateSegment(list, 0, size, spacing);
            for (int i = 0; i < list.Count - 1; i++) {
                Debug.DrawLine(list[i], list[i + 1]);
            }
        }
    }
}
