// Stand-in for Unity's audio: nothing sounds; AudioSource.Play/PlayScheduled record the clip's name in
// EngineHost.played. AudioSettings.dspTime follows the unscaled clock.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1;
		[field: SerializeField] public float pitch { get; set; } = 1;
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float time { get; set; }
		bool playing;
		double startAt;
		// A clip that is not looped stops by itself after its length.
		public bool isPlaying { get { return playing && (loop || clip == null || AudioSettings.dspTime - startAt < clip.length); } }
		public void Play() { PlayScheduled(AudioSettings.dspTime); }
		public void PlayScheduled(double time) {
			playing = true; startAt = time;
			lock (EngineHost.played) EngineHost.played.Add(clip != null ? clip.name : "");
		}
		public void Stop() { playing = false; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
	}

	public static class AudioSettings
	{
		public static double dspTime { get { return Time.unscaled; } }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
