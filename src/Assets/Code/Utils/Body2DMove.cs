/*
 * Moves and turns a Rigidbody2D at a constant rate each physics step with MovePosition and
 * MoveRotation, so movement is in units per second and rotationSpeed in degrees per second;
 * movement (2,0) with a 0.02 s step advances 0.04 units per step.
 */
using UnityEngine;

namespace Assets.Code.Utils {
    [RequireComponent(typeof(Rigidbody2D))]
    public class Body2DMove : MonoBehaviour {
        private Rigidbody2D body;
        [SerializeField] private Vector2 movement = Vector2.right;
        [SerializeField] private float rotationSpeed = 0;

        internal void Start() {
            body = GetComponent<Rigidbody2D>();
        }

        internal void FixedUpdate() {
            if (movement.x != 0 || movement.y != 0) {
                body.MovePosition(body.position + movement * Time.fixedDeltaTime);
            }

            if (rotationSpeed != 0) {
                body.MoveRotation(body.rotation + rotationSpeed * Time.fixedDeltaTime);
            }
        }
    }
}
