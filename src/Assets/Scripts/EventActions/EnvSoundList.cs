using UnityEngine;

// The scene's table of environment sound clips, one for each EnvSFX in its order.
public class EnvSoundList : MonoBehaviour
{
	public AudioClip[] clips = new AudioClip[0];

	public AudioClip GetClip(EnvSFX sfx)
	{
		int ix = (int)sfx;
		// A value past the array's end gives no clip instead of throwing.
		return ix < clips.Length ? clips[ix] : null;
	}
}
