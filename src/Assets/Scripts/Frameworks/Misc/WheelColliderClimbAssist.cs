using UnityEngine;

public class WheelColliderClimbAssist : MonoBehaviour {
	private WheelCollider controlledWheel;

    public WheelCollider ControlledWheel
    {
        get { return controlledWheel; }
    }

    private Transform tankTransform;
	private float origionalStiffness;	// assuming both side wheel did not change stiffness

	private float activateDegree = 45f;
	[SerializeField] private float climbStiffness = 10f;

	public void AssignWheel(Transform _tankTransform, WheelCollider _controlledWheel) {
		tankTransform = _tankTransform;
		controlledWheel = _controlledWheel;

		origionalStiffness = controlledWheel.forwardFriction.stiffness;
	}

	// Precondition: Assign a wheel collider Component
	public void CheckAssistClimb(out bool needAssist, out Vector3 climbAssistGravity) {
		CheckToAssistClimb(out needAssist, out climbAssistGravity);

		if (!needAssist) {
			if (controlledWheel.forwardFriction.stiffness != origionalStiffness) {
				WheelFrictionCurve fc = controlledWheel.forwardFriction;
				fc.stiffness = origionalStiffness;
				controlledWheel.forwardFriction = fc;
			}
		}
	}

	/*
		We need to check slope of ground and the slope of the plane in between the wheel and ground collision point since 
		the ground is not always flat nor planney.
	 */
	private void CheckToAssistClimb(out bool needAssist, out Vector3 climbAssistGravity) {
		needAssist = false;
		climbAssistGravity = -transform.up;

		if (controlledWheel == null)
			return;

        WheelHit wheelContactHit;
		if (controlledWheel.GetGroundHit(out wheelContactHit)) {
			float slope = Vector3.Angle(wheelContactHit.normal, Vector3.up);

			Vector3 wheelToHitVec = controlledWheel.transform.position - wheelContactHit.point;
			float wheelToGroundAngle = Vector3.Angle(wheelToHitVec, Vector3.up);

			if (wheelToGroundAngle >= activateDegree/2) {
				float realSlopeOfPlane = Mathf.Max(wheelToGroundAngle, slope);
				if (realSlopeOfPlane >= activateDegree) {
					needAssist = true;

					WheelFrictionCurve fc = controlledWheel.forwardFriction;
					fc.stiffness = climbStiffness;
					
					controlledWheel.forwardFriction = fc;

                    if (slope >= activateDegree)
                    {
                        climbAssistGravity = -wheelContactHit.normal;
                    }
				}
			}
		}
	}
}
