/*
 * Shows a tutorial dialog by activating the assigned entry.
 */
using UnityEngine;

public class ActionTutorialDialogActivator : EventResponderAction {
	public TutorialNavigatorDialogEntry entry;

	public override void Act(ref EntityEventArgs args)
	{
		entry.ActivateDialog();
	}
}
