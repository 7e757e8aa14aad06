using UnityEngine;

// Plays an insect's sounds, one clip for each InsectSFX in its order.
public class InsectSound : MonoBehaviour
{
	public AudioSource source;
	public AudioClip[] clips = new AudioClip[0];

	public void PlaySound(InsectSFX sfx)
	{
		if (source != null && (int)sfx < clips.Length)
		{
			source.PlayOneShot(clips[(int)sfx]);
		}
	}
}
