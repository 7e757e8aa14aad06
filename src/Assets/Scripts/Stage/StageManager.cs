using UnityEngine;

// The stage's scene-side manager: told when the flyover over the stage has finished its path.
public class StageManager : MonoBehaviour
{
	public static StageManager instance;

	[System.NonSerialized] public bool flyoverFinished;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void OnFlyoverFollowerFinished()
	{
		flyoverFinished = true;
	}
}
