/*
 * Engine sound for a NavMeshAgent: a looping AudioSource starts silent. Every frame its volume
 * moves between minVolume and maxVolume according to the agent's current speed, relative to the
 * speed the agent had at Start.
 */
using UnityEngine.AI;
using UnityEngine;

public class TankSeController : MonoBehaviour
{
    [Header("Engine Sound settings")]
    [Tooltip("Minimum Volume")]
    public float minVolume = 0.1f;

    [Tooltip("Maximum Volume")]
    public float maxVolume = 0.3f;

    private float maxSpeed;
    private AudioSource thisAudioSource;
    private float currentRate;

    private NavMeshAgent agent;

    private void Start()
    {
        thisAudioSource = GetComponent<AudioSource> ();
        if (thisAudioSource == null)
        {
            Debug.LogError("AudioSource is not attached to" + this.name);

            Destroy(this);
            return;
        }

        thisAudioSource.loop = true;
        thisAudioSource.volume = 0;
        thisAudioSource.Play();

        agent = GetComponent<NavMeshAgent>();
        maxSpeed = agent.speed;

    }


	private void Update() 
	{
        float posDifference = Vector3.Distance(new Vector3(0,0,0) ,agent.velocity);
        float rate = posDifference / maxSpeed;

        // Moves at most 0.02 per frame, so fades follow frame count. Example: speed 5 of max 10
        // gives 0.5, reached in 25 frames, for a volume of 0.2 with the defaults.
        currentRate = Mathf.MoveTowards (currentRate, rate, 0.02f);
        thisAudioSource.volume = Mathf.Lerp (minVolume, maxVolume, currentRate);
	}
}
