/*
 * Side-panel page whose five buttons open the collection, settings, promo code and news popups or
 * return to the login scene; when navigated to, it is shown through MenusManager as a popup page.
 * Entering a promo code shows a server popup, sets _waitingForResponse and sends the lowercased
 * code. The first of success, failure or cancel clears the flag, and any response after that is
 * ignored. Success reloads player data and shows a success dialog, while failure shows the
 * server's localized error.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OffCanvasPanelController : NavigationPage
{
	public Button collectionsBtn;
	public Button backToTitleBtn;
	public Button optionsBtn;
	public Button promoCodeBtn;
	public Button newsBtn;

	/// <summary>
	/// True only between sending a code and the first success, failure or cancel callback.
	/// </summary>
	private bool _waitingForResponse;

	protected override void Awake()
	{
		collectionsBtn.onClick.AddListener(OnCollectionBtnTap);
		backToTitleBtn.onClick.AddListener(OnBackToTitleBtnTap);
		optionsBtn.onClick.AddListener(OnOptionsBtnTap);
		promoCodeBtn.onClick.AddListener(OnPromoBtnTap);
		newsBtn.onClick.AddListener(OnNewsBtnTap);
		base.Awake();
	}

	protected override void NavigateToSelf()
	{
		MenusManager.instance.DisplayPopupPage(gameObject);
	}

	private void OnNewsBtnTap()
	{
		NewsPopup.Create(null);
	}

	private void OnPromoBtnTap()
	{
		// The confirm delegate passes the lowercased input on; the cancel action is null.
		InputPopup.Create(Language.Get("PromocodeInputTitle", LocalizationSheet.MenuUnity), 
		                  Language.Get("PromocodeInputDesc", LocalizationSheet.MenuUnity), 
		                  Language.Get("Ok", LocalizationSheet.CommonStrings), 
		                  Language.Get("Cancel", LocalizationSheet.CommonStrings), 
		                  true,
		                  delegate(InputPopup p)
		                  { OnPromoCodeEntered(p.GetUserInput().ToLower()); }, 
		                  null);
	}

	private void OnPromoCodeEntered(string code)
	{
		// The popup's cancel callback only clears the flag, so a response that arrives later is
		// dropped.
		ServerPopup.Create(true, CancelSubmitPromoCode);
		_waitingForResponse = true;
		GameSparksManager.SendPromoCode(
			code,
			OnPromoCodeSuccess,
			OnPromoCodeFailed);
	}

	private void OnPromoCodeSuccess()
	{
		if (!_waitingForResponse)
			return;

		// Player data is requested without waiting for it; the dialog appears right away and no
		// failure callback is given.
		GameSparksManager.GetPlayerData(
			playerDataJson =>
			{
				PlayerData.Instance.LoadFromJson(playerDataJson, true);
			},
			null);
		
		_waitingForResponse = false;

		// Assumes lastCreatedPopup is still the popup created when the code was sent.
		Destroy(ServerPopup.lastCreatedPopup.gameObject);
		DialogPopup.Create(
			Language.Get("PromoCodeSuccessTitle", LocalizationSheet.MenuUnity),
			Language.Get("PromoCodeSuccessMsg", LocalizationSheet.MenuUnity), 
			Language.Get("Ok", LocalizationSheet.CommonStrings), 
			true, 
			null);
	}

	private void OnPromoCodeFailed(string errorLocalizationKey)
	{
		if (!_waitingForResponse)
			return;
		
		_waitingForResponse = false;

		Destroy(ServerPopup.lastCreatedPopup.gameObject);
		// The error text comes from the CloudCode sheet, looked up by the key the server returned.
		DialogPopup.Create(
			Language.Get("PromoCodeFailTitle", LocalizationSheet.MenuUnity),
			Language.Get(errorLocalizationKey, LocalizationSheet.CloudCode), 
			Language.Get("Ok", LocalizationSheet.CommonStrings), 
			true, 
			null);
	}
	
	private void CancelSubmitPromoCode(ServerPopup popup)
	{
		if (!_waitingForResponse)
			return;
		
		_waitingForResponse = false;
	}

	private void OnCollectionBtnTap()
	{
		FindObjectOfType<MenusManager>().PopUpInsectCollection();
	}

	private void OnBackToTitleBtnTap()
	{
		SceneManager.LoadScene("LoginGUI", LoadSceneMode.Single);
	}

	private void OnOptionsBtnTap()
	{
		FindObjectOfType<MenusManager>().PopupSettings();
	}
}
