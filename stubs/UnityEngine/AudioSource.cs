// Part of the Unity engine stand-in: AudioSource holds what it would play; nothing is heard. A played clip is playing for its length.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float spatialBlend;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public bool loop;
		public bool mute;
		public AudioRolloffMode rolloffMode;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] float m_Start;

		public bool isPlaying { get => m_Playing && (loop || clip == null || Time.time - m_Start < clip.length); private set => m_Playing = value; }

		public void Play() { m_Start = Time.time; isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { this.clip = clip; Play(); }
	}
}
