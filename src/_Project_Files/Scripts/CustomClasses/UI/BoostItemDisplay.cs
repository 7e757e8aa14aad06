/*
 * Drives one selectable boost entry: a toggle with a name, an icon, and either a coin cost or a
 * ticket count, all filled by UpdateDisplay from a GameSparks virtual good. Turning the toggle on
 * asks the scene's GameStartController for the summed cost of the selected boosts. If the player's
 * coins fall short, it switches the toggle back off and shows a dialog. Awake looks up any
 * unassigned child widgets by name, so it has to run before UpdateDisplay. ClearDisplay resets the
 * entry so it can be reused.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostItemDisplay : MonoBehaviour
{
	[SerializeField]
	Toggle toggle = null;
	[SerializeField]
	RawImage icon = null;
	[SerializeField]
	Text nameTxt = null;

	[SerializeField]
	[Header("Bolt cost")]
	GameObject boltCostParentGO = null;
	[SerializeField]
	Text costTxt = null;

	[SerializeField]
	[Header("Have tickets display")]
	GameObject ticketDisplayParentGO = null;
	[SerializeField]
	Text ticketCountTxt = null;

	public string boostShortCode;
	public int coinCost;
	public BoostType boostType;
	public float boostValue;
	public bool playerHasATicket;

	public bool IsOn()
	{
		return toggle.isOn;
	}

	private void Awake()
	{
		if (toggle == null)
		{
			toggle = GetComponentInChildren<Toggle>(true);
		}

		if (toggle != null)
		{
			if (icon == null)
			{
				icon = toggle.transform.Find("Icon").GetComponent<RawImage>();
			}
			if (nameTxt == null)
			{
				nameTxt = toggle.transform.Find("Text_Name").GetComponent<Text>();
			}
			if (costTxt == null)
			{
				costTxt = toggle.transform.Find("Text_Amount").GetComponent<Text>();
			}

			// The listener is removed again in OnDestroy, so pooled instances don't leave stale
			// handlers on a destroyed toggle.
			toggle.onValueChanged.AddListener(OnToggleChanged);
		}
	}

	private void OnDestroy()
	{
		if (toggle != null)
		{
			toggle.onValueChanged.RemoveListener(OnToggleChanged);
		}
	}

	public void OnToggleChanged(bool isOn)
	{
		if (isOn)
		{
			var gameStartController = FindObjectOfType<GameStartController>();
			// This toggle is already on at this point, so its own cost is part of the sum unless
			// it uses a ticket. For example, with 50 coins and selected boosts costing 30 and 40,
			// the total is 70 and the toggle is reset. Setting isOn to false calls this handler
			// again with false, which does nothing.
			var boltsReqForBoosts = gameStartController.GetSelectedBoostsTotalCoinCost();
			var boltsPlayerHave = PlayerData.Instance.Coins;
			if (boltsPlayerHave < boltsReqForBoosts)
			{
				toggle.isOn = false;
				DialogPopup.Create(Language.Get("NotEnoughCoinsForBoost", LocalizationSheet.MenuUnity));
			}
		}
	}

	public void SetToggleOn()
	{
		if (toggle == null)
		{
			toggle = GetComponentInChildren<Toggle>(true);
		}

		toggle.isOn = true;
	}

	public void UpdateDisplay(GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood virtualGood)
	{
		// A missing cost becomes 0.
		coinCost = (int)virtualGood.Currency1Cost.GetValueOrDefault();

		nameTxt.text = virtualGood.Name;

		// check inventory to see if actually need to show a ticket
		var inventory = PlayerData.Instance.GetInventory();
		int ticketCount = 0;
		if (inventory.ContainsKey(virtualGood.ShortCode))
		{
			ticketCount = (int)inventory[virtualGood.ShortCode];
		}
		// A short code absent from the inventory leaves the count at 0, so the coin cost panel is
		// shown instead.
		if (ticketCount > 0)
		{
			playerHasATicket = true;

			boltCostParentGO.SetActive(false);
			ticketDisplayParentGO.SetActive(true);

			ticketCountTxt.text = string.Format(Language.Get("BoostTicketCountFormat", LocalizationSheet.MenuUnity), ticketCount);
			// Rebuilds the layout right away so the panel resizes to the new text in this frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(ticketDisplayParentGO.GetComponent<RectTransform>());
		}
		else
		{
			playerHasATicket = false;
			ticketDisplayParentGO.SetActive(false);

			boltCostParentGO.SetActive(true);
			costTxt.text = string.Format(Language.Get("BoostItemCostFormat", LocalizationSheet.MenuUnity), coinCost);
			LayoutRebuilder.ForceRebuildLayoutImmediate(boltCostParentGO.GetComponent<RectTransform>());

		}
		// icon
		var psetData = virtualGood.PropertySet.GetGSData("data");
		var iconFN = "";
		if (psetData.ContainsKey("icon"))
		{
			iconFN = psetData.GetString("icon");
		}
		var bundleFP = "";
		if (psetData.ContainsKey("bundle"))
		{
			bundleFP = psetData.GetString("bundle");
		}
		// The icon is loaded from Resources only when no bundle path is set. Otherwise the texture
		// is left as it was.
		if (string.IsNullOrEmpty(bundleFP))
		{
			icon.texture = Resources.Load<Texture2D>("item_icons/" + iconFN);
		}


		// fill other fields
		boostShortCode = virtualGood.ShortCode;
		boostType = StringToBoostType(psetData.GetString("boostType"));
		boostValue = psetData.GetFloat("boostValue").GetValueOrDefault(0);
	}

	public void ClearDisplay()
	{
		if (nameTxt != null)
		{
			nameTxt.text = string.Empty;
		}

		if (costTxt != null)
		{
			costTxt.text = string.Empty;
		}

		// Unlike the text fields, the toggle has no null check here, so it must already be
		// assigned.
		toggle.isOn = false;
		playerHasATicket = false;
	}

	/// <summary>
	/// Compares against each enum name exactly and case-sensitively. It returns Unknown for null or
	/// for any name that doesn't match.
	/// </summary>
	public BoostType StringToBoostType(string str)
	{
		var allBoostTypes = (BoostType[])System.Enum.GetValues(typeof(BoostType));
		for (int i = 0; i < allBoostTypes.Length; i++)
		{
			if (allBoostTypes[i].ToString() == str)
				return allBoostTypes[i];
		}

		return BoostType.Unknown;
	}
}
