/*
 * Shows one day of a login bonus calendar: the item's name, icon, quantity and day number, plus a
 * stamp for days already claimed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusCell : MonoBehaviour {

	public enum LoginBonusCellStateEnum { Revealed, Empty, Hidden }

	[SerializeField] private Text itemNameText;
	[SerializeField] private Text dayNoText;
	[SerializeField] private Text quantityText;
	[SerializeField] private Image iconImage;

	[SerializeField] private GameObject stampObj;

	public LoginBonusCellStateEnum state = LoginBonusCellStateEnum.Hidden;

	public void UpdateDisplay(LoginBonusData data, bool hasAchievedYesterday) {
		// A bonus with no good leaves the cell in whatever state SetState last gave it.
		if (data.GetFirstGoodOrNull() == null) {
			return;
		}

		SetState(LoginBonusCellStateEnum.Revealed, hasAchievedYesterday);

		GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood vg =
		VirtualGoodDatabase.instance.GetVirtualGood(data.GetFirstGoodOrNull().shortCode);

		string iconPath = vg.GetIconPath();
		itemNameText.text = vg.Name;
		// Order is zero-based, so order 0 shows as day 1.
		dayNoText.text = (data.order + 1).ToString();
		quantityText.text = data.GetFirstGoodOrNull().quantity.ToString();
		iconImage.sprite = Resources.Load<Sprite>(iconPath);
	}

	/// <summary>
	/// Only Revealed shows the texts; Empty and Hidden both hide them, and the stamp appears only
	/// when a cell is revealed and achieved.
	/// </summary>
	public void SetState(LoginBonusCellStateEnum newState, bool hasAchievedYesterday) {
		itemNameText.enabled = newState == LoginBonusCellStateEnum.Revealed;
		dayNoText.enabled = newState == LoginBonusCellStateEnum.Revealed;
		quantityText.enabled = newState == LoginBonusCellStateEnum.Revealed;

		stampObj.SetActive(newState == LoginBonusCellStateEnum.Revealed && hasAchievedYesterday);
	}
}
