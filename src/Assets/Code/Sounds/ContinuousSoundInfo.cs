/*
 * Sound asset for loops whose volume depends on distance. play starts the optional preloop clip
 * once, then the loop clip with the preloop length as its final argument. calculateVolume maps
 * distance from the main camera through curve.
 */
using AdvancedInspector;
using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code.Sounds {
  [CreateAssetMenu]
  [AdvancedInspector]
  public class ContinuousSoundInfo : SoundInfoBase {

    public AudioClip optionalPreloop;
    public AudioClip loop;

    public AnimationCurve curve;

    public float maxDistance = 50;

    public AudioSource play(GameObject go, float volume) {
      var preloopLen = 0f;
      if (optionalPreloop) {
        preloopLen = optionalPreloop.length;
        base.inrernalPlay(optionalPreloop, go, 1, volume, false);
      }

      // preloopLen stays 0 when there is no preloop clip.
      return base.inrernalPlay(loop, go, 1, volume, true, preloopLen);
    }

    public float calculateVolume(Vector3 position) {
      var camPos = CameraFinder.mainCameraPos;
      // The cast to Vector2 drops depth. For example, distance 25 with maxDistance 50 evaluates
      // the curve at 0.5.
      var distance = ((Vector2) (camPos - position)).magnitude;

      var volume = curve.Evaluate(distance / maxDistance);
      
      // Results below 0.02 are forced to silence.
      if (volume < 0.02) volume = 0;

      return volume;
    }
  }
}
