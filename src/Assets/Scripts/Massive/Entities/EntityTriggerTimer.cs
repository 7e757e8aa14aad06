/*
 * Counts down timerDuration while the trigger is on and fires onTimerElapsed once when time runs
 * out. Update starts the Timer on the first frame it is on. After that, each frame it refreshes
 * the optional Text, calls OnTimerWholeDigit when the whole seconds left drops, and raises the
 * event when elapsed time reaches the duration. _timerElapsedEventTriggered then stops further
 * updates until something rearms it. resetWhenElapsed, turning off with resetWhenTurnedOff, or
 * ResetTimerAndStart each rearm the timer.
 */
using UnityEngine;
using UnityEngine.UI;

// fires an event when its timer elapses, optionally showing the time in a Text display
public class EntityTriggerTimer : EntityTrigger {

    Timer timer;
    public float timerDuration = 0.5f;
    bool _timerStarted;
    /// <summary>
    /// This flag latches after the event fires. It stops Update and makes IsDone true.
    /// </summary>
    bool _timerElapsedEventTriggered;
    public event EntityEvent onTimerElapsed;
    public Text timerDisplay;
    public bool showTimeElapsed;
    public bool resetWhenTurnedOff;
    public bool resetWhenElapsed;

    int lastSecondShown;
    float _secondsRemaining;

    protected override void OnValueChanged(bool newValue) {
        base.OnValueChanged(newValue);
        if (resetWhenTurnedOff && !newValue) {
            _timerStarted = false;
            _timerElapsedEventTriggered = false;
        }
    }

    protected virtual void OnTimerWholeDigit(int digit) {
        if (timerDisplay != null) {
            timerDisplay.text = showTimeElapsed ? timer.formattedElapsedTimeString : timer.formattedTimeRemainingString;
        }
    }

    public bool IsDone() {
        if (_timerElapsedEventTriggered) {
            return true;
        }
        return false;
    }

    // resets timer and starts it
    public void ResetTimerAndStart () {
        // The sentinel is above any whole-second count, so the first frame always reports a digit.
        lastSecondShown = 9999;
        _secondsRemaining = timerDuration;
        if (timer == null) {
            timer = new Timer(true);
        }
        timer.Start(timerDuration);
        if (!on) {
            on = true;
        }
        _timerElapsedEventTriggered = false;
    }

    public void SetNewTimerDuration (float newduration) {
        // Once the timer has elapsed, a new duration is ignored until something rearms it.
        if (_timerElapsedEventTriggered) {
            return;
        }

        timerDuration = newduration;
        _secondsRemaining = newduration;
        // If the timer has not started yet, Update uses the new timerDuration when it starts.
        if (_timerStarted) {
            lastSecondShown = 9999;
            if (timer == null) {
                timer = new Timer(true);
            }
            timer.Start(newduration);
        }
    }

    #region monobehaviors + event callers
    void Update() {
        if (!on) {
            return;
        }
        if (_timerElapsedEventTriggered) {
            return;
        }
        if (!_timerStarted) {
            if (timer == null) {
                timer = new Timer(true);
            }
            lastSecondShown = 99999;
            _timerStarted = true;
            _secondsRemaining = timerDuration;
            timer.Start(timerDuration);
            // A zero or negative duration is checked again right away, so elapse is detected this
            // frame rather than the next.
            if (_secondsRemaining <= 0) {
                // don't wait for the next frame, just nudge an event
                Update();
            }
        } else if (_timerStarted) {
            if (timerDisplay != null) {
                timerDisplay.text = showTimeElapsed ? timer.formattedElapsedTimeString : timer.formattedTimeRemainingString;
            }
            // For example, with duration 3 and 0.4s elapsed, floor(2.6) gives 2, which is below
            // the sentinel, so digit 2 is reported. At 1.2s elapsed the digit is 1.
            if (Mathf.FloorToInt(timer.duration - timer.timeElapsed) < lastSecondShown) {
                lastSecondShown = Mathf.FloorToInt(timer.duration - timer.timeElapsed);
                OnTimerWholeDigit(lastSecondShown);
            }
            if (!_timerElapsedEventTriggered && timer.timeElapsed >= timer.duration) {
                _timerElapsedEventTriggered = true;
                if (onTimerElapsed != null) {
                    onTimerElapsed(this, new EntityEventArgs(
                        this,
                        EFEvent.Other));
                }
                // Clearing both flags makes the next Update restart the timer, so it repeats.
                if (resetWhenElapsed) {
                    _timerStarted = false;
                    _timerElapsedEventTriggered = false;
                }
            }
        }
    }
    #endregion
}
