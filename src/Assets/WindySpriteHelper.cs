/*
 * Builds meshes from sprites and stores in their vertex colours each vertex's position within the
 * sprite plus a shift byte, caching one mesh per sprite, type and shift. getModifiedMesh builds a
 * mesh on first request and rebuilds it when forced or in edit mode, and regenerateAll rebuilds
 * every cached mesh. getDefaultMaterial lazily creates the one shared material on the
 * Sprites/Windy shader, which WindySpriteManager fills with wind settings each frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets
{
	public static class WindySpriteHelper
	{
		/// <summary>
		/// Cache key with value equality over the sprite reference, type and shift, so the same
		/// sprite with another shift gets its own mesh.
		/// </summary>
		public struct WindySpriteData
		{
			public readonly Sprite sprite;
			public readonly WindySprite.Type type;
			public readonly byte shift;

			public WindySpriteData(Sprite sprite, WindySprite.Type type, byte shift) {
				this.sprite = sprite;
				this.type = type;
				this.shift = shift;
			}

			public bool Equals(WindySpriteData other) {
				return Equals(sprite, other.sprite) && type == other.type && shift == other.shift;
			}

			public override bool Equals(object obj) {
				if (ReferenceEquals(null, obj)) return false;
				return obj is WindySpriteData && Equals((WindySpriteData) obj);
			}

			public override int GetHashCode() {
				unchecked {
					int hashCode = (sprite != null ? sprite.GetHashCode() : 0);
					hashCode = (hashCode * 397) ^ (int) type;
					hashCode = (hashCode * 397) ^ shift.GetHashCode();
					return hashCode;
				}
			}
		}

		private static readonly Dictionary<WindySpriteData, Mesh> cache = new Dictionary<WindySpriteData, Mesh>();
		private static Material defaultMaterial;

		private static void generateMesh(WindySpriteData spriteData, Mesh mesh) {
			var sprite = spriteData.sprite;
			mesh.vertices = sprite.vertices.Select(v => (Vector3) v).ToArray();
			mesh.triangles = sprite.triangles.Select(t => (int) t).ToArray();
			mesh.uv = sprite.uv;
			var vertices = mesh.vertices;
			var colors32 = new Color32[vertices.Length];
			var bounds = sprite.bounds;

			// Subtracting bounds min, which is relative to the pivot, maps each vertex into
			// 0..size on that axis.
			var diffFromPivotY = bounds.min.y;
			var diffFromPivotX = bounds.min.x;

			// One colour step is size over 255, so the span from min to max maps to 0..255. For
			// example, height 2 gives a vertex at min.y+1 red 127, because the byte cast truncates
			// 127.5.
			var lengthY = bounds.size.y / (255f);
			var lengthX = bounds.size.x / (255f);

			if (spriteData.type == WindySprite.Type.CIRCULAR) {
				var maxRadius = 0f;
				for (var i = 0; i < vertices.Length; i++) {
					maxRadius = Mathf.Max(maxRadius, vertices[i].magnitude);
				}

				// Red is the distance from the pivot, scaled so the farthest vertex gets 255.
				// Green is the horizontal position scaled by that red over 256, so vertices near
				// the pivot get little green.
				maxRadius /= (255f);

				for (var i = 0; i < vertices.Length; i++) {

					colors32[i].r = (byte) (vertices[i].magnitude / maxRadius);
					colors32[i].g = (byte) (((vertices[i].x - diffFromPivotX) / lengthX) * colors32[i].r / 256f);
					colors32[i].b = spriteData.shift;
				}
			}
			else if (spriteData.type == WindySprite.Type.LINEAR) {
				for (var i = 0; i < vertices.Length; i++) {
					colors32[i].r = (byte) ((vertices[i].y - diffFromPivotY) / lengthY);
					colors32[i].g = (byte) ((vertices[i].x - diffFromPivotX) / lengthX);
					colors32[i].b = spriteData.shift;
				}
			}
			mesh.colors32 = colors32;

			// HideAndDontSave keeps the generated mesh out of the hierarchy, unsaved, and not
			// unloaded with scenes.
			mesh.hideFlags = HideFlags.HideAndDontSave;
		}

		public static Material getDefaultMaterial() {
			if (defaultMaterial == null) {
				defaultMaterial = new Material(Shader.Find("Sprites/Windy"));
				defaultMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return defaultMaterial;
		}

		public static Mesh getModifiedMesh(WindySpriteData spriteData, bool force) {
			Mesh mesh;
			if (!cache.TryGetValue(spriteData, out mesh)) {
				mesh = new Mesh();
				generateMesh(spriteData, mesh);
				cache.Add(spriteData, mesh);
			}
			// In edit mode the cached mesh is rebuilt on every call, so it reflects the sprite's
			// current data.
			if (force || (Application.isEditor && !Application.isPlaying)) {
				mesh.Clear();
				generateMesh(spriteData, mesh);
			}

			return mesh;
		}

		public static void regenerateAll()
		{
			foreach (var pair in cache)
			{
				pair.Value.Clear();
				generateMesh(pair.Key, pair.Value);
			}
		}
	}
}
