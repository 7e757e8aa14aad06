using UnityEngine;

// Shakes the stage's camera for a moment when told (the local tank was hit).
public class CameraShaker : MonoBehaviour
{
	public float shakeDuration = 0.3f;
	public float shakeAmount = 0.2f;

	[System.NonSerialized] public float shakeUntil;
	private Vector3 restPosition;

	void Awake()
	{
		restPosition = transform.localPosition;
	}

	public void ShakeCamera()
	{
		shakeUntil = Time.time + shakeDuration;
	}

	void LateUpdate()
	{
		transform.localPosition = Time.time < shakeUntil ? restPosition + Random.insideUnitSphere * shakeAmount : restPosition;
	}
}
