using UnityEngine;

// Plays the tank's own sounds, one clip for each TankSFX in its order.
public class TankSound : MonoBehaviour
{
	public AudioSource source;
	public AudioClip[] clips = new AudioClip[0];

	public void PlaySound(TankSFX sfx)
	{
		if (source != null && (int)sfx < clips.Length)
		{
			source.PlayOneShot(clips[(int)sfx]);
		}
	}
}
