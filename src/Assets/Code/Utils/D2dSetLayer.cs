/*
 * After a destructible splits, gives the first child of each resulting piece that piece's layer,
 * so children keep matching their pieces. The split listener exists only while the component is
 * enabled.
 */
using System.Collections.Generic;
using Destructible2D;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.Utils {
	[RequireComponent(typeof (D2dDestructible))]
	public class D2dSetLayer : MonoBehaviour {
		void OnEnable() {
			GetComponent<D2dDestructible>().OnEndSplit.AddListener(endSplit);
		}

		void OnDisable() {
			GetComponent<D2dDestructible>().OnEndSplit.RemoveListener(endSplit);
		}

		void endSplit(List<D2dDestructible> objects) {
			foreach (D2dDestructible d2dDestructible in objects) {
				if (d2dDestructible.transform.childCount > 0) {
					d2dDestructible.transform.GetChild(0).gameObject.layer = d2dDestructible.gameObject.layer;
				}
			}
		}
	}
}
