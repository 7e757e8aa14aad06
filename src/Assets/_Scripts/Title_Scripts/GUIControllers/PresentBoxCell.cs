/*
 * Fills one present-box row from a RuntimeItem and keeps the controller that created it. Accepting
 * hands the item's id and gift code to the controller, then hides the row or refreshes its
 * quantity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PresentBoxCell : MonoBehaviour
{
	[SerializeField]
	private RawImage presentImage	= default(RawImage);
	[SerializeField]
	private Text dateText			= default(Text);
	[SerializeField]
	private Text quantityText		= default(Text);
	[SerializeField]
	private Text descriptionText	= default(Text);
	[SerializeField]
	private GameObject acceptButtonObj = default(GameObject);

	private RuntimeItem data;

	public PresentBoxController managerScript;

	public GameObject AcceptButtonObj
	{
		get { return acceptButtonObj; }
	}

	public void UpdateDisplay(RuntimeItem _data, PresentBoxController _managerScript)
	{
		data = _data;
		managerScript = _managerScript;

		// Update image
		string path = VirtualGoodDatabase.instance.GetVirtualGood(data.giftCode).GetIconPath();
		// An empty path leaves whatever texture the image already had.
		if (!string.IsNullOrEmpty(path)) 
		{
			presentImage.texture = Resources.Load<Texture>(path);
		}

		// Update time
		DateTime dt = data.ExpiredDate;
		// Month, day and year are passed as arguments 0, 1 and 2, and the localized template
		// decides their order.
		dateText.text = string.Format(Language.Get("ExpireDate"), dt.Month, dt.Day, dt.Year);

		// Update quantity
		quantityText.text = data.amount.ToString();

		// Update description
		descriptionText.text = Language.Has(data.message, LocalizationSheet.CloudCode.ToString())? 
			Language.Get(data.message, LocalizationSheet.CloudCode) : 
			data.message;

		acceptButtonObj.SetActive(true);
	}

	public void OnClickAccept()
	{
		managerScript.AcceptGift(data.id, data.giftCode, delegate(int reducedAmount) {

			// The choice depends on the item's stored amount: zero or less hides the whole row.
			if(data.amount <=0)
			{ // Disable cell
				gameObject.SetActive(false);
			}
			else
			{
				quantityText.text = data.amount.ToString();
			}
		});	
	}

	public int GetID()
	{
		return data.id;
	}
}
