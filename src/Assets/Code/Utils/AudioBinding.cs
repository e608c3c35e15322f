/*
 * Plays one clip on a pooled AudioSource and hands itself back when done. Either play overload
 * records start and end times on the unscaled clock, sets clip and volume, starts playback and
 * schedules finish shortly after the end. FixedUpdate shapes the volume for fade-in and fade-out,
 * and finish stops the source and calls release so the owner can reuse the object.
 */
using System;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;

namespace Assets.Code.Utils {
    public class AudioBinding : MonoBehaviour {
        public AudioSource audioSource;
        /// <summary>
        /// Exponent applied to the linear fade fraction before it becomes the source volume; for
        /// example a fraction of 0.5 gives a volume of about 0.32.
        /// </summary>
        private const float setExponent = 1.660964f;
        private const float getExponent = 0.60206f;
        
        /// <summary>
        /// Times come from Time.unscaledTime, so fades keep running while the game's time scale is
        /// changed or zero.
        /// </summary>
        private float fadeInDuration = 0, fadeOutDuration = 0, endTime, startTime, maxVolume;

        /// <summary>
        /// Called by finish to hand this binding back; it has to be set before the first play, as
        /// AudioPlayer does when creating copies.
        /// </summary>
        public Action<AudioBinding> release;

        internal void Awake() {
            // Keeps the pooled object across scene loads, so a binding still playing survives a
            // scene change.
            DontDestroyOnLoad(this);
        }
        public void play(Audio audio) {
            var length = audio.clip.length;
            startTime = Time.unscaledTime;
            endTime = Time.unscaledTime + length;
            audioSource.volume = maxVolume = audio.volume;
            audioSource.clip = audio.clip;
            audioSource.Play();
            // The extra 0.1 s lets the clip reach its end before finish clears and stops it.
            ASync.WithDelay(length + 0.1f, finish);
        }
        
        public void play(AudioWithFade audio, float duration) {
            fadeInDuration = audio.fadeInDuration;
            fadeOutDuration = audio.fadeOutDuration;
            startTime = Time.unscaledTime;
            endTime = Time.unscaledTime + duration;
            audioSource.volume = maxVolume = audio.volume;
            audioSource.clip = audio.clip;
            if (audio.startAtRandomAndLoop) {
                audioSource.time = UnityEngine.Random.value * audio.clip.length;
                audioSource.loop = true;
            }
            // Runs the fade step once before Play, so a fade-in starts quiet instead of at full
            // volume for the first frame.
            FixedUpdate();
            audioSource.Play();
            ASync.WithDelay(duration + 0.1f, finish);
        }

        internal void FixedUpdate() {
            if (fadeOutDuration != 0 || fadeInDuration != 0 ) {
                // vol becomes the smallest of 1, the share of the fade-out still left and the
                // share of the fade-in done; fadeIn 2 s, checked 0.5 s after start, gives 0.25.
                float vol = 1;
                if (fadeOutDuration != 0) {
                    vol = Mathf.Min(vol, (endTime - Time.unscaledTime) / fadeOutDuration);
                }
                
                if (fadeInDuration != 0) {
                    vol = Mathf.Min(vol, (Time.unscaledTime - startTime) / fadeInDuration);
                }
                vol *= maxVolume;
                // The source volume is written only while the faded level is below maxVolume.
                if (vol < maxVolume) {
                    audioSource.volume = Mathf.Pow(Mathf.Clamp01(vol), setExponent);
                }
            }
        }

        private void finish() {
            // Clearing and stopping before release leaves the source idle for its next user; loop
            // and fade settings are cleared by the pool's reset callback.
            audioSource.clip = null;
            audioSource.Stop();
            release(this);
        }
        
        public void reset() {
            audioSource.loop = false;
            fadeInDuration = fadeOutDuration = 0;
        }
    }
}
