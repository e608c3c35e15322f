/*
 * Keeps a RectTransform at a fixed width-to-height ratio by rewriting one axis of its sizeDelta
 * whenever its dimensions change. calculateRatio, exposed in the inspector by the Inspect
 * attribute, stores the current ratio.
 */
using AdvancedInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[AdvancedInspector(true), RequireComponent(typeof(RectTransform))]
	public class UIKeepAspect : UIBehaviour
	{
		public Type resizeType = Type.RESIZE_WIDTH;

		public float ratio = 1f;

		private RectTransform rt;

		public enum Type
		{
			RESIZE_WIDTH,
			RESIZE_HEIGHT
		}

		[Inspect]
		private void calculateRatio()
		{
			var rt = this.GetComponent<RectTransform>();
			ratio = rt.rect.width / rt.rect.height;
		}

		protected override void OnRectTransformDimensionsChange()
		{
			if (rt == null)
			{
				rt = this.GetComponent<RectTransform>();
			}

			var sizeDelta = rt.sizeDelta;
			if (resizeType == Type.RESIZE_HEIGHT)
			{
				// Example: ratio 2 and width 300 give height 150. The ratio must not be zero here.
				sizeDelta.y = rt.rect.width / ratio;
			}
			else if (resizeType == Type.RESIZE_WIDTH)
			{
				sizeDelta.x = rt.rect.height * ratio;
			}
			rt.sizeDelta = sizeDelta;
		}
	}
}
