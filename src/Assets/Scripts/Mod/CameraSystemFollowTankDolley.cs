/*
 * Moves this object onto a target transform each tick, optionally smoothing the move with
 * SmoothDamp. It then either eases its rotation toward the target's when all three copy flags are
 * set, or snaps the chosen Euler axes to the target's. Update, LateUpdate or FixedUpdate drives
 * the shared InternalUpdate, picked by the two flags, and the velocity fields carry damping state
 * between calls.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraSystemFollowTankDolley : MonoBehaviour
{
	public Transform target;
	public bool copyRotationX;
	public bool copyRotationY;
	public bool copyRotationZ;
	public bool fixedUpdate;
	public bool lateUpdate = true;

	[Header("Positional damping")]
	public bool dampPos = true;
	public float posLerpDampTime = 0.1f;
	private Vector3 velocity = Vector3.zero;

	[Header("Rotational damping")]
	public bool dampRot = true;
	public float RotateSmoothTime = 0.1f;
	private float AngularVelocity;

	private void Update()
	{
        // Update runs only when neither other mode is chosen; with both flags set, LateUpdate and
        // FixedUpdate both drive the follow.
        if (lateUpdate || fixedUpdate) return;
		InternalUpdate(Time.smoothDeltaTime);
	}

	private void LateUpdate()
	{
        if (!lateUpdate) return;
        InternalUpdate(Time.smoothDeltaTime);
    }

	void FixedUpdate()
	{
		if (!fixedUpdate) return;
		InternalUpdate(Time.fixedDeltaTime);
	}

    void InternalUpdate(float deltaTime)
	{
        if(target == null) return;

		// position
		Vector3 target_pos = Vector3.SmoothDamp(transform.position, target.transform.position, ref velocity, posLerpDampTime, 10000f, deltaTime);
		transform.position = dampPos ? target_pos : target.transform.position;

		if(copyRotationX && copyRotationY && copyRotationZ){
			// rotation
			Quaternion target_rot = target.transform.rotation;
			float angle = Quaternion.Angle(transform.rotation, target_rot);

			if (angle > 0)
			{
				var tmpAngl = Mathf.SmoothDampAngle(angle, 0, ref AngularVelocity, RotateSmoothTime, 10000f, deltaTime);
				// SmoothDampAngle shrinks the gap toward zero and the fraction removed becomes the
				// Slerp factor, e.g. a 10° gap damped to 7° gives 0.3.
				var lerp = 1.0f - (tmpAngl / angle);
				transform.rotation = Quaternion.Slerp(transform.rotation, target_rot, lerp);
			}
		}
		else if(copyRotationX || copyRotationY || copyRotationZ){
			// Axes that are not copied are set to zero, not kept from this object.
			var tmpEuler = transform.eulerAngles;
			if(copyRotationX)
				tmpEuler.x = target.transform.eulerAngles.x;
			else 
				tmpEuler.x = 0;
			if(copyRotationY)
				tmpEuler.y = target.transform.eulerAngles.y;
			else 
				tmpEuler.y = 0;
			if(copyRotationZ)
				tmpEuler.z = target.transform.eulerAngles.z;
			else 
				tmpEuler.z = 0;
				
			transform.rotation = Quaternion.Euler(tmpEuler);
		}
	}
}
