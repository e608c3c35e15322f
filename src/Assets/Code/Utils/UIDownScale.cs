/*
 * Shrinks the object to downScale of its size while a pointer is held down on it and restores the
 * size when the pointer goes up. Applied in LateUpdate on top of whatever scale other components
 * (e.g. SinusoidScale) set during the frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.Utils {
	public class UIDownScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		public float downScale = 0.9f;
		bool down;
		Vector3 normal, applied;

		void Awake() {
			normal = applied = transform.localScale;
		}

		public void OnPointerDown(PointerEventData eventData) { down = true; }

		public void OnPointerUp(PointerEventData eventData) { down = false; }

		void LateUpdate() {
			// A scale other than the one applied last frame was set by someone else: it is the new normal size.
			if (!transform.localScale.Equals(applied)) normal = transform.localScale;
			applied = transform.localScale = down ? normal * downScale : normal;
		}

		void OnDisable() {
			down = false;
			transform.localScale = applied = normal;
		}
	}
}
