/*
 * On Start, loads the scene at build index scene.
 */
using UnityEngine;

namespace Assets.Code.Utils {
	public class LoadScene : MonoBehaviour {
		public int scene = 1;

		void Start () {
			Application.LoadLevel(scene);
		}
	}
}
