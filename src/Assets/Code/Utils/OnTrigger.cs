/*
 * Components that react when something enters a 2D trigger or collides, mostly only when the other
 * object is on the car body or wheel layer. Depending on the type they send an analytics event,
 * switch a behaviour or GameObject, apply an impulse, set a velocity or invoke a UnityEvent. Most
 * keep a cooldown in Time.time that starts at float.MinValue, so the first hit passes and only
 * accepted hits restart it. The force and velocity types also notify PlayScreen when a car body or
 * wheel is pushed.
 */
using System;
using com.beltelor.ObroVia;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Assets.Code.Utils {
    public class AnalyticsOnTrigger : MonoBehaviour {
        public string action;
        public string label;
        public float cooldown = 1;
        private float lastTrigger = float.MinValue;

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (Time.time - lastTrigger < cooldown) return;

            if (collision.gameObject.layer == Layer.BODY || collision.gameObject.layer == Layer.WHEEL ) {
                lastTrigger = Time.time;
                // Sends one event per accepted entry, with the category "Custom trigger" and this
                // component's action and label.
                ObroVia.instance.analytics.Event("Custom trigger", action, label);
            }
        }
    }

    public class DisableEnableBehaviourOnTrigger : MonoBehaviour {
        public Behaviour behaviour;
        public bool enable;
        public bool logDebugStatements = false;

        internal void Start() {
            if (behaviour == null) {
                if (Log.isInfo) Log.info("Behaviour not assigned: " + name);
                // Without a target the component removes itself, so later entries do nothing.
                Object.Destroy(this);
             }
        }

        internal void OnTriggerEnter2D(Collider2D collision) {
            // Gated by the per-component flag and Log.isDebug, so string.Format runs only when
            // both are on.
            if (logDebugStatements && Log.isDebug) Log.rdebug(string.Format("{0}: TriggerEnter2D({1}", name, collision));

            if (behaviour == null) return;
            if (collision.gameObject.layer == Layer.BODY || collision.gameObject.layer == Layer.WHEEL ) {
                if (logDebugStatements && Log.isDebug) Log.rdebug(string.Format("{0}: {1} enabled = {2} -> {3}", name, behaviour, behaviour.enabled, enable));
                // No cooldown: every entry by a car body or wheel sets the flag again.
                behaviour.enabled = enable;
            }
        }
    }

    public class DisableEnableGOOnTrigger : MonoBehaviour {
        public GameObject go;
        public bool enable = false;

        internal void Start() {
            if (go == null) {
                if (Log.isInfo) Log.info("GameObject not assigned: " + name);
                Object.Destroy(this);
             }
        }

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (collision.gameObject == null) return;
            if (collision.gameObject.layer == Layer.BODY || collision.gameObject.layer == Layer.WHEEL ) {
                // Activates or deactivates go to match enable on each entry by a car body or
                // wheel.
                if (go != null) go.SetActive(enable);
            }
        }
    }

    public class EnableOnTrigger : MonoBehaviour {
        public float cooldown = 1;
        private float lastTrigger = float.MinValue;
        public MonoBehaviour behaviour;

        internal void Start() {
            if (behaviour == null) {
                if (Log.isInfo) Log.info("Behaviour not assigned: " + name);
                Object.Destroy(this);
             }
        }

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (Time.time - lastTrigger < cooldown) return;

            if (collision.gameObject.layer == Layer.BODY || collision.gameObject.layer == Layer.WHEEL ) {
                lastTrigger = Time.time;
                // Enables every MonoBehaviour on the GameObject that holds behaviour, not only
                // behaviour itself.
                var behaviours = behaviour.GetComponents<MonoBehaviour>();
                foreach (var b in behaviours) {
                    b.enabled = true;
                }
            }
        }
    }

    class ForceOnCollision : MonoBehaviour {
        public bool onlyCar = true;
        public Vector2 force = new Vector2(0, 10);
        public float torque = 0;
        public float cooldown = 1f;
        private float lastTrigger = float.MinValue;

        internal void OnCollisionEnter2D(Collision2D collision) {
            if (Time.time - lastTrigger < cooldown) return;

            // Objects without a Rigidbody2D are ignored.
            if (!collision.rigidbody) return;
            var body = collision.rigidbody;

            var go = collision.gameObject;
            bool isCar = go.layer == Layer.BODY;

            bool isCarMesh = go.layer == Layer.WHEEL;
            // A wheel hit is redirected to the nearest ancestor on the body layer, so the impulse
            // goes to the car body; if none is found the hit is ignored.
            if (isCarMesh) {
                if (!findCarBody(ref go)) return;
                body = go.GetComponent<Rigidbody2D>();
                isCar = true;
                isCarMesh = false;
            }

            if (!body) return;
            // With onlyCar false any rigidbody is pushed, but only car hits notify PlayScreen.
            if (!onlyCar || isCar) {
                if (isCar) Code.Screens.PlayScreen.instance.gotForce();
                lastTrigger = Time.time;
                body.AddForce(force, ForceMode2D.Impulse);
                if (torque != 0) body.AddTorque(torque, ForceMode2D.Impulse);
            }
        }

        /// <summary>
        /// Walks from go through its parents up to the root and, on success, replaces go with the
        /// first object on the body layer.
        /// </summary>
        private static bool findCarBody(ref GameObject go) {
            for (GameObject g = go; g != null; g = g.transform.parent != null ? g.transform.parent.gameObject : null) {
                if (g.layer == Layer.BODY) {
                    go = g;
                    return true;
                }
            }
            return false;
        }
    }

    class ForceOnTrigger : MonoBehaviour {
        public bool onlyCarBody = true;
        public Vector2 force = new Vector2(0, 10);
        public float torque = 0;
        public float cooldown = 1f;
        private float lastTrigger = float.MinValue;

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (Time.time - lastTrigger < cooldown) return;

            bool isCar = collision.gameObject.layer == Layer.BODY;
            // With onlyCarBody set, a wheel alone does not pass; with it cleared, a wheel entry is
            // pushed and also notifies PlayScreen.
            if (!onlyCarBody || isCar) {
                if (isCar ||collision.gameObject.layer == Layer.WHEEL ) Code.Screens.PlayScreen.instance.gotForce();
                // The cooldown is stamped before the rigidbody check, so an entry without an
                // attached body still starts it.
                lastTrigger = Time.time;
                if (!collision.attachedRigidbody) return;
                collision.attachedRigidbody.AddForce(force, ForceMode2D.Impulse);
                if (torque != 0) collision.attachedRigidbody.AddTorque(torque, ForceMode2D.Impulse);
            }
        }
    }
    
    public class ForceOnTriggerLayer : MonoBehaviour {
        public Vector2 force = new Vector2(0, 10);
        public float torque = 0;
        public float cooldown = 1f;
        private float lastTrigger = float.MinValue;

        public LayerMask layerMask;

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (Time.time - lastTrigger < cooldown) return;
            int layer = collision.gameObject.layer;
            // The shift binds tighter than &, so this tests the layer's own bit in the mask: layer
            // 8 checks the bit worth 256.
            if ((1 << layer & layerMask) != 0) {
                if ( layer == Layer.BODY || layer== Layer.WHEEL) Code.Screens.PlayScreen.instance.gotForce();
                    lastTrigger = Time.time;
                collision.attachedRigidbody.AddForce(force, ForceMode2D.Impulse);
                if (torque != 0) collision.attachedRigidbody.AddTorque(torque, ForceMode2D.Impulse);
            }
        }
    }

    public class ForceOnTriggerTag : MonoBehaviour {
        public Vector2 force = new Vector2(0, 10);
        public float torque = 0;
        public float cooldown = 1f;
        public string tag;
        private float lastTrigger = float.MinValue;

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (Time.time - lastTrigger < cooldown) return;
            int layer = collision.gameObject.layer;
            // The tag compared here is this component's own field, checked against the tag of the
            // entering collider's GameObject.
            if (collision.CompareTag(tag)) {
                if ( layer == Layer.BODY || layer==Layer.WHEEL) Code.Screens.PlayScreen.instance.gotForce();
                lastTrigger = Time.time;
                collision.attachedRigidbody.AddForce(force, ForceMode2D.Impulse);
                if (torque != 0) collision.attachedRigidbody.AddTorque(torque, ForceMode2D.Impulse);
            }
        }
    }

    public class UnityEventOnTrigger : MonoBehaviour {
        public bool onlyOnce = true;
        public UnityEvent onTrigger;
        /// <summary>
        /// Set on first firing; only consulted when onlyOnce is true.
        /// </summary>
        private bool triggered;

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (onTrigger == null) return;
            if (onlyOnce && triggered) return;

            // Only the car body layer fires the event; with onlyOnce set, only the first such
            // entry does.
            if (collision.gameObject.layer == Layer.BODY) {
                triggered = true;
                onTrigger.Invoke();
            }
        }
    }

    public class UnityEventOnTriggerLayer : MonoBehaviour {
        public LayerMask layerMask;

        public bool onlyOnce = true;
        public UnityEvent onTrigger;
        private bool triggered;

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (onTrigger == null) return;
            if (onlyOnce && triggered) return;

            int layer = collision.gameObject.layer;
            // Any object on a layer in layerMask fires the event, with no cooldown.
            if ((1 << layer & layerMask) == 0) return;
            triggered = true;
            onTrigger.Invoke();
        }
    }

    class VelocityOnTrigger : MonoBehaviour {
        public bool onlyCarBody = true;
        public Vector2 velocity = new Vector2(0, 10);
        public float cooldown = 1f;
        private float lastTrigger = float.MinValue;

        internal void OnTriggerEnter2D(Collider2D collision) {

            if (Time.time - lastTrigger < cooldown) return;

            bool isCar = collision.gameObject.layer == Layer.BODY;
            if (!onlyCarBody || isCar) {
                if (isCar || collision.gameObject.layer == Layer.WHEEL ) Code.Screens.PlayScreen.instance.gotForce();
                lastTrigger = Time.time;
                // Replaces the body's velocity outright instead of adding to it, so its speed
                // before the entry is discarded.
                collision.attachedRigidbody.velocity = velocity;
            }
        }
    }
}
