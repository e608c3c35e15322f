/*
 * Holds the assets for each game type as set in the inspector: world bindings, background music
 * and its volume, and a back button sprite. The pony variant adds a customize-screen prefab.
 */
using Assets.Code.Pony;
using AdvancedInspector;
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code {
  public class DataForGameType : MonoBehaviour {
    public WorldBinding[] worlds;

    public AudioClip backgroundAudio;
    public float backgrounAudioVolume = 1f;

    public Sprite customBackButton;
  }

  public class DataForGameTypePony : DataForGameType {
    public PonyCustomizeScreen ponyScreenPrefab;
  }
}
