/*
 * On Start, switches the tween of every DOTween animation component in this object and its
 * children to advance in the physics step.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

namespace Assets.Code.Utils {
	public class DOTweenFixedUpdate : MonoBehaviour {
		void Start() {
			ABSAnimationComponent[] absas = GetComponentsInChildren<ABSAnimationComponent>();
			foreach (ABSAnimationComponent absa in absas) {
				DG.Tweening.Tween tween = absa.tween;
				if (tween == null) continue;
				tween.SetUpdate(DG.Tweening.UpdateType.Fixed);
			}
		}
	}
}
