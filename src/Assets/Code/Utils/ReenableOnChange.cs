/*
 * Gives subclasses a static helper that destroys a Unity object.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class ReenableOnChange : MonoBehaviour {
		protected static void destroySafe(Object obj) {
			Object.Destroy(obj);
		}
	}
}
