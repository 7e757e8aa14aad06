/*
 * Per-part aiming state: Recalculate turns the world-space targetDir into the parent's local space
 * and builds a look rotation from it. It then clamps each Euler angle to its centre plus or minus
 * its delta to get bestConstrainedRotate.
 */
using System;
using UnityEngine;

[System.Serializable]
public partial class TankTurretPart
{
	public Vector3 targetDir;
	public Vector3 targetDirTransformed;
	public Quaternion targetRotate;
	public Quaternion bestConstrainedRotate;
    public Transform transform;


    public float rot_x_center;
    public float rot_x_delta;
    public float rot_y_center;
    public float rot_y_delta;
    public float rot_z_center;
    public float rot_z_delta;
    public float rotationSpeed;

    public TankTurretPart()
    {
        this.transform = null;
        this.rot_x_center = 0;
        this.rot_x_delta = 0;
        this.rot_y_center = 0;
        this.rot_y_delta = 0;
        this.rot_z_center = 0;
        this.rot_z_delta = 0;
        // A delta of 0 locks that axis at its centre, so by default the part cannot turn until its
        // deltas are set.
        this.rotationSpeed = 10;
        this.targetDir = new Vector3(0, 0, 1);
    }

	public void Recalculate(Vector3 upVec)
    {
        this.targetDirTransformed = transform.parent.InverseTransformDirection(targetDir);
        this.targetRotate = Quaternion.LookRotation(this.targetDirTransformed, upVec);

        bestConstrainedRotate = Quaternion.Euler(
            Clamp(targetRotate.eulerAngles.x, rot_x_center, rot_x_delta),
            Clamp(targetRotate.eulerAngles.y, rot_y_center, rot_y_delta),
            Clamp(targetRotate.eulerAngles.z, rot_z_center, rot_z_delta));

    }

    private float Clamp(float x, float center, float delta)
    {
        x -= center;
        x = normalize(x);
        // Example: angle 200, centre 0, delta 45 normalizes to -160 and clamps to -45.
        return Mathf.Clamp(x, -delta, delta) + center;
    }

    private float normalize(float x)
    {
        // C# % keeps the sign, so -370 gives -10, which the checks below leave alone.
        x = x%360;
        if (x >= 180) return x - 360;
        if (x < -180) return x + 360;
        return x;
    }
}
