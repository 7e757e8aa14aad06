/*
 * Plays a 3D clip from an AudioSource kept on the playAtPosition object, creating and setting up
 * that source on first use.
 */
using UnityEngine;

public class ActionPlaySound3d : EventResponderAction
{
    public AudioClip soundClip;
    public Transform playAtPosition;
    public float volume = 1f;
    public float minDistance = 5f;

    public override void Act(ref EntityEventArgs args)
    {
        if (soundClip == null)
        {
            return;
        }

        if (playAtPosition == null)
        {
            playAtPosition = transform;
        }

        // Setup runs only when the object has no AudioSource. Later changes to clip, volume or
        // minDistance never reach an existing source, and a source already on the object plays its
        // own clip.
        if (playAtPosition.gameObject.GetComponent<AudioSource>() == null)
        {
            AudioSource source = playAtPosition.gameObject.AddComponent<AudioSource>();
            source.clip = soundClip;
            source.loop = false;
            source.spatialBlend = 1f;
            source.minDistance = minDistance;
            source.volume = volume;
            playAtPosition.gameObject.AddComponent<AudioSourceMuter>();
        }

        playAtPosition.gameObject.GetComponent<AudioSource>().Play();
    }
}
