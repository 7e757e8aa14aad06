/*
 * Fills one event mission panel with its name, its description and a status text, chosen by
 * comparing the mission's position with the position of the ongoing mission.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventMissionPage : MonoBehaviour 
{
	public Transform[] orderedMissionButtons;
	public Text description;
	public Text missionName;
	public Text missionStatus;

	/// <summary>
	/// Looks up the mission config by id, then fills the panel the same way as the overload below.
	/// </summary>
	public void UpdateDescription(string missionId, int missionIx, int ongoingMissionIx)
	{
		UpdateDescription(MissionsDatabase.instance.GetMission(missionId), missionIx, ongoingMissionIx);
	}

    /// <summary>
    /// With ongoingMissionIx 2: index 2 shows the ongoing status, index 1 the completed status, and
    /// index 3 the locked status with an empty description.
    /// </summary>
    public void UpdateDescription(MissionConfigData missionData, int missionIx, int ongoingMissionIx)
    {
		description.text = missionData.LocalizedDescription;
		// Falls back to the mission id when there is no localized description.
		if(string.IsNullOrEmpty(missionData.LocalizedDescription))
		{
			description.text = missionData.id;
		}
		missionName.text = missionData.LocalizedName;
		if(missionIx == ongoingMissionIx)
		{
			missionStatus.text = Language.Get("EvtMissionOnGoingStatus", LocalizationSheet.Event);
		}
		else if(missionIx < ongoingMissionIx)
        {
			missionStatus.text = Language.Get("EvtMissionCompletedStatus", LocalizationSheet.Event);
		}
        else
        {
			missionStatus.text = Language.Get("EvtMissionLockedStatus", LocalizationSheet.Event);
			// Locked missions hide their description, even if one was set above.
			description.text = string.Empty;
		}
    }
}
