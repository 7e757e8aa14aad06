/*
 * Row for one chain of a mission group. It holds the group, the chain index and the mission it
 * shows, and reports itself through onBtnTapCallback when its toggle turns on. SetGroupAndChainIx
 * must run before SetActiveMissionByIx, and disabling the row clears the group, callback and
 * mission.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MissionChainSelectRow : MonoBehaviour
{
    public int chainIx { get; private set; }
    public MissionGroupingData missionGroup { get; private set; }
    public MissionConfigData activeMission { get; private set; }
    
    [HideInInspector]
    public Action<MissionChainSelectRow> onBtnTapCallback;
    
    
    public Toggle toggle;                   // 체인 버튼 당 토글. Toggle Group에 같이 엮이면 알아서 관리해줌.    
    public Transform missionBtnsListParent; // 미션 버튼들 붙는 컨테이너.
    public Text currentMissionName; 
    public Text currentMissionDescription; 
    
    
    public void SetGroupAndChainIx(MissionGroupingData group, int ix)
    {
        missionGroup = group;
        chainIx = ix;
    }

    /// <summary>
    /// An empty chain or an index past the end leaves activeMission unchanged; for example, a chain
    /// of 3 accepts 0–2.
    /// </summary>
    public void SetActiveMissionByIx(int ix)
    {
        if(missionGroup == null)
        {
            Debug.LogError("Setup the group and chain index before calling this function.");
        }
        else
        {
            MissionGroupingData.MissionGroupChainData chainData = missionGroup.missionChains[chainIx];
            if(chainData.Length > 0 && ix < chainData.Length)
            {
                activeMission = MissionsDatabase.instance.GetMission(chainData[ix]);
            }
        }
    }
    
    void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggleChanged);
    }
    
    /// <summary>
    /// Only the switch to on calls back, so when a toggle group changes rows only the newly
    /// selected row notifies.
    /// </summary>
    void OnToggleChanged(bool isOn)
    {
        if(isOn && onBtnTapCallback != null)
        {
            onBtnTapCallback(this);
        }
    }
    
    private void OnDisable()
    {
        missionGroup = null;
        onBtnTapCallback = null;
        activeMission = null;
    }
}
