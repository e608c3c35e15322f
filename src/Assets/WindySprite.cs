/*
 * Draws sprite as a mesh whose vertex colours tell the shared Sprites/Windy material how far each
 * vertex sways (WindySpriteHelper); WindySpriteManager sets the wind on that material each frame.
 * LINEAR sways by height above the sprite's bottom (grass, reeds), CIRCULAR by distance from the
 * pivot (tree crowns). shift offsets the sway phase so neighbours do not move in step.
 */
using UnityEngine;

namespace Assets
{
	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	public class WindySprite : MonoBehaviour
	{
		public enum Type { CIRCULAR, LINEAR }

		public Sprite sprite;
		public Type type = Type.LINEAR;
		public byte shift;

		internal void Start()
		{
			GetComponent<MeshFilter>().mesh = WindySpriteHelper.getModifiedMesh(new WindySpriteHelper.WindySpriteData(sprite, type, shift), false);
			GetComponent<MeshRenderer>().sharedMaterial = WindySpriteHelper.getDefaultMaterial();
		}
	}
}
