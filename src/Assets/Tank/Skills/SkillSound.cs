using UnityEngine;

// Plays a skill's sounds from its own AudioSource: once, or looping for some seconds. Its clips, one for each SkillSFX in its order.
public class SkillSound : MonoBehaviour
{
	public AudioClip[] clips = new AudioClip[0];
	private AudioSource source;

	void Awake()
	{
		source = gameObject.AddComponent<AudioSource>();
	}

	AudioClip Clip(SkillSFX sfx)
	{
		// A value past the end of clips gives no clip.
		return (int)sfx < clips.Length ? clips[(int)sfx] : null;
	}

	public void PlaySound(SkillSFX sfx)
	{
		source.loop = false;
		source.PlayOneShot(Clip(sfx));
	}

	public void PlayLoopSound(SkillSFX sfx, float seconds)
	{
		source.clip = Clip(sfx);
		source.loop = true;
		source.Play();
		// Drops a pending stop from an earlier loop, so the new loop lasts its full seconds.
		CancelInvoke("StopLoop");
		Invoke("StopLoop", seconds);
	}

	void StopLoop()
	{
		source.Stop();
		source.loop = false;
	}
}
