/*
 * Plays a random left or right footstep clip as a one-shot; the int form of Random.Range excludes
 * its upper bound, so every clip can be picked.
 */
using UnityEngine;

public class FootstepSoundPlayer : MonoBehaviour {

    [SerializeField] private AudioSource audiosource;
    [SerializeField] AudioClip[] leftFootfall;
    [SerializeField] AudioClip[] rightFootfall;

    public void PlayLeftFootstep()
    {
        audiosource.PlayOneShot(leftFootfall[Random.Range(0, leftFootfall.Length)]);
    }

    public void PlayRightFootstep()
    {
        audiosource.PlayOneShot(rightFootfall[Random.Range(0, rightFootfall.Length)]);
    }

}
