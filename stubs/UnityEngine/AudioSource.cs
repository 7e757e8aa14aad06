// Part of the Unity engine stand-in: AudioSource holds what it would play; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { this.clip = clip; isPlaying = clip != null; }
	}
}
