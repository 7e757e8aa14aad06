using System;
using System.Collections.Generic;

// What the player did in a stage, sent to the server with the in-game session.
[Serializable]
public class StagePlayerRecord
{
	public Dictionary<string, long> consumedItems = new Dictionary<string, long>();
	public List<string> insectTypesCaptured = new List<string>();
}
