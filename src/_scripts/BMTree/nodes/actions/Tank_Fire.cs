/*
 * Behaviour tree action that sends Fire upward from the weapon controller and stays Running until
 * the controller reports isReady.
 */
using UnityEngine;
using BehaviourMachine;

namespace BehaviourMachine.Project
{
[NodeInfo(category = "*Project/Actions/")]
public class Tank_Fire : ActionNode {

    public GenericWeaponController weaponController;

    public override void Awake () {
        // The inspector value is replaced by the first controller found under self.
        weaponController = self.GetComponentInChildren<GenericWeaponController>();
    }

    public override void Start () {
        weaponController.SendMessageUpwards("Fire");
    }

    public override Status Update () {
        if(weaponController.isReady)
        {
            return Status.Success;
        }

        return Status.Running;
    }
}
}
