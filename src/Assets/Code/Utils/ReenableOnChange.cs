/*
 * Gives subclasses a static helper that destroys a Unity object.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class ReenableOnChange : MonoBehaviour {
		protected static void destroySafe(Object obj) {
			if (Application.isPlaying) Object.Destroy(obj);
			else Object.DestroyImmediate(obj);
		}
	}
}
