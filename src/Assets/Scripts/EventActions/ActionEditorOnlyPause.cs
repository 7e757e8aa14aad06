/*
 * Accepts the event and does nothing, since Act has an empty body.
 */
using UnityEngine;

public class ActionEditorOnlyPause : EventResponderAction {

	public override void Act(ref EntityEventArgs args) {
	}
}
