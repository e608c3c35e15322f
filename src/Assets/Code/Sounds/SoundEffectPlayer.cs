/*
 * Plays a one-shot SoundInfo scaled by the given volume, either on request or each time the object
 * is enabled while playOnEnable is set.
 */
using UnityEngine;

namespace Assets.Code.Sounds
{
    class SoundEffectPlayer : MonoBehaviour
    {
        public SoundInfo soundInfo;
        public bool playOnEnable;

        public void play()
        {
            playWithVolume(1);
        }

        public void playWithVolume(float volume)
        {
            soundInfo.play(volume);
        }

        public void OnEnable()
        {
            if (playOnEnable)
            {
                play();
            }
        }
    }
}
