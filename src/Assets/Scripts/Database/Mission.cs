// The mission played in a stage, built from the mission the player chose: its properties, each counting during the stage.
public class Mission
{
	public string id;
	public MissionProperty[] properties;

	/// The properties whose status the player's data saves go on from their saved progress.
	public Mission(MissionConfigData data)
	{
		id = data.id;
		int[] savedProgress = PlayerData.Instance.GetMissionPropertyProgress(data.id);
		properties = new MissionProperty[data.properties.Length];
		for (int i = 0; i < properties.Length; i++)
		{
			bool saved = data.properties[i].shouldSave && savedProgress != null && i < savedProgress.Length;
			properties[i] = new MissionProperty(data.properties[i], saved ? savedProgress[i] : 0);
		}
	}

	/// Complete when every property is active.
	public bool IsComplete()
	{
		for (int i = 0; i < properties.Length; i++)
		{
			if (!properties[i].IsActive())
				return false;
		}
		return true;
	}

	/// Each property's value for the player's data (0 for those it does not save).
	public int[] GetPropertyProgress()
	{
		int[] progress = new int[properties.Length];
		for (int i = 0; i < properties.Length; i++)
		{
			progress[i] = properties[i].setupDat.shouldSave ? properties[i].GetCurrentValue() : 0;
		}
		return progress;
	}
}
