/*
 * In Awake, marks this object to survive scene loads.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	class DontDestroy : MonoBehaviour {
		void Awake() {
			DontDestroyOnLoad(this);
		}
	}
}
