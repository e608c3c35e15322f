/*
 * Holds three private fields and defines no behaviour.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	class MouseDrag : MonoBehaviour {
		Rigidbody2D body;
		Vector3 localPos;
		Vector3 mousePos;
	}
}
