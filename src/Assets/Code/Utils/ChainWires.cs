/*
 * Stretches wire transforms between this object and previousObject at Start or on demand. For each
 * entry it converts both local attachment points to world space, centres the wire between them,
 * turns it along the gap and sets its X scale to scaleX times their distance.
 */
using System;
using AdvancedInspector;
using UnityEngine;

namespace Assets.Code.Utils {
    [AdvancedInspector(true)]
    public class ChainWires : MonoBehaviour {
        [Expandable(false)] public Transform previousObject;

        [Serializable]
        public class Data {
            [Expandable(false)] public Transform wire;
            public Vector3 position;
            public Vector3 otherPosition;
            public float scaleX;
        }

        public Data[] wires;

        internal void Start() {
            align();
        }

        [Inspect]
        private void align() {
            if (previousObject == null) return;
            foreach (var w in wires) {
                Vector3 otherPos = previousObject.TransformPoint(w.otherPosition);
                Vector3 pos = transform.TransformPoint(w.position);
                Vector3 mid = otherPos + (pos - otherPos) * 0.5f;
                w.wire.position =  mid;
                // LookRotation points Z along the wire and the -90 degree turn about Y maps local
                // X onto that direction.
                w.wire.rotation = Quaternion.LookRotation(pos - otherPos) * Quaternion.Euler(0, -90, 0);
                var s = w.wire.localScale;
                s.x = w.scaleX * (pos - otherPos).magnitude;
                w.wire.localScale = s;
            }
        }
    }
}
