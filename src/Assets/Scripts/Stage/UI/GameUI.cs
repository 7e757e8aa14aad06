/*
 * Singleton hub for the stage UI. Awake publishes the instance, shows the HUD, hides the
 * stage-clear window and subscribes to stage events, and OnDestroy undoes the subscriptions and
 * clears the instance. A local tank death ends the stage if a continue was already used; otherwise
 * it opens the respawn dialog, whose result either counts a continue and reshows the HUD or ends
 * the stage. Windows claim the currentWindow slot, whose setter finishes the previous holder, and
 * release it through OnWindowFinished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;



public class GameUI : MonoBehaviour {
    static GameUI _sharedInstance = null;
	
	public Camera uiCamera;
	
	public GameUIWindow_HUD hud;
	public GameUIWindow_PauseMenu pauseWindow;
	public GameUIWindow_StageClear stageClearWindowManager;
	public GameUIWindow_RespawnDialog respawnDialogWindowManager;
	public GameUIWindow_StageTimeout stageTimeoutWindow;

    public Joystick joystick
    {
        get
        {
            return hud.joystick;
        }
    }

    protected GameUIWindow _currentWindow;
    public GameUIWindow currentWindow {
        get
        {
            return _currentWindow;
        }
        set
        {
            bool showHUD = _currentWindow != value;
            // Finishing the old window calls back into OnWindowFinished, which may null the slot;
            // the assignment that follows overwrites that.
            if(_currentWindow != null)
            {
                _currentWindow.Finish();
            }

            _currentWindow = value;
            if(showHUD)
            {
			}
		}
	}

    /// <summary>
    /// The slot is cleared only while the finishing window still holds it, so a window finished
    /// after being replaced does not erase its successor.
    /// </summary>
    public void OnWindowFinished(GameUIWindow window)
    {
        if(_currentWindow == window)
        {
            _currentWindow = null;
        }
    }
	
	public static GameUI instance
	{
		get
		{
			return _sharedInstance;
		}
	}
	
	void Awake()
	{
		_sharedInstance = this;
        if(hud != null)
        {
            hud.ShowWindow();
		}

        if (stageClearWindowManager != null) stageClearWindowManager.gameObject.SetActive(false);

        // Removing the handlers before adding them keeps a repeated Awake from subscribing them
        // twice.
        StageEvents.OnStageEnd -= StageEvents_OnStageEnd;
        StageEvents.OnLocalTankDied -= StageEvents_OnLocalTankDied;
        StageEvents.OnStageEnd += StageEvents_OnStageEnd;
        StageEvents.OnLocalTankDied += StageEvents_OnLocalTankDied;
    }

    void StageEvents_OnLocalTankDied(object sender, string eventData)
    {
        // With 0 continues used the respawn dialog opens; with 1 or more the stage ends at once as
        // tank_dead.
        if(Stage.instance.FinalPlayerRecord.continueTimes >= 1)
        {
            Stage.instance.StageEnded(StageResult.tank_dead);
        } else
        {
            respawnDialogWindowManager.ShowWindow(OnRespawnWindowFinish);
		}
    }

    void OnRespawnWindowFinish()
    {
        if(respawnDialogWindowManager.playerWillRespawn)
        {
            // If the stage ended while the dialog was open, no continue is counted and the HUD is
            // not reshown.
            if(Stage.instance.StageActive)
            {
                Stage.instance.FinalPlayerRecord.continueTimes++;
                hud.ShowWindow();
            }
        } else
        {
            Stage.instance.StageEnded(StageResult.tank_dead);
		}
    }

    void StageEvents_OnStageEnd(object sender, string eventData)
    {
        // The event payload is compared against the enum's name; without an assigned timeout
        // window, a timeout falls through to the stage-clear window.
        if (eventData == StageResult.timeout.ToString() && stageTimeoutWindow != null) { stageTimeoutWindow.ShowWindow(); return; }
        stageClearWindowManager.ShowWindow();
    }
	
	void OnDestroy()
	{
        StageEvents.OnStageEnd -= StageEvents_OnStageEnd;
        StageEvents.OnLocalTankDied -= StageEvents_OnLocalTankDied;

        _sharedInstance = null;
	}
}
