using UnityEngine;

// Mutes the sound on its object while the player has sound effects turned off.
public class AudioSourceMuter : MonoBehaviour
{
	private AudioSource source;

	void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	void Update()
	{
		if (source != null)
		{
			// A missing key counts as sound on (1). It is read every frame so a settings change
			// applies at once.
			source.mute = PlayerPrefs.GetInt(Constants.playerPrefSoundKey, 1) == 0;
		}
	}
}
