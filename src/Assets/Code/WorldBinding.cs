/*
 * Per-world settings edited in the inspector: identity strings, screen prefabs, UI sprites and
 * colours, terrain, cars, camera and gravity numbers, optional sounds and per-level achievement
 * definitions. Its only logic is in small properties that resolve fallbacks or drive
 * AdvancedInspector visibility. sceneName falls back to prefix, worldSelectPlayIcon falls back to
 * playIcon, an achievement's value shows only for non-STAR types, and the achievements list shows
 * only in advanced mode.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Assets.Code.Screens;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code {
  [AdvancedInspector]
  public class WorldBinding : MonoBehaviour {
    /// <summary>
    /// The kind of goal an achievement describes; STAR is the only kind shown without a numeric
    /// value.
    /// </summary>
    public enum Type {
      TIME,
      STAR,
      BACKFLIPS,
      FRONTFLIPS
    }

    [Serializable]
    [Expandable(AlwaysExpanded = true)]
    public class LevelAchievments {
      [DisplayAsParent(false)]
      public Achievment achievement1 = new Achievment();
      [DisplayAsParent(false)]
      public Achievment achievement2 = new Achievment();
    }

    [Serializable]
    [AdvancedInspector]
    public class Achievment {
      public Type type;
      /// <summary>
      /// Shown in the inspector only when hasValue is true, that is, for every type except STAR.
      /// </summary>
      [Inspect("hasValue")] public int value;

      bool hasValue {
        get { return type != Type.STAR; }
      }
    }

    /// <summary>
    /// Backing field for prefix, editable only at the advanced inspector level or filled by
    /// setPrefixFromName.
    /// </summary>
    [SerializeField, Inspect(InspectorLevel.Advanced), Help(HelpType.Error,
      "This should never be changed after first release."
    )]
    string _prefix;

    /// <summary>
    /// Inspector action that copies the GameObject's name into the prefix field.
    /// </summary>
    [Inspect(InspectorLevel.Advanced)]
    void setPrefixFromName() {
      _prefix = name;
    }

    [Inspect, ReadOnly, Help(HelpType.Info, 
     "Prefix can be edited in advanced mode.\n" +
     "It is used in Batch offers and analytics."
    )]
    public string prefix {
      get { return _prefix; }
    }

    [SerializeField] bool useCustomSceneName;

    /// <summary>
    /// Visibility condition for _sceneName, so the custom name field appears only when it is in
    /// use.
    /// </summary>
    bool customSceneNameEnabled {
      get { return useCustomSceneName; }
    }

    [SerializeField, Inspect("customSceneNameEnabled")] string _sceneName;

    [Inspect, ReadOnly]
    public string sceneName {
      // Uses the custom scene name only when useCustomSceneName is ticked. With the box off and
      // prefix "desert", the result is "desert", whatever _sceneName holds.
      get { return useCustomSceneName ? _sceneName : prefix; }
    }

    public string label;
    public LevelFinishedScreen finishScreenPrefab;
    public LevelSelectScreen levelSelectScreenPrefab;

    public Sprite background;
    public Sprite levelButtonImage;
    public Color levelButtonColor;
    public Color worldTextColor;
    public Color worldTextOutline;
    public Color levelButtonOulineColor;
    public Color lockColor;
    public Color LBTextColor;
    
    public Sprite worldButton;

    public Sprite playIcon;
    public Sprite optionalPlayIconWorldSelect;

    public Sprite worldSelectPlayIcon {
      get {
        // Falls back to playIcon when no world-select icon has been assigned.
        return optionalPlayIconWorldSelect != null
          ? optionalPlayIconWorldSelect
          : playIcon;
      }
    }

    public Sprite lockIcon;
    [Header("Optional")]
    public Sprite lockIconLevelSelect;

    public Ferr2DT_TerrainMaterial terrain;
    public string androidSKU;

    public CarSprites[] cars;
    public BaseCar customCar;

    // camera
    public float cameraY = 0;
    public float carZ = 0;

    // physical
    public float gravity = -15;

    public bool advancedMode = false;

    /// <summary>
    /// Visibility condition for the achievements list below.
    /// </summary>
    bool isAdvanced {
      get { return advancedMode; }
    }

    public float initialCameraZoom = -28.3f;
    public float cameraSpeedZoom = .3f;
    public float cameraZoomChangeSpeed = 5;
    public float cameraMoveChangeSpeed = 100000;

    // Sounds

    [Serializable]
    public class HitSoundData {
      public Sprite sprite;
      public SoundInfo sound;
    }

    /// <summary>
    /// Same pairing as HitSoundData, but with a ContinuousSoundInfo, whose volume follows the
    /// distance from the camera.
    /// </summary>
    [Serializable]
    public class DriveSoundData {
      public Sprite sprite;
      public ContinuousSoundInfo sound;
    }

    [Group("Sounds", Description = "All sounds are optional")]
    public SoundInfo customCoinSound;
    [Group("Sounds")]
    public SoundInfo carShakeSound;
    [Group("Sounds")]
    public SoundInfo finishSound;
    /// <summary>
    /// The sound lists start empty rather than null.
    /// </summary>
    [Group("Sounds")]
    public List<HitSoundData> hitSoundData = new List<HitSoundData>();
    [Group("Sounds")]
    public List<DriveSoundData> driveSoundData = new List<DriveSoundData>();

    /// <summary>
    /// Hidden unless advancedMode is on; the hidden entries are still serialized because the field
    /// is public.
    /// </summary>
    [Inspect("isAdvanced")]
    public System.Collections.Generic.List<LevelAchievments> achievements;
  }
}
