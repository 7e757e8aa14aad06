/*
 * Runs the promotional events popup, which has three panels: a list of running or past events, a
 * per-tank ranking for one event, and a detailed ranking for one tank type. NavigateToSelf and the
 * open and close methods set which panels are active, and OnClickClose steps back one panel at a
 * time. On each visit the controller starts loading emblem and ribbon textures from asset bundles.
 * It also moves events whose end date has passed from the running list to the past list. Cells and
 * ranking controllers receive this controller when filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class PromoEventsController : NavigationPage
{
	[SerializeField]
	private List<PromoEventCell> cellList	= default(List<PromoEventCell>);
	[SerializeField]
	private PromoEventCell       sampleCell	= default(PromoEventCell);
	[SerializeField]
	private GameObject eventListParentObj	= default(GameObject);
	[SerializeField]
	private GameObject rankingParentObj	= default(GameObject);
	[SerializeField]
	private GameObject rankingByTankParentObj	= default(GameObject);

	private Dictionary<string,Texture> emblemTextureDict = new Dictionary<string, Texture>();
	private Dictionary<string,Texture> ribbonTextureDict = new Dictionary<string, Texture>();
	private Dictionary<int, Texture> deviceTextureDict = new Dictionary<int, Texture>();
	/// <summary>
	/// Indexed by military device number, so GetMilitaryDeviceTexture accepts 0 to 3.
	/// </summary>
	private string[] deviceIconFileNames = new string[] { "DeviceStarBronze", "DeviceStarSilver", "DeviceStarGold", "DeviceNumber1" };

	private List<PromoEventData> allRunningEvents;
	private List<PromoEventData> allPassEvents;
	private int tabIndex;
	private const int currentEventsTab = 0;
	private const int pastEventsTab = 1;
	/// <summary>
	/// Set after the first successful leaderboard load; until then OnClickShowLeaderboard passes
	/// true as the second argument to CheckToLoadLeaderboardFromServer.
	/// </summary>
	private bool hasLoadedLeaderboard;

	// === Mandatory Navigation Methods ========================================
	protected override void NavigateToSelf()
	{
		MenusManager.instance.DisplayPopupPage(gameObject);

		LoadEmblemAndRibbonTextureDict();

		// Every visit starts on the event list, with both ranking panels hidden.
		eventListParentObj.SetActive(true);
		rankingByTankParentObj.SetActive(false);
		rankingParentObj.SetActive(false);

		// The event lists are built once per controller; later visits only move events that have
		// since expired.
		if(allRunningEvents == null)
		{
			allRunningEvents = PromoEventsDatabase.instance.GetPromoEvents(GameManager.instance.runningPromoEventIds);
			allPassEvents = new List<PromoEventData>();
		}

		long now = UnixTimeConverter.ToUnixTime(DateTime.UtcNow);
		// Walking backward lets RemoveAt run without skipping; with [A expired, B], B is kept at i
		// = 1 and A is moved at i = 0, and events moved in one pass land in the past list in
		// reverse order.
		for(int i = allRunningEvents.Count-1; i >= 0; i--)
		{
			if (allRunningEvents [i].endDate < now)
			{
				allPassEvents.Add (allRunningEvents[i]);
				allRunningEvents.RemoveAt (i);
			}
		}

		FillData (allRunningEvents);
	}

	private void FillData(List<PromoEventData> data)
	{
		EnsureCellList(data.Count);
		// Cells beyond the data count are hidden, not destroyed, so the other tab can reuse them.
		for (int i = 0; i < cellList.Count; i++)
		{
			if (data.Count <= i)
			{
				cellList[i].gameObject.SetActive(false);
			}
			else
			{
				cellList[i].gameObject.SetActive(true);
				cellList[i].UpdateDisplay(data[i], this);
			}
		}
	}

	private void EnsureCellList(int dataCount)
	{
		while (cellList.Count < dataCount)
		{
			GameObject newCell = Instantiate(sampleCell.gameObject);
			newCell.transform.SetParent(sampleCell.transform.parent);
			newCell.transform.localScale = sampleCell.transform.localScale;
			newCell.transform.localRotation = sampleCell.transform.localRotation;
			newCell.transform.localPosition = sampleCell.transform.localPosition;
			cellList.Add(newCell.GetComponentInChildren<PromoEventCell>());
		}
	}

	// Group the skins' IDs by the name of the asset bundles that their textures are packed in to reduce the number of asset bundles we need to load.
	private Dictionary<string, List<string>> GetEmblemIDsByAssetBundleDict()
	{
		Dictionary<string, List<string>> emblemIDsByAssetBundle = new Dictionary<string, List<string>>();
		for (int i = 0; i < TankSkinDatabase.instance.skins.Length; i++)
		{
			string emblemBundleShortCode = TankSkinDatabase.instance.skins[i].bundle;
			// Skins with no bundle have nothing to load and are left out of the grouping.
			if (string.IsNullOrEmpty(emblemBundleShortCode))
			{
				continue;
			}

			List<string> emblemIDsList;
			if (emblemIDsByAssetBundle.TryGetValue(emblemBundleShortCode, out emblemIDsList))
			{
				emblemIDsList.Add(TankSkinDatabase.instance.skins[i].id);
			}
			else
			{
				emblemIDsList = new List<string>() { TankSkinDatabase.instance.skins[i].id };
			}
			// The write-back is needed for a bundle's first skin; for later skins it stores the
			// same list again.
			emblemIDsByAssetBundle[emblemBundleShortCode] = emblemIDsList;
		}
		return emblemIDsByAssetBundle;
	}

	private void LoadEmblemAndRibbonTextureDict()
	{
		Dictionary<string, List<string>> emblemIDsByAssetBundle = GetEmblemIDsByAssetBundleDict();
		HashSet<string> assetBundlesDone = new HashSet<string>();
		for (int i = 0; i < TankSkinDatabase.instance.skins.Length; i++)
		{
			string emblemBundleShortCode = TankSkinDatabase.instance.skins[i].bundle;
			// Each bundle is requested once per call even when many skins share it, and the
			// grouped dictionary hands the callback all of that bundle's skins.
			if (string.IsNullOrEmpty(emblemBundleShortCode) || assetBundlesDone.Contains(emblemBundleShortCode))
			{
				continue;
			}
			assetBundlesDone.Add(emblemBundleShortCode);
			AssetBundleManager.LoadAssetBundle(
				emblemBundleShortCode,
				(AssetBundle assetBundle) =>
				{
					// Loading is asynchronous and a null bundle is ignored, so a texture can be
					// absent for a while or for good, and the getters then return null.
					if (assetBundle != null)
					{
						List<string> emblemIDs = emblemIDsByAssetBundle[emblemBundleShortCode];
						foreach (string emblemID in emblemIDs)
						{
							string emblemAsset = TankSkinDatabase.instance.GetItem(emblemID).asset;
							// Names come from the skin's asset field; an asset "x" reads
							// emblem_x.png and ribbon_x.png.
							emblemTextureDict[emblemID] = assetBundle.LoadAsset<Texture>("emblem_" + emblemAsset + ".png");
							ribbonTextureDict[emblemID] = assetBundle.LoadAsset<Texture>("ribbon_" + emblemAsset + ".png");
						}
					}
				},
				null);
		}
	}

	public Texture GetRibbonTexture(string emblemID)
	{
		Texture ribbonTexture = null;
		ribbonTextureDict.TryGetValue(emblemID, out ribbonTexture);
		return ribbonTexture;
	}

	public Texture GetEmblemTexture(string emblemID)
	{
		Texture emblemTexture = null;
		emblemTextureDict.TryGetValue(emblemID, out emblemTexture);
		return emblemTexture;
	}

	public Texture GetMilitaryDeviceTexture(int militaryDeviceNumber)
	{
		if(!deviceTextureDict.ContainsKey(militaryDeviceNumber))
		{
			// Loaded from Resources on first request and cached by device number afterwards.
			deviceTextureDict[militaryDeviceNumber] = Resources.Load<Texture>("device_icons/" + deviceIconFileNames[militaryDeviceNumber]);
		}
		return deviceTextureDict[militaryDeviceNumber];
	}

	// -------------------------------------------
	public void ToggleCurrentEvents(bool isOn)
	{
		// A toggle reports both turning on and turning off; only the one turned on switches the
		// tab.
		if (isOn)
		{
			SwitchTab(currentEventsTab);
		}
	}

	public void TogglePassEvents(bool isOn)
	{
		if (isOn)
		{
			SwitchTab(pastEventsTab);
		}
	}

	private void SwitchTab(int tab)
	{
		tabIndex = tab;
		switch (tabIndex) 
		{
		case currentEventsTab:
			FillData (allRunningEvents);
			break;
		case pastEventsTab:
			FillData (allPassEvents);
			break;
		}
	}

	// -------------------------------------------
	public void OnClickShowLeaderboard(PromoEventData eventData)
	{
		bool hasCancelled = false;
		// Cancelling only sets a flag; a success that arrives later leaves the panels untouched.
		ServerPopup loadingObj = ServerPopup.Create(
			true, 
			obj => {
				hasCancelled = true;
				Destroy(obj);
			});
		GameManager.instance.CheckToLoadLeaderboardFromServer(
			eventData.id,
			!hasLoadedLeaderboard,
			() => { 
				if(!hasCancelled){
					hasLoadedLeaderboard = true;
					eventListParentObj.SetActive (false);
					rankingByTankParentObj.SetActive (true);
					rankingByTankParentObj.GetComponent<PromoEventsTankRankingController>().FillData(eventData.id, this);
					Destroy (loadingObj.gameObject);
				}
			},
			obj => {
				// A failure shows the error and closes the spinner whether or not the load was
				// cancelled.
				DialogPopup.Create(Language.Get("Error") + ": " + obj);
				Destroy (loadingObj.gameObject);
			}
		);
	}

	public void OnClickClose() 
	{
		// Closes the innermost open panel: the detailed ranking goes back to the per-tank ranking,
		// the per-tank ranking goes back to the event list, and otherwise the whole popup is
		// hidden.
		if (rankingParentObj.activeSelf == true) 
		{
			OnClickCloseSpecificLeaderboard ();
		} else if (rankingByTankParentObj.activeSelf == true) 
		{
			OnClickCloseLeaderboard ();
		} 
		else 
		{
			MenusManager.instance.HideAllPopup ();
		}
	}

	private void OnClickCloseLeaderboard()
	{
		eventListParentObj.SetActive (true);
		rankingByTankParentObj.SetActive (false);
	}

	public void OnClickShowSpecificLeaderboard(string eventID, string tankType)
	{
		rankingByTankParentObj.SetActive (false);
		rankingParentObj.SetActive (true);
		rankingParentObj.GetComponent<PromoEventsRankingController>().FillData(eventID, tankType, this);
	}

	private void OnClickCloseSpecificLeaderboard()
	{
		rankingByTankParentObj.SetActive (true);
		rankingParentObj.SetActive (false);
	}
}
