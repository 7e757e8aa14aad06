/*
 * Drives a set of turret parts: the Set methods give every part a world-space aim direction and
 * recompute its clamped goal rotation. FacingTargetDirection reports whether all parts are close
 * to their goals, and Update turns each part toward its goal every frame.
 */
using UnityEngine;

public partial class TankTurretController : MonoBehaviour
{
	Vector3 upVec;
    public TankTurretPart[] turretParts;

    public TankTurretController()
    {
        // Up hint passed to every part's LookRotation.
        this.upVec = new Vector3(0, 0.5f, -0.5f);
    }

    public void SetDirection(Vector3 direction)
    {
        foreach (var turretPart in turretParts)
        {
            turretPart.targetDir = direction;
            turretPart.Recalculate(upVec);
        }
    }
	public void SetParentDirection()
	{
		foreach (var turretPart in turretParts)
		{
			turretPart.targetDir = turretPart.transform.parent.forward;
			turretPart.Recalculate(upVec);
		}
	}

	public void SetTarget(Vector3 targetPos, bool immediate = false)
    {
        foreach (var turretPart in turretParts)
        {
            turretPart.targetDir = targetPos - turretPart.transform.position;
            turretPart.targetDir = turretPart.targetDir.normalized;
            turretPart.Recalculate(upVec);
            if (immediate)
            {
                turretPart.transform.localRotation = turretPart.bestConstrainedRotate;
            }
        }
    }
    public bool FacingTargetDirection(float degDeviance = 8)
    {
        foreach (var turretPart in turretParts)
        {
            // Any single part more than degDeviance degrees off, 8 by default, makes the whole
            // turret count as not facing.
            if (Quaternion.Angle(turretPart.transform.localRotation, turretPart.bestConstrainedRotate) > degDeviance)
            {
                return false;
            }
        }
        return true;
    }

	void Update ()
	{
	    foreach (var turretPart in turretParts)
	    {
	        // Recomputed each frame because the parent may have moved, which changes the local
	        // goal for the same world direction.
	        turretPart.Recalculate(upVec);

	        if (turretPart.rotationSpeed <= 0)
	        {
	            turretPart.transform.localRotation = turretPart.bestConstrainedRotate;
	        }
	        else
	        {
	            float angle = Quaternion.Angle(turretPart.bestConstrainedRotate, turretPart.transform.localRotation);
	            // The step is proportional to the remaining angle, so the turn eases out. Example:
	            // 40 degrees left, speed 10 and a 0.02 s frame give an 8 degree step.
	            turretPart.transform.localRotation = Quaternion.RotateTowards(turretPart.transform.localRotation, turretPart.bestConstrainedRotate, angle*Time.deltaTime*turretPart.rotationSpeed);
	        }
	    }
	}
}
