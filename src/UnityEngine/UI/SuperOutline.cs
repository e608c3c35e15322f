/*
 * Draws an outline around UI graphics by adding count copies of the mesh in the effect colour,
 * spaced evenly around an ellipse whose radii are effectDistance.
 */
using System.Collections.Generic;
using Smooth.Pools;
using UnityEngine;

namespace UnityEngine.UI
{
	public class SuperOutline : Shadow
	{
		public int count = 8;

		protected SuperOutline()
		{ }

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			List<UIVertex> verts = ListPool<UIVertex>.Instance.Borrow();
			vh.GetUIVertexStream(verts);

			// Clamping keeps the angle step finite. For example, count 8 gives π/4, so copies sit
			// at 0°, 45°, 90° and so on.
			count = Mathf.Clamp(count, 1, 100);
			var angle = Mathf.PI * 2 / count;

			int start = 0;
			int end = verts.Count;
			for (int i = 0; i < count; i++)
			{
				var copyAngle = angle * i;
				ApplyShadow(verts, effectColor, start, verts.Count, Mathf.Cos(copyAngle) * effectDistance.x, Mathf.Sin(copyAngle) * effectDistance.y);

				start = end;
				end = verts.Count;
			}

			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);

			ListPool<UIVertex>.Instance.Release(verts);
		}
	}
}
