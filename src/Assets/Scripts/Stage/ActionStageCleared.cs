/*
 * Ends the current stage as a win whenever the event fires.
 */
using UnityEngine;

public class ActionStageCleared : EventResponderAction {

		public override void Act(ref EntityEventArgs args) {

        Stage.instance.StageEnded(StageResult.win);
    }
}
