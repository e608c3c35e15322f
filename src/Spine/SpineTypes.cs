/*
 * Shared Spine types: attachment kinds, blend modes and texture wrapping, a loader that loads
 * atlas pages by path and unloads textures, and a Timeline applied to a skeleton between two times
 * while collecting events.
 */
namespace Spine {
  public enum AttachmentType {
    region,
    boundingbox,
    mesh,
    skinnedmesh
  }

  public enum BlendMode {
    normal,
    additive,
    multiply,
    screen
  }

  public interface TextureLoader {
    void Load(AtlasPage page, string path);
    void Unload(object texture);
  }

  public enum TextureWrap {
    MirroredRepeat,
    ClampToEdge,
    Repeat
  }

  public interface Timeline {
    void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
  }
}
