/*
 * Orbits the camera around a target. Start records the initial rotation, the distance to the
 * target and an offset, or disables the component when no target is set. Update then adds yaw each
 * frame and moves the camera toward the resulting orbit point.
 */
using UnityEngine;

public partial class GarageCamera : MonoBehaviour {

	public GameObject target;
	float angle;
	float lookAtDistance;
	Vector3 lookAtRotation;
	Vector3 lookAtOffset;
	public float speed = 2.0f;
	public float rotationSpeed = 2.0f;
	public float aspectRatio = 1.5f;
	void Start()
	{
		GetComponent<Camera>().aspect = aspectRatio;
		if (target == null)
		{
			enabled = false;
		}
		else
		{
			lookAtRotation = transform.rotation.eulerAngles;
			lookAtDistance = Vector3.Distance(transform.position, target.transform.position);
			// This is zero when the camera starts aimed straight at the target. Otherwise Update
			// adds it unrotated to every orbit position.
			lookAtOffset = transform.position - (target.transform.position - Quaternion.Euler(lookAtRotation) * Vector3.forward * lookAtDistance);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		Quaternion rot = Quaternion.Euler(lookAtRotation + new Vector3(0, angle, 0));
		angle += rotationSpeed * Time.deltaTime;

		Vector3 pos = rot * Vector3.forward;
		pos *= lookAtDistance;

		Vector3 finalPos = target.transform.position - pos + lookAtOffset;

		float step = speed * Time.deltaTime;
		// Position moves at most speed units per second while rotation snaps at once, so the
		// camera can trail its orbit point.
		transform.position = Vector3.MoveTowards(transform.position, finalPos, step);
		transform.rotation = rot;
	}
}
