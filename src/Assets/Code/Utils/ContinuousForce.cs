/*
 * Pushes a Rigidbody2D with the constant force movement every physics step, using
 * ForceMode2D.Force so the push is applied over the step's duration.
 */
using UnityEngine;

namespace Assets.Code.Utils {
    [RequireComponent(typeof(Rigidbody2D))]
    public class ContinuousForce : MonoBehaviour {
        private Rigidbody2D body;
        [SerializeField] private Vector2 movement = Vector2.right;

        internal void Start() {
            body = GetComponent<Rigidbody2D>();
        }

        internal void FixedUpdate() {
            body.AddForce(movement, ForceMode2D.Force);
        }
    }
}
