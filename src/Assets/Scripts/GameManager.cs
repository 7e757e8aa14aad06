using System.Collections.Generic;
using UnityEngine;

// The game's state that outlives the scenes: what the server says is running and the stage being played.
public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	public List<string> runningPromoEventIds = new List<string>();
	public string ingameSessionID;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
