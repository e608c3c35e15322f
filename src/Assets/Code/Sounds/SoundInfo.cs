/*
 * Sound assets: SoundInfo picks a random clip, pitch and volume for each play and destroys the
 * source object after the clip ends. SoundInfoBase creates and configures the AudioSource on the
 * mixer group and starts it only when sounds are enabled in settings.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Sounds
{
    [AdvancedInspector(true)]
    [CreateAssetMenu]
    public class SoundInfo : SoundInfoBase
    {
        [Expandable(true, true)]
        public AudioClip[] clips;

        [RangeValue(-3,3)]
        public RangeFloat pitchRange = new RangeFloat(1, 1);

        [RangeValue(0,1)]
        public RangeFloat volumeRange = new RangeFloat(1, 1);

        public AudioSource play(float volume = 1)
        {
            // Volume is a random value in volumeRange times the caller's factor, so a range of 0.5
            // to 1 with volume 0.5 gives 0.25 to 0.5.
            var source = inrernalPlay(
                clips.random().get,
                pitch:Random.Range(pitchRange.min, pitchRange.max),
                volume:Random.Range(volumeRange.min, volumeRange.max) * volume
                );

            // Lifetime is the clip length over the absolute pitch plus a 0.1 second margin: a 2
            // second clip at pitch 0.5 lives 4.1 seconds, and the object is destroyed even when
            // sounds are off and nothing played.
            var duration = source.clip.length / Mathf.Abs(source.pitch);
            Destroy(source.gameObject, duration + 0.1f);

            return source;
        }

        public void playFromUnityEvent()
        {
            play();
        }
        
    }

    public abstract class SoundInfoBase : ScriptableObject
    {
        public AudioMixerGroup group;

        protected AudioSource inrernalPlay(AudioClip clip, GameObject go = null, float pitch = 1, float volume = 1, bool loop = false, float delay = 0)
        {
            if (go == null)
            {
                // Without a given object a new "Audio" object is made, which play later destroys.
                go = new GameObject("Audio");
            }

            var source = go.AddComponent<AudioSource>();

            source.clip = clip;
            source.outputAudioMixerGroup = group;

            source.volume = volume;
            source.pitch = pitch;

            source.loop = loop;
            // With sounds off the source is still created and set up but never started.
            if (Settings.soundsEnabled.value)
            {
                if (delay > 0)
                {
                    // PlayScheduled uses the audio DSP clock, so the delay is counted in audio
                    // time and not in frames.
                    source.PlayScheduled(AudioSettings.dspTime + delay);
                }
                else
                {
                    source.Play();
                }

            }

            return source;
        }
    }
}
