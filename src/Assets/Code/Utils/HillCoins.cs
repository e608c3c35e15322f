/*
 * Spawns rows of coins along the hill ahead of the main camera. On a physics step where the camera
 * is within frameSize of lastGenerated, it skips interval, places count coins spacing apart at the
 * generator's scaled hill height plus coinOffset, and moves lastGenerated to the last coin.
 */
using UnityEngine;

namespace Assets.Code.Utils {
    public class HillCoins : MonoBehaviour {
        public HillGeneratorBase generator;
        public GameObject coinPrefab;
        public float interval = 100;
        public float spacing = 10;
        public float count = 10;
        public float coinOffset = 10;
        private float lastGenerated = 0;
        static private float frameSize = 100;

        public void Start() {
        }

        public void FixedUpdate() {
            Camera cam = Camera.main;
            if (cam == null) return;
            float camPos = cam.transform.position.x;
            if (camPos > lastGenerated - frameSize) {
                var currentX = lastGenerated;
                currentX += interval;
                // With lastGenerated 0, interval 100, spacing 10 and count 10, coins land at x 110
                // to 200, and the next row waits until the camera passes x 100.
                for (int i = 0; i < count; i++) {
                    currentX += spacing;
                    putCoin(new Vector2(currentX, (float) generator.hillFunctionScaled(currentX) + coinOffset));
                }
                lastGenerated = currentX;
            }
        }

        private void putCoin(Vector2 pos) {
            GameObject coin = Instantiate(coinPrefab);
            coin.transform.position = pos;
        }
    }
}
