/*
 * Each frame, reads the game's active mission and the player's data and shows one of three panels.
 * The empty panel appears when either of these is missing. The cleared panel appears when the
 * player has completed the mission, and the detail panel appears otherwise. Panels are redrawn
 * only when the mission id differs from the cached _lastseen, and that cache is cleared whenever
 * the empty panel shows. For the detail panel, UpdateMissionDisplays destroys the previous widgets
 * and clones one progress bar or toggle per mission property into the grid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CachedSelectedMissionView : MonoBehaviour
{
    [SerializeField]
    [Header("panels")]
    GameObject noMission;

    [SerializeField]
    GameObject missionCleared;

    [SerializeField]
    GameObject missionDetailParent;

    [SerializeField]
    [Header("Icon, name, desc")]
    Text missionDesc;

    [SerializeField]
    Text missionName;

    [SerializeField]
    Image missionTypeIcon;

    [SerializeField]
    Image missionClearIcon;

    /// <summary>
    /// last seen id config
    /// </summary>
    string _lastseen = null;

    [SerializeField]
    [Header("Progress displays")]
    GridLayoutGroup grid;

    [SerializeField]
    GameObject progressBarPrefab;

    [SerializeField]
    GameObject togglePrefab;

    /// <summary>
    /// Instances we may be using to display progress
    /// </summary>
    GameObject[] displayInstances = null;

    int[] _lastSeenValues = null;

    /// <summary>
    /// Reloads the selection before the first Update reads it. The prefabs are deactivated because
    /// the widgets are cloned from them and each clone is switched on itself.
    /// </summary>
    void Awake()
    {
        if (GameManager.instance.activeMissionConfigData == null)
        {
            GameManager.instance.ReloadActiveMissionConfigUISelection();
        }

        // disable the prefab objects so they aren't doing anything
        progressBarPrefab.SetActive(false);
        togglePrefab.SetActive(false);
    }

    void Update()
    {
        MissionConfigData data = GameManager.instance.activeMissionConfigData;

        // No mission or no player data: show the empty panel
        if (data == null || PlayerData.Instance == null)
        {
            if (!noMission.activeSelf)
            {
                noMission.SetActive(true);
            }
            if (missionDetailParent.activeSelf)
            {
                missionDetailParent.SetActive(false);
            }
            if (missionCleared.activeSelf)
            {
                missionCleared.SetActive(false);
            }

            // Clearing the cache makes the next mission found redraw, even if its id is the same
            // as before.
            _lastseen = null;
        }
        // any other time mission is updated
        else if (data.id != _lastseen)
        {
            if (noMission.activeSelf)
            {
                noMission.SetActive(false);
            }
            // A completed mission shows only the cleared panel, so its properties are not drawn.
            bool missionsCompleted = PlayerData.Instance.HaveCompletedMission(data.id);
            if (missionsCompleted)
            {
                if (noMission.activeSelf)
                {
                    noMission.SetActive(false);
                }
                if (missionDetailParent.activeSelf)
                {
                    missionDetailParent.SetActive(false);
                }
                if (!missionCleared.activeSelf)
                {
                    missionCleared.SetActive(true);
                }
            }
            else
            {
                if (noMission.activeSelf)
                {
                    noMission.SetActive(false); 
                }
                if (missionCleared.activeSelf)
                {
                    missionCleared.SetActive(false);
                }
                if (!missionDetailParent.activeSelf)
                {
                    missionDetailParent.SetActive(true);
                }

                missionTypeIcon.gameObject.SetActive(!missionsCompleted);
                missionClearIcon.gameObject.SetActive(missionsCompleted);

                // The sprite is loaded by path from the icon type's name; Resources.Load returns
                // null when no such sprite exists.
                missionTypeIcon.sprite = Resources.Load<Sprite>("MissionTypeIcons/" + data.iconType.ToString());

                missionDesc.text = data.LocalizedDescription;
                missionName.text = data.LocalizedName;

                MissionGroupingData group = data.groupRef;
                if (group != null)
                {
                    Color c = GetDifficultyColor(group.difficulty);
                    // The alpha is forced to 1 so the name stays fully opaque whatever alpha the
                    // constant holds.
                    c.a = 1;
                    missionName.color = c;
                }

                UpdateMissionDisplays(data);
            }
            // Cached after either branch, so progress changes under the same id are not redrawn
            // until the id changes.
            _lastseen = data.id;
        }

    }

    /// <summary>
    /// Maps 0 through 4 to the five difficulty colors; any other value falls back to the easy
    /// color.
    /// </summary>
    Color GetDifficultyColor(int difficulty)
    {
        switch (difficulty)
        {
            case 0:
                return Constants.easyColor;
            case 1:
                return Constants.normalColor;
            case 2:
                return Constants.hardColor;
            case 3:
                return Constants.cruelColor;
            case 4:
                return Constants.hellColor;
            default:
                return Constants.easyColor ;
        }
    }

    void ClearDisplayedBars()
    {
        if (displayInstances != null && displayInstances.Length > 0)
        {
            for (int i = 0; i < displayInstances.Length; i++)
            {
                Destroy(displayInstances[i]);
            }
            displayInstances = null;
        }
    }

    /// <summary>
    /// The array is sized to the property count, so widget i belongs to property i. A property with
    /// any other display type leaves its slot null. Progress is read once and shared by every
    /// widget.
    /// </summary>
    void UpdateMissionDisplays(MissionConfigData missionDat)
    {
        ClearDisplayedBars();
        displayInstances = new GameObject[missionDat.properties.Length];
        var progress = PlayerData.Instance.GetMissionPropertyProgress(missionDat.id);
        for (int i = 0; i < missionDat.properties.Length; i++)
        {
            switch (missionDat.properties[i].displayType)
            {
                case MissionPropertyDisplayType.progressbar:
                    UpdateProgressBar(missionDat, progress, i);
                    break;
                case MissionPropertyDisplayType.toggle:
                    UpdateToggle(missionDat, progress, i);
                    break;
            }
        }
    }

    void UpdateProgressBar(MissionConfigData missionDat, int[] progressData, int propIx)
    {
        // Missing progress, or an array shorter than the property list, counts as 0. Example: v =
        // 3 with targetValue 5 gives 0.6 and the text "desc (3/5)"; v = 7 clamps to 1 and shows
        // the Done string instead.
        int v = (progressData == null || progressData.Length <= propIx) ? 0 : progressData[propIx];
        displayInstances[propIx] = GameObject.Instantiate(progressBarPrefab, Vector3.zero, Quaternion.identity, grid.transform);
        // The clone is parented to the grid with its local transform reset so the layout group
        // places it; SetActive is needed because the prefab was deactivated in Awake.
        displayInstances[propIx].transform.ResetTransformLocally();
        displayInstances[propIx].gameObject.SetActive(true);
        float progress = Mathf.Clamp01((float)v / (float)missionDat.properties[propIx].targetValue);
        Text text = displayInstances[propIx].GetComponentInChildren<Text>();
        if (progress == 1)
        {
            text.text = Language.Get("Done", LocalizationSheet.CommonStrings);
        }
        else
        {
            text.text = missionDat.GetLocalizedPropertyDescription(propIx) + " (" + v + "/" + missionDat.properties[propIx].targetValue + ")";
        }
        displayInstances[propIx].GetComponentInChildren<Slider>().value = progress;
    }

    void UpdateToggle(MissionConfigData missionDat, int[] progressData, int propIx)
    {
        int v = (progressData == null || progressData.Length <= propIx) ? 0 : progressData[propIx];
        displayInstances[propIx] = GameObject.Instantiate(togglePrefab, Vector3.zero, Quaternion.identity, grid.transform);
        displayInstances[propIx].transform.ResetTransformLocally();
        displayInstances[propIx].gameObject.SetActive(true);
        // The on state comes from the property rule rather than a ratio, but the text keeps the
        // same value/target format.
        bool isOn = MissionProperty.WouldValueMakePropertyActive(missionDat.properties[propIx], v);
        Text text = displayInstances[propIx].GetComponentInChildren<Text>();
        if (isOn)
        {
            text.text = Language.Get("Done", LocalizationSheet.CommonStrings);
        }
        else
        {
            text.text = missionDat.GetLocalizedPropertyDescription(propIx) + " (" + v + "/" + missionDat.properties[propIx].targetValue + ")";
        }
        displayInstances[propIx].GetComponentInChildren<Toggle>().isOn = isOn;
    }
}
