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
		[System.NonSerialized] float m_Start, m_StartTime;

		/// The playing position in seconds: it runs on with the real time from where Play or a set left it, wrapping when looping.
		public float time
		{
			get
			{
				float t = m_StartTime + (isPlaying ? Time.realtimeSinceStartup - m_Start : 0f);
				return clip == null || clip.length <= 0f ? t : loop ? t % clip.length : Mathf.Min(t, clip.length);
			}
			set { m_StartTime = value; m_Start = Time.realtimeSinceStartup; }
		}

		public void Play() { m_Start = Time.realtimeSinceStartup; isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { this.clip = clip; isPlaying = clip != null; }
	}
}
