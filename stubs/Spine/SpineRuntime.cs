// Stand-in for the Spine C# runtime (namespace Spine, Esoteric Software): a small data model of skeletons,
// slots, skins, attachments, atlases and animation tracks. No bones, no rendering. Everything is buildable in
// code (there are no skeleton or atlas files here): e.g. a SkeletonData with SlotData and Skins, where skins[0]
// is the default skin as in an exported skeleton.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
  public class ExposedList<T> : IEnumerable<T> {
    public T[] Items = new T[0];
    public int Count;

    public void Add(T item) {
      if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Count * 2));
      Items[Count++] = item;
    }

    public IEnumerator<T> GetEnumerator() {
      for (var i = 0; i < Count; i++) yield return Items[i];
    }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public class SkeletonData {
    public string name;
    public ExposedList<SlotData> slots = new ExposedList<SlotData>();
    public ExposedList<Skin> skins = new ExposedList<Skin>();
    public Skin defaultSkin;
  }

  public class SlotData {
    public int index;
    public string name;
    public string attachmentName; // the attachment shown in the setup pose

    public SlotData(int index, string name) {
      this.index = index;
      this.name = name;
    }

    public string Name { get { return name; } }
  }

  public class Skin {
    public string name;
    readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

    public Skin(string name) { this.name = name; }

    public void AddAttachment(int slotIndex, string name, Attachment attachment) {
      attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
    }

    public Attachment GetAttachment(int slotIndex, string name) {
      Attachment a;
      attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out a);
      return a;
    }

    // On a skin change: slots showing an attachment of the old skin get this skin's one of the same name.
    internal void attachAll(Skeleton skeleton, Skin oldSkin) {
      foreach (var e in oldSkin.attachments) {
        var slot = skeleton.slots.Items[e.Key.Key];
        if (slot.attachment != e.Value) continue;
        var a = GetAttachment(e.Key.Key, e.Key.Value);
        if (a != null) slot.attachment = a;
      }
    }
  }

  public abstract class Attachment {
    public string Name { get; private set; }
    public object RendererObject { get; set; } // the AtlasRegion drawn
    protected Attachment(string name) { Name = name; }
  }

  public class RegionAttachment : Attachment {
    public RegionAttachment(string name) : base(name) {}
  }

  public class MeshAttachment : Attachment {
    public MeshAttachment(string name) : base(name) {}
  }

  public class SkinnedMeshAttachment : Attachment {
    public SkinnedMeshAttachment(string name) : base(name) {}
  }

  public class Skeleton {
    public SkeletonData data;
    public ExposedList<Slot> slots = new ExposedList<Slot>();
    public Skin skin;

    public Skeleton(SkeletonData data) {
      this.data = data;
      foreach (var slotData in data.slots) slots.Add(new Slot(slotData, this));
      foreach (var slot in slots) slot.SetToSetupPose();
    }

    public ExposedList<Slot> Slots { get { return slots; } }

    public Slot FindSlot(string slotName) {
      foreach (var slot in slots) if (slot.data.name == slotName) return slot;
      return null;
    }

    public void SetSkin(Skin newSkin) {
      if (newSkin != null) {
        if (skin != null) newSkin.attachAll(this, skin);
        else {
          foreach (var slot in slots) {
            var name = slot.data.attachmentName;
            var a = name == null ? null : newSkin.GetAttachment(slot.data.index, name);
            if (a != null) slot.attachment = a;
          }
        }
      }
      skin = newSkin;
    }

    public Attachment GetAttachment(int slotIndex, string attachmentName) {
      if (attachmentName == null) return null;
      var a = skin == null ? null : skin.GetAttachment(slotIndex, attachmentName);
      if (a == null && data.defaultSkin != null) a = data.defaultSkin.GetAttachment(slotIndex, attachmentName);
      return a;
    }
  }

  public class Slot {
    public SlotData data;
    public Skeleton skeleton;
    public Attachment attachment;
    public float r = 1, g = 1, b = 1, a = 1;
    public float r2, g2, b2; // second (dark) colour of two-colour tinting

    public Slot(SlotData data, Skeleton skeleton) {
      this.data = data;
      this.skeleton = skeleton;
    }

    public SlotData Data { get { return data; } }

    public Attachment Attachment {
      get { return attachment; }
      // This stub only assigns the attachment; Spine's setter also restarts the slot's attachment
      // time and clears its deform vertices.
      set { attachment = value; }
    }

    public void SetColor(Color color) {
      r = color.r;
      g = color.g;
      b = color.b;
      a = color.a;
    }

    public void Set2Colors(Color color1, Color color2) {
      r = color1.r;
      g = color1.g;
      b = color1.b;
      r2 = color2.r;
      g2 = color2.g;
      b2 = color2.b;
    }

    /// <summary>
    /// Resets to a fixed white colour and a black dark colour; Spine copies both colours from the
    /// slot data's setup colours.
    /// </summary>
    public void SetToSetupPose() {
      r = g = b = a = 1;
      r2 = g2 = b2 = 0;
      attachment = skeleton.GetAttachment(data.index, data.attachmentName);
    }
  }

  public class AnimationStateData {
    public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
    public SkeletonData SkeletonData { get; private set; }
  }

  public class TrackEntry {
    public string animationName;
    public bool loop;
    public float time;
  }

  // Tracks by index, each playing an animation by name; time advances with Update. With no bones, Apply poses nothing.
  public class AnimationState {
    readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();

    public AnimationState(AnimationStateData data) { Data = data; }

    public AnimationStateData Data { get; private set; }

    /// <summary>
    /// Any name is accepted and no animation is looked up; Spine's SetAnimation by name throws when
    /// the skeleton data has no animation of that name.
    /// </summary>
    public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
      while (tracks.Count <= trackIndex) tracks.Add(null);
      return tracks.Items[trackIndex] = new TrackEntry { animationName = animationName, loop = loop };
    }

    public TrackEntry GetCurrent(int trackIndex) {
      return trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;
    }

    public void ClearTrack(int trackIndex) {
      if (trackIndex < tracks.Count) tracks.Items[trackIndex] = null;
    }

    /// <summary>
    /// Only adds delta to each track's time, so no track ever ends, loops back, mixes or fires
    /// events, unlike Spine's AnimationState.
    /// </summary>
    public void Update(float delta) {
      foreach (var entry in tracks) if (entry != null) entry.time += delta;
    }

    public void Apply(Skeleton skeleton) {}
  }

  public class Event {}

  public class AtlasPage {
    public string name;
    public object rendererObject; // the page's Material
  }

  public class AtlasRegion {
    public AtlasPage page;
    public string name;
    public int width, height;
    public float u, v, u2, v2;
  }

  public class Atlas {
    readonly List<AtlasRegion> regions; // each names its page

    public Atlas(List<AtlasRegion> regions) { this.regions = regions; }

    public AtlasRegion FindRegion(string name) {
      foreach (var region in regions) if (region.name == name) return region;
      return null;
    }
  }
}
