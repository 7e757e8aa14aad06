using UnityEngine;

// Plays environment sound effects from its object, with the clips of the scene's EnvSoundList.
public class EnvSound : MonoBehaviour
{
	public void PlaySound(EnvSFX sfx)
	{
		// Fixed volume 1 and minimum distance 5, at this object's position.
		ActionPlayEnvSound.PlayEnvSound(sfx, 1f, 5f, transform);
	}
}
