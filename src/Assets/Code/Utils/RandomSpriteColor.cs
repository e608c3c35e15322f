/*
 * On Start, tints the sprite with a random color between from and to, blended in HSV when hsv is
 * set and in RGB otherwise.
 */
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Utils {
	[RequireComponent(typeof (SpriteRenderer))]
	public class RandomSpriteColor : MonoBehaviour {
		public bool hsv = true;
		public Color from;
		public Color to;

		void Start () {
			SpriteRenderer renderer = GetComponent<SpriteRenderer>();
			Color from = this.from;
			Color to = this.to;
			if (hsv) {
				from = from.RGBToHSV();
				to = to.RGBToHSV();
			}
			Color color = Color.Lerp(from, to, Random.value);
			if (hsv) {
				color = color.HSVToRGB();
			}
			renderer.color = color;
		}
	}
}
