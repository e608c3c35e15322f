/*
 * Plays a looping sound on its own GameObject and follows a target. init starts playback, and each
 * LateUpdate sets the volume from the target's position. Once the target is gone or inactive, or
 * stop has cleared it, the volume fades by 10 per second and the object destroys itself when
 * nearly silent.
 */
using UnityEngine;

namespace Assets.Code.Sounds {
  public class ContinuousSoundHelper : MonoBehaviour {
    Transform target;
    ContinuousSoundInfo soundInfo;
  
    [System.NonSerialized]
    public float volumeMultiplier = 1;

    AudioSource audio;

    public void init(GameObject go, ContinuousSoundInfo soundInfo, float volumeMultiplier) {
      target = go.transform;
      this.soundInfo = soundInfo;
      this.volumeMultiplier = volumeMultiplier;

      audio = soundInfo.play(gameObject, calculateVolume());
    }

    float calculateVolume() {
      return soundInfo.calculateVolume(target.position) * volumeMultiplier;
    }

    void LateUpdate() {
      if (target && target.gameObject.activeInHierarchy && audio) {
        audio.volume = calculateVolume();
      } else {
        if (audio.volume < 0.000001) {
          Destroy(gameObject);
        }
        // At volume 1 the fade takes about 0.1 s. The destroy check comes before this step, so
        // destruction happens on the frame after the volume reaches zero.
        audio.volume = Mathf.MoveTowards(audio.volume, 0, Time.deltaTime * 10);
      }
    }

    public void stop() {
      target = null;
    }
  }
}
