/*
 * Caches Camera.main and looks it up again whenever the cached camera is missing or destroyed,
 * since Unity's == treats a destroyed camera as null; mainCameraPos gives Vector3.zero when no
 * camera exists.
 */
using UnityEngine;

namespace Assets.Code.Utils {
    public static class CameraFinder {
        private static Camera camera;

        public static Camera mainCamera {
            get {
                if (camera == null) {
                    if (Camera.main != null) {
                        camera = Camera.main;
                    }
                }
                return camera;
            }
        }

        public static Vector3 mainCameraPos {
            get {
                if (mainCamera) {
                    return mainCamera.transform.position;
                }
                return Vector3.zero;
            }
        }
    }
}
