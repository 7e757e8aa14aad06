/*
 * Runs the UnityEvent listeners set up in the inspector when triggered. The event arguments are
 * not passed to them.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActionInvokeObjectFunction : EventResponderAction
{
    public UnityEvent unityEvent;

    public override void Act(ref EntityEventArgs args)
    {
        if (unityEvent == null)
        {
            return;
        }

        unityEvent.Invoke();
    }
}
