/*
 * Plays a one-shot environment sound at a position by spawning a new GameObject with a fully 3D
 * AudioSource. The clip comes from the scene's EnvSoundList, and output goes to the
 * MixerController's SoundEffect group. Act and the static PlayEnvSound run the same steps, but the
 * static form needs no component instance and has no fallback position.
 */
using UnityEngine;

public class ActionPlayEnvSound : EventResponderAction {

	public EnvSFX sfx;
	public Transform playAtPosition;
	public float volume = 1f;
	public float minDistance = 5f;

	public override void Act(ref EntityEventArgs args) {

		// The fallback is written back into the field, so later calls keep using this transform.
		if(playAtPosition == null)
			playAtPosition = transform;
		
		GameObject soundGO = new GameObject ();
		soundGO.transform.position = playAtPosition.position;
		AudioSource soundSrc = soundGO.AddComponent<AudioSource>();
		EnvSoundList EnvSoundList = null;
		// A missing EnvSoundList or MixerController is only logged. The source still plays, with
		// no clip or with the default output respectively.
		if (FindObjectOfType<EnvSoundList> () != null)
			EnvSoundList = FindObjectOfType<EnvSoundList> ();
		else
			Debug.LogError ("EnvSoundList not found.\n");

		if (FindObjectOfType<MixerController> () != null)
			soundSrc.outputAudioMixerGroup = FindObjectOfType<MixerController> ().SoundEffect;
		else
			Debug.LogError ("MixerController not found.\n");


		soundSrc.spatialBlend = 1f;
		// Linear rolloff keeps full volume up to minDistance and fades to silence at
		// Constants.SoundSourceMaxDistance.
		soundSrc.rolloffMode = AudioRolloffMode.Linear;
		soundSrc.maxDistance = Constants.SoundSourceMaxDistance;
		if (EnvSoundList != null)
			soundSrc.clip = EnvSoundList.GetClip (sfx);
		soundSrc.loop = false;
		soundSrc.minDistance = minDistance;
		soundSrc.volume = volume;
		soundSrc.Play ();
		// DestroyAfterSound is attached after Play has already started.
		soundGO.AddComponent<DestroyAfterSound> ();

	}

	public static void PlayEnvSound(EnvSFX sfx, float volume, float minDistance, Transform playAtPosition)
	{
		GameObject soundGO = new GameObject ();
		// There is no fallback here, unlike Act, so playAtPosition must not be null.
		soundGO.transform.position = playAtPosition.position;
		AudioSource soundSrc = soundGO.AddComponent<AudioSource>();
		EnvSoundList EnvSoundList = null;
		if (FindObjectOfType<EnvSoundList> () != null)
			EnvSoundList = FindObjectOfType<EnvSoundList> ();
		else
			Debug.LogError ("EnvSoundList not found.\n");

		if (FindObjectOfType<MixerController> () != null)
			soundSrc.outputAudioMixerGroup = FindObjectOfType<MixerController> ().SoundEffect;
		else
			Debug.LogError ("MixerController not found.\n");


		soundSrc.spatialBlend = 1f;
		soundSrc.rolloffMode = AudioRolloffMode.Linear;
		soundSrc.maxDistance = Constants.SoundSourceMaxDistance;
		if (EnvSoundList != null)
			soundSrc.clip = EnvSoundList.GetClip (sfx);
		soundSrc.loop = false;
		soundSrc.minDistance = minDistance;
		soundSrc.volume = volume;
		soundSrc.Play ();
		soundGO.AddComponent<DestroyAfterSound> ();
	}
}
