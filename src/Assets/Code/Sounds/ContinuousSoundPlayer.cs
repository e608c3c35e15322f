/*
 * Starts and stops one looping sound through a ContinuousSoundHelper placed on its own new object
 * and tied to this one. It can also play each time the object is enabled.
 */
using UnityEngine;

namespace Assets.Code.Sounds
{
    class ContinuousSoundPlayer : MonoBehaviour
    {
        public ContinuousSoundInfo soundInfo;
        public bool playOnEnable;

        ContinuousSoundHelper playingAudio;

        public void init(ContinuousSoundInfo soundInfo, bool playOnEnable = false)
        {
            this.soundInfo = soundInfo;
            this.playOnEnable = playOnEnable;
        }

        public void play()
        {
            playWithVolume(1);
        }

        public void playWithVolume(float volume)
        {
            // A play while a sound is already running is ignored, so each player has at most one
            // helper.
            if (playingAudio) return;

            playingAudio = new GameObject("Continuous Sound").AddComponent<ContinuousSoundHelper>();
            // The helper gets this gameObject and the starting volume; setVolume later changes its
            // volumeMultiplier.
            playingAudio.init(gameObject, soundInfo, volume);
        }

        public void stop()
        {
            if(playingAudio)
            {
                playingAudio.stop();
                // Clearing the reference lets the next play start a new helper.
                playingAudio = null;
            }
        }

        public void OnEnable()
        {
            if(playOnEnable)
            {
                play();
            }
        }

        public void setVolume(float volume)
        {
            if(playingAudio)
            {
                playingAudio.volumeMultiplier = volume;
            }
        }
    }
}
