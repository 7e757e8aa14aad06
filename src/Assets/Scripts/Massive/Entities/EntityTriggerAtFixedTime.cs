/*
 * Raises onTimeElapsed once, in the first Update where the stage's time-limit timer is running and
 * its elapsed seconds have reached triggerTimeSecondsElapsed. OnValueChanged decides whether
 * firing is allowed, and Update marks the trigger done either way.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// triggers on a stage-wide timed schedule. If allowRetroactiveTrigger is checked, will still trigger when enabled after the trigger time.
// Also, you can turn me on and off.
public class EntityTriggerAtFixedTime : EntityTrigger {

	public event EntityEvent onTimeElapsed;

	public int triggerTimeSecondsElapsed;
    public bool allowRetroactiveTrigger = true;

	bool _eventTriggered;
    bool _eventMayTrigger;

    public bool IsDone() {
        if(_eventTriggered) {
            return true;
        }
        return false;
    }

    #region monobehaviors + event callers

    protected override void OnValueChanged(bool newValue) {
        base.OnValueChanged(newValue);
        if (!newValue) {
            if (!allowRetroactiveTrigger) {
                _eventMayTrigger = false;
            }
        } else if (newValue) { 
            // With a trigger time of 60, switching on at 75 without retroactive triggering leaves
            // firing disallowed.
            if (Stage.instance.GetTimeLimitElapsed() <= triggerTimeSecondsElapsed || allowRetroactiveTrigger) {
                _eventMayTrigger = true;
            } else {
                _eventMayTrigger = false;
            }
        }
    }

    void Update () {
		if (!on) {
			return;
		}

        if (!Stage.instance.IsTimeLimitTimerActive()) {
            return;
        }

		if (Stage.instance.GetTimeLimitElapsed() >= triggerTimeSecondsElapsed) {
            if (_eventMayTrigger && !_eventTriggered && onTimeElapsed != null) {
                onTimeElapsed(this, new EntityEventArgs(
                    this,
                    EFEvent.Other));
            }
            // Set even when the event was not raised, so IsDone turns true and re-enabling cannot
            // fire it later.
            _eventTriggered = true;
		}
	}
    #endregion
}
