using System;
using System.Collections.Generic;

// What the player did in a stage, sent to the server with the in-game session.
[Serializable]
public class StagePlayerRecord
{
	public float score;
	public int coins;
	public int exp;
	public int stars;
	public int difficulty;
	public bool isVictory;
	public int continueTimes;
	public string mission;
	public bool missionCompleted;
	public int[] missionPropertyProgress;
	public Dictionary<string, long> consumedItems = new Dictionary<string, long>();
	public List<string> insectTypesCaptured = new List<string>();
}
