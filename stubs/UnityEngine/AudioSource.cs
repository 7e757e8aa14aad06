// Part of the Unity engine stand-in: AudioSource holds what it would play and where it is in the clip; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		public bool isPlaying { get; private set; }
		[System.NonSerialized] float m_PlayedAt, m_PlayedFrom;
		[System.NonSerialized] bool m_Running;

		/// The playing position in seconds: it runs on with the real time from where Play or a set left it, wrapping when looping.
		public float time
		{
			get
			{
				float t = m_PlayedFrom + (m_Running ? Time.realtimeSinceStartup - m_PlayedAt : 0f);
				return clip == null || clip.length <= 0f ? t : loop ? t % clip.length : Mathf.Min(t, clip.length);
			}
			set { m_PlayedFrom = value; m_PlayedAt = Time.realtimeSinceStartup; }
		}

		public void Play() { m_PlayedAt = Time.realtimeSinceStartup; m_Running = isPlaying = clip != null; }
		public void Stop() { m_Running = isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { this.clip = clip; isPlaying = clip != null; }
	}
}
