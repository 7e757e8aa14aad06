/*
 * A popup that lays out one login-bonus group in its cells and stamps the days reached so far.
 * Group "D" is the regular bonus, which keeps every cell visible and shows the animated stamp; any
 * other group hides the cells that have no bonus. Both the close button and back navigation invoke
 * OnOKButtonTapped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class LoginBonusController : NavigationPage {

	[SerializeField] private Button closeBtn;

	[SerializeField] private List<LoginBonusCell> cellList;

	[SerializeField] private GameObject stampObj;

	public string groupId;

	// login/achv day in this group
	public int achievedOrder = 0;

	bool isRegularBonus = true;

	public Action OnOKButtonTapped;
	public bool shouldTurnOffUnusedCell = false;

	protected override void Awake() {
		base.Awake();

		closeBtn.onClick.AddListener(() => {
			gameObject.SetActive(false);
			if (OnOKButtonTapped != null) {
				OnOKButtonTapped();
			}
		});
	}

	protected override void NavigateToSelf() {
		MenusManager.instance.DisplayPopupPage(gameObject);
		switch (groupId){
			case "D":isRegularBonus = true; break;
			default:isRegularBonus = false; break;
		}

		shouldTurnOffUnusedCell = !(isRegularBonus);

		stampObj.SetActive(isRegularBonus);

		FillData(LoginBonusDatabase.instance.GetBonusesByGroupID(groupId));
	}

	/// <summary>
	/// Bonuses must not outnumber cells. With achievedOrder 2, cells 0 and 1 get their own stamps,
	/// and the shared stamp moves onto cell 2, shrinking from ten times its size to normal over one
	/// second.
	/// </summary>
	void FillData(LoginBonusData[] bonuses) {
		for (int i = 0; i < cellList.Count; i++) {
			if (!shouldTurnOffUnusedCell) {
				cellList[i].gameObject.SetActive(true);
				cellList[i].SetState(isRegularBonus ? LoginBonusCell.LoginBonusCellStateEnum.Empty : LoginBonusCell.LoginBonusCellStateEnum.Hidden, false);
			} else {
				cellList[i].gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < bonuses.Length; i++) {
			cellList[i].gameObject.SetActive(true);
			cellList[i].UpdateDisplay(bonuses[i], i < achievedOrder);

			if (i == achievedOrder) {
				stampObj.transform.position = cellList[i].transform.position;
				stampObj.transform.DOScale(1, 1.0f).From(Vector3.one * 10);
			}
		}
	}

	public override void NavigateBack() {
		base.NavigateBack();
		if (OnOKButtonTapped != null) {
			OnOKButtonTapped();
		}
	}
}
