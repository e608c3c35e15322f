/*
 * Scales a RectTransform uniformly by its current width or height divided by a stored target size,
 * whenever its dimensions change. calculateTarget stores the current size on the chosen axis as
 * that target.
 */
using AdvancedInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[AdvancedInspector(true), RequireComponent(typeof(RectTransform))]
	public class UIScaleOnChage : UIBehaviour
	{
		public Type constraintType = Type.ON_WIDTH;

		public float target = 1f;

		private RectTransform rt;

		public enum Type
		{
			ON_WIDTH,
			ON_HEIGHT
		}

		[Inspect]
		private void calculateTarget()
		{
			var rt = this.GetComponent<RectTransform>();
			if (constraintType == Type.ON_WIDTH)
			{
				target = rt.rect.width;
			}
			else
			{
				target = rt.rect.height;
			}
		}

		protected override void OnRectTransformDimensionsChange()
		{
			if (rt == null)
			{
				rt = this.GetComponent<RectTransform>();
			}

			var ratio = 1f;
			if (constraintType == Type.ON_WIDTH)
			{
				// Example: target 400 and width 800 give localScale 2 on every axis. The target
				// must be nonzero.
				ratio = rt.rect.width / target;
			}
			else
			{
				ratio = rt.rect.height / target;
			}
			transform.localScale = Vector3.one * ratio;
		}
	}
}
