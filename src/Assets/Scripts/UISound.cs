using UnityEngine;

// The UI one-shot sounds, a scene object of "Audio" beside MusicController.
public class UISound : MonoBehaviour
{
	public AudioSource source;
	[Tooltip("One clip per UISFX value, in its order")]
	public AudioClip[] clips;
	public AudioClip scoreTicker;

	public void PlaySound(UISFX sfx)
	{
		source.PlayOneShot(clips[(int)sfx]);
	}

	/// The results screen's ticking while its counters run.
	public void StartScoreTicker()
	{
		source.loop = true;
		source.clip = scoreTicker;
		source.Play();
	}

	public void StopScoreTicker()
	{
		source.Stop();
		source.loop = false;
	}
}
