/*
 * Base for stage UI windows, tying them to GameUI's current-window slot and to Time.timeScale.
 * ShowWindow activates the object, stores the completion callback and starts the Do coroutine,
 * whose Begin claims the slot, bumps a shared counter when the slot changes hands, and freezes
 * time if pauseGame is true. Finish deactivates the window, stops its coroutines, tries to restore
 * time, releases the slot if still held and runs onComplete.
 */
using UnityEngine;
using System.Collections;

public class GameUIWindow : MonoBehaviour {

    static protected int currentWindowCounter = 0;
	
	protected System.Action onComplete;

    protected virtual void Awake()
	{
	}
	
	protected virtual void Begin()
	{
        GameUIWindow windowWas = GameUI.instance.currentWindow;
        GameUI.instance.currentWindow = this;
        // The counter advances only when the slot actually changes hands, so a window reshowing
        // itself keeps its count.
        if(windowWas != GameUI.instance.currentWindow)
        {
            currentWindowCounter++;
        }

        if (pauseGame)
        {
            BackupTimeScale();
        } else
        {
            didBackupTimescale = false;
        }
	}
	
	public virtual void Finish()
	{
		gameObject.SetActive(false);
        StopAllCoroutines();
        RestoreTimeScale();
        // Only the window still holding the slot releases it, so a replaced window leaves its
        // successor registered.
        if(GameUI.instance.currentWindow == this)
        {
            GameUI.instance.OnWindowFinished(this);
        }

        if(onComplete != null) onComplete();
	}
	
    protected float timescale_old = 1;

    protected void BackupTimeScale()
    {
        didBackupTimescale = true;
        // Records which window count froze time; RestoreTimeScale unfreezes only if no other
        // window has claimed the slot since.
        didBackupTimeWindowCounter = currentWindowCounter;
        timescale_old = Time.timeScale;
        Time.timeScale = 0;
    }

    protected void RestoreTimeScale()
    {
        if (!didBackupTimescale) return;

        if (didBackupTimeWindowCounter != currentWindowCounter) return;

        // While a window that keeps other windows active is open, time stays frozen if the window
        // in the slot pauses the game.
        if (!deactivateOtherWindows && GameUI.instance.currentWindow.pauseGame)
        {
            return;
        }

        Time.timeScale = 1;
        didBackupTimescale = false;
    }

    protected virtual IEnumerator Do()
    {
        Begin();
        yield break;
    }

    public virtual void ShowWindow(System.Action onComplete = null)
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
        }

        this.onComplete = onComplete;
        // The coroutine is started by name and stopped by StopAllCoroutines in Finish.
        StartCoroutine("Do");
	}

    private bool didBackupTimescale = false;
    private int didBackupTimeWindowCounter = 0;

    public virtual bool pauseGame
    {
        get
        {
            return true;
        }
    }

    public virtual bool deactivateOtherWindows
    {
        get
        {
            return true;
        }
    }
}
