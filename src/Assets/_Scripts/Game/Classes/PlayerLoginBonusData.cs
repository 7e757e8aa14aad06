/*
 * Tracks login bonus state: which bonus groups were awarded and how far the list of bonus events
 * has been shown.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerLoginBonusData
{
    /// <summary>
    /// Index of the last shown event; -1 means none yet, so the next unshown event is always
    /// shownEventIndex + 1.
    /// </summary>
    public int shownEventIndex = -1;
    public int achievedOrder;
    public PlayerLoginBonusEventData[] loginBonusEvents;
    public string[] hasAwardedGroupIds;

    public bool HasRegularLoginBonusReward
    {
        get
        {
            return this.hasAwardedGroupIds != null &&
                    Array.IndexOf<string>(this.hasAwardedGroupIds, "D") >= 0;
        }
    }

    public bool HasBonusEventToShow
    {
        get
        {
            // With 3 events and index -1 this is true; after three OnEventShow calls the index is
            // 2 and 3 > 3 is false. A null array throws here.
            return this.loginBonusEvents.Length > 0 && this.loginBonusEvents.Length > this.shownEventIndex + 1;
        }
    }

    /// <summary>
    /// Call only when HasBonusEventToShow is true; otherwise the index runs past the array and
    /// throws.
    /// </summary>
    public string GetFirstUnShownEventGroupID()
    {
        return this.loginBonusEvents[this.shownEventIndex + 1].groupId;
    }

    public PlayerLoginBonusEventData GetFirstUnShownEvent()
    {
        return this.loginBonusEvents[this.shownEventIndex + 1];
    }

    /// <summary>
    /// Advances past the event returned by GetFirstUnShownEvent, so call it once per event shown.
    /// </summary>
    public void OnEventShow()
    {
        shownEventIndex++;
    }
}
