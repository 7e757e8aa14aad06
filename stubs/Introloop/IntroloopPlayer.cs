// Stand-in for Introloop's E7.Introloop.IntroloopPlayer: the music player that creates itself on first use and
// survives scene loads. It holds the audio it plays; nothing is heard.
using UnityEngine;

namespace E7.Introloop
{
	public class IntroloopPlayer : MonoBehaviour
	{
		static IntroloopPlayer instance;

		public static IntroloopPlayer Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("IntroloopPlayer");
					instance = go.AddComponent<IntroloopPlayer>();
					DontDestroyOnLoad(go);
				}
				return instance;
			}
		}

		/// The audio playing now, null when stopped.
		public IntroloopAudio playing { get; private set; }

		public void Play(IntroloopAudio audio) { playing = audio; }
		public void PlayFade(IntroloopAudio audio) { playing = audio; }
		public void StopFade(float fadeLengthSeconds) { playing = null; }
	}
}
