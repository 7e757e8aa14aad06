/*
 * Turns the object toward the way it actually moved, since Start switches off the NavMeshAgent's
 * own rotation; each Update eases the forward vector toward this frame's displacement at a rate
 * set by OrientationSpeed.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public partial class NavAgentGroundOrienter : MonoBehaviour {
	public float OrientationSpeed;
	
	NavMeshAgent navAgent;
	Vector3 worldUp;
	Vector3 lastPosition;
	Vector3 direction;
	float reEnableDelay;
	float reEnableCountdown;

	public NavAgentGroundOrienter() {
		OrientationSpeed = 10;
		worldUp = Vector3.up;
		//
		reEnableDelay = 0.1f;
		reEnableCountdown = 0.1f;
	}
	
	void Start () {
		if (navAgent == null)
		{
			navAgent = GetComponent<NavMeshAgent>();
		}
		navAgent.updateRotation = false;
		lastPosition = transform.position;
	}
	
	void Update () {
		if (!navAgent.enabled)
		{
			return;
		}
		
		// For reEnableDelay seconds after each enable, turning is skipped and lastPosition is not
		// refreshed.
		if (reEnableCountdown > 0)
		{
			reEnableCountdown -= Time.deltaTime;
			return;
		}
		
		Vector3 position = transform.position;
		direction = (position - lastPosition).normalized;
		transform.LookAt(position + Vector3.Lerp(transform.forward, direction, Time.deltaTime * OrientationSpeed), worldUp);
		lastPosition = position;
	}

	private void OnEnable() {
		reEnableCountdown = reEnableDelay;
	}
}
