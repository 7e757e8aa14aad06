/*
 * Destroys its GameObject once the attached ParticleSystem has no live particles, and warns at
 * start when none is attached.
 */
using UnityEngine;

public class ParticleAutoDestruct : MonoBehaviour {

	ParticleSystem particle;

	void Start () {
		particle = gameObject.GetComponent<ParticleSystem>();
		if(particle == null){
			Debug.LogWarning("ParticleAutoDestruct component on object without a particle system.");
		}
	}

	void Update () {
		if(particle != null && !particle.IsAlive()) {
			Destroy(gameObject);
		}
    }
}
