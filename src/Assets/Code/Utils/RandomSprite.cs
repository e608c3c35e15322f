/*
 * On Awake, shows a sprite picked at random from choices on the required sprite renderer.
 */
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Utils {
	[RequireComponent(typeof (SpriteRenderer))]
	class RandomSprite : MonoBehaviour {
	    [SerializeField] Sprite[] choices;

	    [UsedImplicitly]
		void Awake() {
			var spriteRenderer = GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = this.choices.random().get;
		}
	}
}
