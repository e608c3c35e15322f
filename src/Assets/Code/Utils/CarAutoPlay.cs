/*
 * Drives a BaseCar without player input: it initialises the car at Start, then passes the go flag,
 * which setGo changes, on each physics step.
 */
using UnityEngine;

namespace Assets.Code.Utils {
    public class CarAutoPlay : MonoBehaviour {
        public BaseCar boat;

        public bool go;

        internal void Start() {
            boat.init(false);
        }

        internal void FixedUpdate() {
            boat.updatePhysics(go, false, 0);
        }

        public void setGo(bool go) {
            this.go = go;
        }
    }
}
