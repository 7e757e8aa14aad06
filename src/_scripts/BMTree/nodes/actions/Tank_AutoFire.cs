/*
 * Behaviour tree action that starts or stops automatic fire by sending OnAutoFire or
 * OnStopAutoFire upward from the weapon controller's object, then succeeds at once.
 */
using UnityEngine;
using BehaviourMachine;

namespace BehaviourMachine.Project
{
[NodeInfo(category = "*Project/Actions/")]
public class Tank_AutoFire : ActionNode {

    public GenericWeaponController weaponController;
    public bool stop;

    public override void Reset () {
        stop = false;
    }

    public override void Awake () {
    }

    public override void Start () {
        // The message goes to the controller's object and its ancestors. Which message is sent is
        // decided once per Start.
        if(stop)
        {
            weaponController.SendMessageUpwards("OnStopAutoFire"); // SwingMachine's names
        }
        else
        {
            weaponController.SendMessageUpwards("OnAutoFire");
        }
    }

    public override Status Update () {
        return Status.Success;
    }
}
}
