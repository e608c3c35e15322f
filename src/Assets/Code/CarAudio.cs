/*
 * Plays a car's engine sound. init plays an optional start sound and schedules a looping clip to
 * begin after audioDelay seconds. fixedUpdate raises the pitch with body speed while going
 * forward, and when onlyOnTouch is set it fades the volume in only while a wheel touches
 * something.
 */
using Assets.Code.Sounds;
using UnityEngine;

namespace Assets.Code
{
    public class CarAudio : MonoBehaviour {
        public float volume = 1;
        public float initialPitch = 0.8f;
        public float speedPitch = 0.05f;
        public float maxPitch = 3f;
        public SoundInfo startEngine;
        public float touchFadeSpeed = 1;
        public float audioDelay;
        public AudioClip audioClip;
        public bool onlyOnTouch;

        private BaseCar car;
        private AudioSource audio;
        public void init(BaseCar car) {
            this.car = car;

            if(Settings.soundsEnabled.value && startEngine) {
                startEngine.play(1f);
            }

            audio = gameObject.AddComponent<AudioSource>();
            audio.clip = audioClip;
            audio.loop = true;
            audio.volume = volume;

            if (Settings.soundsEnabled.value) { 
                // PlayScheduled runs on the DSP clock, so the clip starts exactly audioDelay
                // seconds from now.
                audio.PlayScheduled(AudioSettings.dspTime + audioDelay);
            } else { 
                audio.Stop();
            }
        }

        public void fixedUpdate(bool goForward) {
            // Does nothing until init has supplied a car.
            if (car == null) return;
            float speed = car.body.velocity.magnitude;
            // Example: speed 10 with the default settings gives pitch 0.8 + 0.5 = 1.3, and any
            // value above maxPitch is capped.
            audio.pitch = initialPitch + (goForward ? speed * speedPitch : 0f);
            if (audio.pitch > maxPitch) audio.pitch = maxPitch;

            if(onlyOnTouch) {
                float v = 0f;
                // Layer mask -1 has every bit set, so contact with any layer counts.
                if (car.leftWheel.IsTouchingLayers(-1) || car.rightWheel.IsTouchingLayers(-1)) {
                    v = volume;
                } 
                // Lerping toward the target each step moves a fixed share of the remaining gap.
                // For example, touchFadeSpeed 1 with a 0.02 s step closes 2% of the gap per step.
                audio.volume = Mathf.Lerp(audio.volume, v, Time.fixedDeltaTime * touchFadeSpeed);
            }
        }
    }
}
