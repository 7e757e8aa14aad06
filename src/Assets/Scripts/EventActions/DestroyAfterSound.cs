using UnityEngine;

// Destroys its object once the sound on it has finished playing.
public class DestroyAfterSound : MonoBehaviour
{
	private AudioSource source;

	void Start()
	{
		source = GetComponent<AudioSource>();
	}

	void Update()
	{
		// Also fires for a source that never started, such as one with no clip.
		if (source == null || !source.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
