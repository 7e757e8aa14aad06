/*
 * Restarts an optional particle system and audio source from the start, activating its object
 * first. It deactivates itself once the particles are stopped or absent and no audio plays, which
 * is the inactive state InstantBulletParticlePair watches.
 */
using UnityEngine;

public class ParticleAndSoundReplayer : MonoBehaviour {

    [SerializeField] private ParticleSystem ps;
    [SerializeField] private AudioSource audio;
	
    public void Replay(){
        if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);
        if(ps != null) {
            if (ps.isPlaying) ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            ps.Play();
        }
        if(audio != null) {
            audio.Play();
        }
    }

    private void Update()
    {
        if(ps == null || ps.isStopped){
            if(audio == null || !audio.isPlaying)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
