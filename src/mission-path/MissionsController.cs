/*
 * Mission selection popup. It lists the groups flagged for the mission UI as difficulty-coloured
 * toggles, and for the selected group it shows each chain as a row of mission buttons joined by
 * arrows. Every UI element comes from one of four reusable pools built in Awake, and each
 * redisplay retires the pooled objects before drawing new ones. A chain's progress is its first
 * incomplete mission: earlier missions get check marks and later ones are greyed. Selecting a
 * chain row makes its mission the game's active mission, and closing the popup retires everything.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MissionsController : NavigationPage
{
	[SerializeField][Header("Buttons")] Button closeBtn;
	[SerializeField][Header("List")] RectTransform chainsListParent;
	[SerializeField] RectTransform groupsListParent;

	[SerializeField][Header("Mission Btns")] GameObject missionBtnPrefab;

	/// <summary>
	/// Holds the mission btns for each chain.
	/// </summary>
	[SerializeField][Header("Chains")] GameObject chainRowPrefab;
	
	[SerializeField] GameObject arrowPrefab;
	[SerializeField] ToggleGroup chainRowToggleGroup;
	
	[SerializeField][Header("Required: 'GroupImage', 'Number'")] GameObject groupBtnPrefab;
	[SerializeField] ToggleGroup groupBtnToggleGroup;

	ListReusabeObjects<GameObject> missionBtnInstances;

	ListReusabeObjects<GameObject> chainRowInstances;
	ListReusabeObjects<GameObject> groupBtnInstances;
	ListReusabeObjects<GameObject> arrowInstances;
	MissionGroupingData _selectedGroup;
	int _selectedChain;
	MissionConfigData _selectedMission;

	public MissionConfigData selectedMission { get; private set; }

	/// <summary>
	/// Half grey at half alpha, used for missions and arrows beyond a chain's progress.
	/// </summary>
	readonly Color unavailableMissionColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	readonly Color availableMissionColor = Color.white;

	UISound _sound;

	protected override void Awake()
	{
		base.Awake();
			
		missionBtnInstances = new ListReusabeObjects<GameObject>(200, CreateMissionBtn, RetireReusable);
		chainRowInstances = new ListReusabeObjects<GameObject>(50, CreateChainRow, RetireReusable);
		groupBtnInstances = new ListReusabeObjects<GameObject>(50, CreateGroupBtn, RetireReusable);
		arrowInstances = new ListReusabeObjects<GameObject>(200, CreateArrow, RetireReusable);
		
		closeBtn.onClick.AddListener(() =>
		{
			Clear();
			MenusManager.instance.DisplayPopupPage(null);
		});
	}

	GameObject CreateArrow()
	{
		return GameObject.Instantiate(arrowPrefab, transform);
	}

	GameObject CreateMissionBtn()
	{
		return GameObject.Instantiate(missionBtnPrefab, transform);
	}

	GameObject CreateChainRow()
	{
		return GameObject.Instantiate(chainRowPrefab, transform);
	}
	
	GameObject CreateGroupBtn()
	{
		return GameObject.Instantiate(groupBtnPrefab, transform);
	}

	/// <summary>
	/// Retired objects go back under this controller, inactive, until a pool hands them out again.
	/// </summary>
	void RetireReusable(GameObject obj)
	{
		obj.transform.SetParent(this.transform);
		obj.SetActive(false);
	}

	/// <summary>
	/// Opens the popup and builds the groups view with the first group selected.
	/// </summary>
	protected override void NavigateToSelf()
	{
		MenusManager.instance.DisplayPopupPage(this.gameObject);
		UpdateGroupsDisplay();
		_sound = FindObjectOfType<UISound>();
	}

	/// <summary>
	/// Difficulty 0–4 maps to the easy through hell colours; any other value falls back to the easy
	/// colour.
	/// </summary>
	Color GetDifficultyColor(int difficulty)
	{
		switch(difficulty)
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
				return Constants.easyColor;
		}
	}

	/// <summary>
	/// Collects groups with showInMissionUI, sorts them by ascending order, numbers them from 1 in
	/// that order, and then shows the chains of the group at groupIxToSelect. For example, orders
	/// 5, 2, 9 are displayed as 1 (order 2), 2 (order 5), 3 (order 9).
	/// </summary>
	void UpdateGroupsDisplay(int groupIxToSelect = 0)
	{
		// Grab the groups to display (only ones where showInMissionUI is true).
		List<MissionGroupingData> groupsToDisplay = new List<MissionGroupingData>();
		for(int g = 0; g < MissionsDatabase.instance.groups.Length; g++)
		{
			MissionGroupingData group = MissionsDatabase.instance.groups[g];
			
			if(group.showInMissionUI)
			{
				groupsToDisplay.Add(group);
			}
		}
		
		// Sort so that lower order numbers will be displayed farther left.
		groupsToDisplay.Sort((MissionGroupingData a, MissionGroupingData b) => {
			return a.order.CompareTo(b.order);
		});
		
		// Add each row.
		groupBtnInstances.RetireAllObjects();
		for(int g = 0; g < groupsToDisplay.Count; g++)
		{
			MissionGroupingData group = groupsToDisplay[g];
			GameObject groupRow = groupBtnInstances.NewReusableObject();
			groupRow.transform.SetParent(groupsListParent);
			groupRow.SetActive(true);
			
			// Set color for group btn.
			Transform groupImage = groupRow.transform.Find("GroupImage");
			groupImage.GetComponent<Image>().color = GetDifficultyColor(group.difficulty);
			
			Transform groupNumTransform = groupRow.transform.Find("Number");
			groupNumTransform.GetComponent<Text>().text = (g+1).ToString();
			
			Toggle toggle = groupRow.GetComponentInChildren<Toggle>(true);
			toggle.group = groupBtnToggleGroup;
			// Listeners are removed before isOn is set, so the initial selection does not run
			// OnGroupToggleChange; the handler is added only afterwards.
			toggle.onValueChanged.RemoveAllListeners();
			toggle.isOn = g == groupIxToSelect;
			// group is a new local on each iteration, so each closure keeps its own group.
			toggle.onValueChanged.AddListener(
				// Anon function to pass the group as a variable.
				(bool isOn) => 
					{
						OnGroupToggleChange(isOn, group); 
					}
			);
		}
		
		// If only 1 group to display, hide it.
		if(groupsToDisplay.Count == 1)
		{
			groupsListParent.gameObject.SetActive(false);
		}
		
		UpdateChainsDisplayList(groupsToDisplay[groupIxToSelect]);
	}
	
	/// <summary>
	/// Only a toggle turning on rebuilds the chains; the group's other toggle switching off does
	/// nothing.
	/// </summary>
	void OnGroupToggleChange(bool isOn, MissionGroupingData group)
	{
		if(isOn)
		{
			UpdateChainsDisplayList(group);
		}
	}
	
	/// <summary>
	/// Retires every row, button and arrow, then rebuilds all chains of the group. Buttons and
	/// arrows are parented inside rows, so all three pools are reset together.
	/// </summary>
	void UpdateChainsDisplayList(MissionGroupingData group)
	{
		// Retire needed pieces.
		chainRowInstances.RetireAllObjects();
		missionBtnInstances.RetireAllObjects();
		arrowInstances.RetireAllObjects();

		for(int c = 0; c < group.missionChains.Length; c++)
		{
			MissionGroupingData.MissionGroupChainData chain = group.missionChains[c];

			GameObject rowToCreate = chainRowInstances.NewReusableObject();
			MissionChainSelectRow chainRow = rowToCreate.GetComponent<MissionChainSelectRow>();
			int firstIncompleteMissionIx = GetFirstIncompleteMissionIxInChain(group, c);
			
			rowToCreate.transform.SetParent(chainsListParent);
			rowToCreate.SetActive(true);
			
			chainRow.onBtnTapCallback = OnMissionChainRowTapped;
			chainRow.toggle.group = chainRowToggleGroup;
			chainRow.SetGroupAndChainIx(group, c);
			// Clamped so a fully completed chain, whose first incomplete index equals its length,
			// shows its last mission; for example, 5 completed missions give index 5, which
			// becomes 4.
			chainRow.SetActiveMissionByIx(Mathf.Min(firstIncompleteMissionIx, chain.mission.Length - 1));
			chainRow.currentMissionDescription.text = chainRow.activeMission.LocalizedDescription;
			chainRow.currentMissionName.text = chainRow.activeMission.LocalizedName;
			
			Transform missionBtnsListParent = chainRow.missionBtnsListParent;
			for(int m = 0; m < chain.mission.Length; m++)
			{
				MissionConfigData mission = MissionsDatabase.instance.GetMission(chain.mission[m]);

				GameObject createdBtn = missionBtnInstances.NewReusableObject();
				createdBtn.transform.SetParent(missionBtnsListParent);
				createdBtn.gameObject.SetActive(true);

				MissionSelectListBtn missionBtn = createdBtn.GetComponentInChildren<MissionSelectListBtn>();

				missionBtn.missionData = mission;
				missionBtn.chainIx = c;
				missionBtn.image.sprite = GetMissionTypeIcon(mission);
				missionBtn.onBtnTapCallback = OnMissionBtnTapped;

				// With a first incomplete index of 2: missions 0 and 1 get full colour and a check
				// mark, mission 2 gets full colour without a check, and missions 3 onward are
				// greyed.
				missionBtn.image.color = m > firstIncompleteMissionIx ? unavailableMissionColor : availableMissionColor;
				missionBtn.checkMark.gameObject.SetActive(m < firstIncompleteMissionIx);

				// An arrow follows every mission except the last. Arrows are greyed from the first
				// incomplete mission onward, so with index 2 the arrow after mission 2 is already
				// grey.
				if(m != chain.mission.Length - 1)
				{
					GameObject createdArrow = arrowInstances.NewReusableObject();
					createdArrow.SetActive(true);
					createdArrow.transform.SetParent(missionBtnsListParent);

					createdArrow.GetComponent<Graphic>().color = m >= firstIncompleteMissionIx ? unavailableMissionColor : availableMissionColor;
				}
			}
		}
	}
	
	/// <summary>
	/// Loads the sprite at Resources path "MissionTypeIcons/" followed by the iconType name.
	/// </summary>
	Sprite GetMissionTypeIcon(MissionConfigData mission)
	{
		return Resources.Load<Sprite>("MissionTypeIcons/" +  mission.iconType.ToString());
	}

	/// <summary>
	/// Selecting a row makes the row's activeMission the active mission in GameManager.
	/// </summary>
	void OnMissionChainRowTapped(MissionChainSelectRow row)
	{
		_sound.PlaySound(UISFX.ButtonPress);
		GameManager.instance.SetActiveMissionConfigData(row.activeMission);
	}
	
	/// <summary>
	/// A mission button only selects its row; if the row's toggle turns on, its callback sets the
	/// active mission.
	/// </summary>
	void OnMissionBtnTapped(MissionSelectListBtn btn)
	{
		_sound.PlaySound(UISFX.ButtonPress);
		MissionChainSelectRow chainRow = btn.GetComponentInParent<MissionChainSelectRow>();
		if(!chainRow.toggle.isOn)
		{
			chainRow.toggle.isOn = true;
		}
	}
	
	/// <summary>
	/// Returns the index of the first mission the player has not completed, or the chain length
	/// when all are done; for example, [done, done, open] gives 2.
	/// </summary>
	int GetFirstIncompleteMissionIxInChain(MissionGroupingData missionGroup, int chainIx)
	{
		MissionGroupingData.MissionGroupChainData chainData = missionGroup.missionChains[chainIx];
		for(int m = 0; m < chainData.Length; m++)
		{
			if(!PlayerData.Instance.HaveCompletedMission(chainData[m]))
			{
				return m;
			}
		}
		
		return chainData.Length;
	}

	/// <summary>
	/// Called by the close button before the popup is hidden.
	/// </summary>
	void Clear()
	{
		chainRowInstances.RetireAllObjects();
		groupBtnInstances.RetireAllObjects();
		missionBtnInstances.RetireAllObjects();
		arrowInstances.RetireAllObjects();
	}
}
