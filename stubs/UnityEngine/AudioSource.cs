// Part of the Unity engine stand-in: AudioSource holds what it would play and where it is in the clip; nothing is heard.
// A played clip is playing for its length.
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
		[System.NonSerialized] float m_PlayedAt, m_PlayedFrom;
		[System.NonSerialized] bool m_Running;

		public bool isPlaying { get => m_Playing && (loop || clip == null || Time.time - m_Start < clip.length); private set => m_Playing = value; }

		/// The playing position in seconds: it runs on with the real time from where Play or a set left it, wrapping when looping,
		/// and back at 0 once a clip that does not loop has played to its end.
		public float time
		{
			get
			{
				float t = m_PlayedFrom + (m_Running ? Time.realtimeSinceStartup - m_PlayedAt : 0f);
				return clip == null || clip.length <= 0f ? t : loop ? t % clip.length : t < clip.length ? t : 0f;
			}
			set { m_PlayedFrom = value; m_PlayedAt = Time.realtimeSinceStartup; }
		}

		public void Play() { m_Start = Time.time; m_PlayedAt = Time.realtimeSinceStartup; m_Running = isPlaying = clip != null; }
		public void Stop() { m_Running = isPlaying = false; }
		/// <summary>
		/// Unlike Unity, this stub replaces clip and restarts playback; Unity's PlayOneShot leaves
		/// clip unchanged and does not stop what is playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { this.clip = clip; Play(); }
	}
}
