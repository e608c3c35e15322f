/*
 * Gives Spine attachments and atlas meshes materials built from a prototype while keeping the
 * original texture. attachmentUpdateMaterial records each attachment's first atlas region in a
 * static dictionary, converts that region through convertRegion and stores the result back.
 * Because the original is recorded only once, later calls convert from it rather than from an
 * earlier result. convertMaterial, also used by SpineAtlasRenderer, gets its material from a
 * static MaterialCache keyed by the original material's instance ID.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Spine {
  public class SpineAttachmentMaterial {
    /// <summary>
    /// Shared by every caller for the app's lifetime; the callback given to it does nothing.
    /// </summary>
    static readonly MaterialCache<int> matCache = new MaterialCache<int>((mat, _) => {});
    /// <summary>
    /// Maps each attachment seen so far to its region before any conversion, or to null for a null
    /// or unsupported attachment; nothing here removes entries.
    /// </summary>
    static readonly Dictionary<global::Spine.Attachment, global::Spine.AtlasRegion> originalAttachmentRegions =
      new Dictionary<global::Spine.Attachment, global::Spine.AtlasRegion>();
    
    public static void attachmentUpdateMaterial(global::Spine.Attachment attachment, Material materialPrototype) {
      // Only the first call records the region, so a second call with another prototype still
      // starts from the original material rather than the converted one.
      if (!originalAttachmentRegions.ContainsKey(attachment)) {
        originalAttachmentRegions.Add(attachment, attachmentGetAtlasRegion(attachment));
      }
      var originalRegion = originalAttachmentRegions[attachment];
      // Attachments whose region couldn't be read are left untouched.
      if (originalRegion == null) return;
      var region = convertRegion(originalRegion, materialPrototype);
      attachmentSetAtlasRegion(attachment, region);
    }

    public static global::Spine.AtlasRegion convertRegion(global::Spine.AtlasRegion originalRegion, Material materialPrototype) {
      var mat = convertMaterial((Material) originalRegion.page.rendererObject, materialPrototype);
      // The new region carries only a page whose renderer object is the converted material; every
      // other region and page field keeps its default value.
      return new global::Spine.AtlasRegion {
        page = new global::Spine.AtlasPage {
          rendererObject = mat
        }
      };
    }

    public static Material convertMaterial(Material originalMaterial, Material materialPrototype) {
      // The instance ID identifies the original material, so two originals that share a texture
      // still get different keys.
      var texId = originalMaterial.GetInstanceID();
      var mat = matCache.add(materialPrototype, texId);
      // The main texture is set on every call, so the returned material always shows the
      // original's texture.
      mat.mainTexture = originalMaterial.mainTexture;
      return mat;
    }

    static global::Spine.AtlasRegion attachmentGetAtlasRegion(global::Spine.Attachment attachment) {
      if (attachment == null) return null;
      // Region, mesh and skinned-mesh attachments each expose RendererObject separately, so each
      // is checked and cast in turn; any other type yields null.
      if (attachment is global::Spine.RegionAttachment) {
        var attachmentCast = (global::Spine.RegionAttachment) attachment;
        return (global::Spine.AtlasRegion) attachmentCast.RendererObject;
      } else if (attachment is global::Spine.MeshAttachment) {
        var attachmentCast = (global::Spine.MeshAttachment) attachment;
        return (global::Spine.AtlasRegion) attachmentCast.RendererObject;
      } else if (attachment is global::Spine.SkinnedMeshAttachment) {
        var attachmentCast = (global::Spine.SkinnedMeshAttachment) attachment;
        return (global::Spine.AtlasRegion) attachmentCast.RendererObject;
      }

      return null;
    }

    static void attachmentSetAtlasRegion(global::Spine.Attachment attachment, global::Spine.AtlasRegion region) {
      if (attachment == null) return;
      // Mirrors attachmentGetAtlasRegion: other attachment types are ignored.
      if (attachment is global::Spine.RegionAttachment) {
        var attachmentCast = (global::Spine.RegionAttachment) attachment;
        attachmentCast.RendererObject = region;
      } else if (attachment is global::Spine.MeshAttachment) {
        var attachmentCast = (global::Spine.MeshAttachment) attachment;
        attachmentCast.RendererObject = region;
      } else if (attachment is global::Spine.SkinnedMeshAttachment) {
        var attachmentCast = (global::Spine.SkinnedMeshAttachment) attachment;
        attachmentCast.RendererObject = region;
      }
    }
  }
}
