/*
 * Timed spawner. Once the stage is running, Update starts a countdown of secondsUntilSpawn,
 * reports each whole second left through OnTimerWholeDigit, and on expiry sets didSpawn, rolls
 * chanceToActuallySpawn and calls Spawn. With continuallySpawn the state resets so the next Update
 * starts a fresh countdown; otherwise the spawner switches itself off. Subclasses hook the timer
 * start, each whole second and the expiry, and callers can change the duration while it runs.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Collections; using UnityEngine; using System.Reflection;

public abstract class EntitySpawnAuto : EntitySpawn {

    public float secondsUntilSpawn; //how much time before the item is actually spawned
    [Header("Timing")]
    public bool startTimerBeforeStage = false; //if true, the spawn timer also runs while the stage's time limit timer is not active
    public bool continuallySpawn = false; //if true, this spawner can re-use itself multiple times
    

    private Timer timer;
    private bool _timerStarted;
    public bool timerStarted
    {
        get{ return _timerStarted; }
    }
    int lastSecondShown;
    [Range(0.0f, 1.0f)]
    public float chanceToActuallySpawn = 1f;

    public string timerRemainingTimeStr
    {
        get { if (timer == null) return string.Empty; else return timer.formattedTimeRemainingString; }
    }

    /// <summary>
    /// Before the timer starts only the stored duration changes; once running, a fresh timer
    /// restarts from the full new duration, ignoring time already elapsed, and the whole-second
    /// reports start over.
    /// </summary>
    public void SetNewTimerDuration(float newduration)
    {
        if (didSpawn)
        {
            Debug.LogError("Cant set new timer duration. Object was already spawned");
            return;
        }
        if (!_timerStarted)
        {
            secondsUntilSpawn = newduration;
        }else
        {
            lastSecondShown = 9999;
            this.secondsUntilSpawn = newduration;               
            this.timer = new Timer(true);
            timer.Start(newduration);
        }
    }

    /// <summary>
    /// -1 means no countdown is running: the spawner is off, has already spawned, or has not
    /// started yet.
    /// </summary>
    public float GetTimeToSpawn()
    {
        if (!on) return -1;
        if (didSpawn) return -1;
        if (!_timerStarted) return -1;

        return timer.duration - timer.timeElapsed;
    }

    protected virtual void OnTimerStarted()
    {     
    }

    protected virtual void OnTimerWholeDigit(int digit)
    {
    }

    protected virtual void OnSpawnTimerExpired()
    {

    }

    public override bool IsDone()
    {
        if (maxTotalSpawns >= 0)
        {
            if (_spawnCounter >= maxTotalSpawns) return true;
        }

        // With continuallySpawn, didSpawn alone never ends the spawner; only the total cap does.
        if (didSpawn && !continuallySpawn)
            return true;
        else
            return false;
    }

    protected virtual void Update()
    {
        if (!on) return;
        if (!Stage.instance.IsStageUpdateRunning())
        {
            return;
        }
        // By default the countdown waits for the stage time-limit timer; startTimerBeforeStage
        // lets it run earlier.
        if (!startTimerBeforeStage && !Stage.instance.IsTimeLimitTimerActive())
        {
            return;
        }

        if (IsDone())
        {
            return;
        }

        if (!_timerStarted)
        {
            // The Timer object is created once and restarted each cycle.
            if(timer == null) timer = new Timer(true);
            this.timer.Start(this.secondsUntilSpawn);
            _timerStarted = true;
            lastSecondShown = 99999;
            OnTimerStarted();
        }else if(_timerStarted)
        {
            // Each whole second is reported once as the remaining time floors downward: 2.7 s left
            // floors to 2 and is reported, and the next report comes only when it falls below 2.
            var i = Mathf.FloorToInt(timer.duration - timer.timeElapsed);
            if (i < lastSecondShown)
            {
                this.lastSecondShown = Mathf.FloorToInt(timer.duration - timer.timeElapsed);
                OnTimerWholeDigit(lastSecondShown);
            }

            if (timer.timeElapsed >= timer.duration)
            {
                // didSpawn is set even when the chance roll or the caps stop Spawn, so a failed
                // roll still uses up a one-shot spawner.
                this.didSpawn = true;
                OnSpawnTimerExpired();

                if(chanceToActuallySpawn == 1f || UnityEngine.Random.value <= chanceToActuallySpawn)
                {
                    Spawn();
                }
                // Clearing both flags lets the next Update take the start branch again with the
                // same secondsUntilSpawn.
                if (continuallySpawn)
                {
                    didSpawn = false;
                    _timerStarted = false; //reset and allow it to auto-start again
                }
                else
                {
                   on = false;
                }
            }
        }
    }


    /// <summary>
    /// Clears spawn state so the next Update builds a new timer and starts a new countdown; on, the
    /// spawn counter and the tracked GUIDs stay as they are.
    /// </summary>
    protected virtual void Reset()
    {
        lastSpawnedGO = null;
        didSpawn = false;
        timer = null;
        _timerStarted = false;

    }
}
