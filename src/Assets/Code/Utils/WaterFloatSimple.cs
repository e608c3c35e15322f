/*
 * Keeps a car part afloat: while it is inside water (a trigger on the Water layer, or one tagged
 * mud) its body is pushed up by floatForce times its weight and slowed by drag, so it bobs at the
 * surface. Entering water splashes (WaterSplash) and tells splash subscribers the type: 1 water,
 * 2 mud.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
    [RequireComponent(typeof(Rigidbody2D))]
    public class WaterFloatSimple : MonoBehaviour {
        public float floatForce = 1.5f;
        public float drag = 2f;
        // Splash strength per unit of speed on entering.
        public float splashStrength = 0.1f;

        public IObservable<int> splash => _splash ?? (_splash = new Subject<int>());

        private Subject<int> _splash;
        private Rigidbody2D body;
        private readonly HashSet<Collider2D> waters = new HashSet<Collider2D>();

        internal void Awake() {
            body = GetComponent<Rigidbody2D>();
        }

        internal void OnTriggerEnter2D(Collider2D other) {
            var type = other.CompareTag(Tag.MUD) ? 2 : other.gameObject.layer == Layer.WATER ? 1 : 0;
            if (type == 0 || !waters.Add(other)) return;
            WaterSplash.splash(transform.position, body.velocity.magnitude * splashStrength, type);
            _splash?.push(type);
        }

        internal void OnTriggerExit2D(Collider2D other) {
            waters.Remove(other);
        }

        internal void FixedUpdate() {
            if (waters.Count == 0) return;
            body.AddForce(-Physics2D.gravity * (body.mass * floatForce));
            body.velocity *= Mathf.Clamp01(1 - drag * Time.fixedDeltaTime);
        }
    }
}
