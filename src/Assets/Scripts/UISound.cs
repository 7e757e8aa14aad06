using UnityEngine;

// The UI one-shot sounds, a scene object of "Audio" beside MusicController.
public class UISound : MonoBehaviour
{
	public AudioSource source;
	[Tooltip("One clip per UISFX value, in its order")]
	public AudioClip[] clips;

	public void PlaySound(UISFX sfx)
	{
		source.PlayOneShot(clips[(int)sfx]);
	}
}
