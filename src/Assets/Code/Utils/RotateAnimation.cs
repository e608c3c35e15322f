/*
 * Spins the object by rotation degrees per second in the chosen space each frame; reset restores
 * the local rotation captured in Start.
 */
using UnityEngine;

namespace Assets.Code.Utils
{
    public class RotateAnimation : MonoBehaviour
    {
        public Vector3 rotation;
        public Space space = Space.Self;

        private Quaternion initial;

        internal void Start()
        {
            initial = transform.localRotation;
        }

        internal void Update()
        {
            transform.Rotate(rotation * Time.deltaTime, space);
        }

        public void reset()
        {
            transform.localRotation = initial;
        }
    }
}
