/*
 * Drives the login screen: on wake it loads a banned-word list, labels the start button by whether
 * a stored account exists, and reopens a pending device-transfer popup if the saved flag says so.
 * Tapping start either logs in with stored credentials or, for a new player, shows terms, then a
 * nickname prompt, then registers a random username and password through GameSparksManager. Both
 * paths end in OnPlayerDataReceived, which loads essential asset bundles, then event banner
 * bundles, then switches scene. The restore button either logs in with typed credentials or marks
 * this device as transferring out, after which Update polls the server until the account has
 * moved.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Assets.Scenes.Login;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class LoginController : MonoBehaviour 
{
	[SerializeField] Text nicknameDisplayText;
	[SerializeField] Text startBtnText;
	[SerializeField] Text versionText;

    [SerializeField] Button startBtn;
    [SerializeField] Button deviceTransferRestoreBtn;
    /// <summary>
    /// Filled in Awake from the NGWords text resource, one trimmed non-blank line per entry; a
    /// nickname is rejected if its lowercase form contains any entry.
    /// </summary>
    List<string> ngWords;
    /// <summary>
    /// PlayerPrefs flag that is 1 while this device waits for its account to be taken over and 0
    /// otherwise; Awake reads it so the waiting popup comes back after a restart.
    /// </summary>
    public const string IsInDeviceTransferingModeKey = "isInDeviceTransferingMode";
    /// <summary>
    /// While true, Update asks the server on every 600th frame whether the transfer has completed.
    /// </summary>
    bool isWaitingForTransferedOutResponse = false;
    /// <summary>
    /// The waiting popup, kept so it can be destroyed once the transfer completes.
    /// </summary>
    GameObject transferingOutPopupObj = null;
	bool HaveAccount () 
	{
        return PlayerData.Instance.HaveGamesparksAccount;
	}

	void Awake () 
	{
		#region Loading NGWords from txt file
        TextAsset asset = Resources.Load<TextAsset>("NGWords");         
        ngWords = new List<string>();         
        // Splitting on '\n' alone leaves any '\r' at line ends; Trim removes it along with spaces,
        // and blank lines are skipped.
        string[] lines = asset.text.Split ('\n');         
        foreach (var line in lines) 
        { 
            if (line.Trim () != string.Empty) 
                ngWords.Add (line.Trim ()); 
        }
        #endregion

        nicknameDisplayText.text = HaveAccount () ? PlayerData.Instance.NickName : string.Empty;
		startBtnText.text = HaveAccount () ? Language.Get ("StartBtnHaveAccount", LocalizationSheet.LoginScreen.ToString()) : Language.Get ("StartBtnNoAccount", LocalizationSheet.LoginScreen.ToString());

		// The listener is added in code only when none is wired in the Inspector, so StartBtnTap
		// does not run twice per tap.
		if (startBtn.onClick.GetPersistentEventCount () == 0) {
			startBtn.onClick.AddListener (StartBtnTap); 
		}

        deviceTransferRestoreBtn.onClick.AddListener(DeviceTransferRestoreBtnTap);

        // Resuming here means a restart during a pending transfer shows the credentials popup
        // again and restarts polling.
        if (PlayerPrefs.GetInt(IsInDeviceTransferingModeKey, 0) == 1) {
            ShowTransferingOutAccountInfo();
        }
	}

	void Start () 
	{
        SettingsController.ReapplyResolutionSetting(PlayerPrefs.GetInt("Resolution", Constants.ResolutionDefaultIx));
        StartCoroutine(LoadAudioScene());
        // Version label: a cloud build manifest gives the target name; otherwise a custom manifest
        // gives "buildNumber (commitId)"; with neither, the label keeps its scene text.
        var unityCloudManifest = (TextAsset)Resources.Load("UnityCloudBuildManifest.json");
        if (unityCloudManifest != null) {
            UnityCloudBuildManifestData manifestData = JsonUtility.FromJson<UnityCloudBuildManifestData>(unityCloudManifest.text);
            versionText.text = manifestData.cloudBuildTargetName;
        }
        else {
            var customManifest = (TextAsset)Resources.Load("CustomBuildManifest");
            if (customManifest != null) {
                UnityCloudBuildManifestData manifestData = JsonUtility.FromJson<UnityCloudBuildManifestData>(customManifest.text);
                versionText.text = string.Format("{0} ({1})", manifestData.buildNumber, manifestData.scmCommitId);
            }
        }
    }

    private void Update () 
	{
        // One check per 600 frames, e.g. about every 10 seconds at 60 fps; only a true reply ends
        // the transfer, a false one leaves polling running.
        if (isWaitingForTransferedOutResponse && Time.frameCount % 600 == 0) {
            GameSparksManager.CheckTransferingOutStatus((hasTransfered) => {
                if (hasTransfered) {
                    OnDataTransferedOutSuccess();
                }
            });
        }
    }

    /// <summary>
    /// Title and message keys are built from the given prefix, e.g. "BadNickLength" reads
    /// "BadNickLengthTitle" and "BadNickLengthMsg" from the LoginScreen sheet.
    /// </summary>
    private void ShowInvalidInputMsg (string invalidNicknameType) 
    {
        DialogPopup.Create(Language.Get (invalidNicknameType + "Title", LocalizationSheet.LoginScreen.ToString ()), 
                           Language.Get (invalidNicknameType + "Msg", LocalizationSheet.LoginScreen.ToString ()), 
                           Language.Get ("Ok", LocalizationSheet.CommonStrings.ToString ()), 
                           true, null);
    }
	#region Registration Handling
	void HandleNewUserNicknameInput(InputPopup popup) 
	{
		string userNickname = popup.GetUserInput ();
		// Length counts UTF-16 chars, so 1 to 20 are accepted and an empty input gets the length
		// error.
		if (userNickname.Length < 1 || userNickname.Length > 20) 
        {
			ShowInvalidInputMsg ("BadNickLength");
		} 
        else if (ngWords.Any (userNickname.ToLower ().Contains)) 
        {
            ShowInvalidInputMsg("BadNickWords");
		} 
        else 
        {
			RegisterNewUser (userNickname);
		}
	}

	void RegisterNewUser(string nick) 
	{
        // Username is a random string plus the first four characters of the device identifier; the
        // same char array is passed to the generator for both username and password.
        string randomUsername = RandomStringGenerator.GetRandomString(new char[] { 'i', 'l', 'o', '0' }) + SystemInfo.deviceUniqueIdentifier.Substring(0, 4);
        string randomPassword = RandomStringGenerator.GetRandomString(new char[] { 'i', 'l', 'o', '0' });

        GameSparksManager.Register(randomUsername, 
                                    randomPassword, 
                                    nick, 
                                    Language.GetSegmentName(), 
                                    OnRegisterSuccess, 
                                    (errorMessage) => 
                                    {
                                        // A "CANCELLED" error is dropped silently; any other error
                                        // shows a generic failure dialog.
                                        if (errorMessage != "CANCELLED") {
                                            DialogPopup.Create(Language.Get("Create Player Error"), 
                                                               Language.Get("Failed to create player profile"), 
                                                               Language.Get("OK"), 
                                                               false, null);
                                        }                                    
                                    });
	}

    void OnRegisterSuccess (string _username, string _password, string _playerDataJson, string nick)
    {
        // Credentials and nickname are saved locally before the data fetch, so HaveAccount is true
        // from here on and a later launch logs in instead of registering.
        PlayerData.Instance.SetupNewGamesparksAccount(_username, _password, nick);
        PlayerData.Instance.Save ();
        StartCoroutine (IEGetPlayerDataUntilSuccess ());
    }

    /// <summary>
    /// Waits one second, then fetches player data; while the loaded data still shows zero captured
    /// insects it starts itself again, so it repeats about once per second plus round-trip until
    /// populated data arrives, then proceeds with the tutorial check on.
    /// </summary>
    IEnumerator IEGetPlayerDataUntilSuccess() {
        yield return new WaitForSeconds(1.0f);
        GameSparksManager.GetPlayerData(
            (obj) => {                 
                PlayerData.Instance.LoadFromJson(obj, true);
                if (PlayerData.Instance.CapturedInsectCount() == 0) {
                    StartCoroutine (IEGetPlayerDataUntilSuccess ());
                }
                else {
                    OnPlayerDataReceived(true);      
                }
            }, null); 
    }
    
	/// <summary>
	/// Loads each running promo event's bundle and its banner textures, then invokes OnSuccess once
	/// every event has been accounted for.
	/// </summary>
	IEnumerator IEDownloadRunningEventBundles (System.Action OnSuccess)
	{
		// The counter starts at the event count and drops once per event: at once for missing or
		// bundle-less events, and in the success or failure callback for loaded ones; the wait
		// loop below runs until it reaches zero.
		int totalTaskCount = GameManager.instance.runningPromoEventIds.Count;
		for (int i = 0; i < GameManager.instance.runningPromoEventIds.Count; i++) 
		{
			PromoEventData runningEvent = PromoEventsDatabase.instance.GetPromoEvent (GameManager.instance.runningPromoEventIds [i]);
			// Events unknown to the database are removed from the running list; i-- keeps the next
			// id from being skipped after RemoveAt shifts the list.
			if (runningEvent == null) {
				GameManager.instance.runningPromoEventIds.RemoveAt (i);
				totalTaskCount--;
				i--;
			}
            else if (!string.IsNullOrEmpty (runningEvent.bundle)) 
			{
				AssetBundleManager.LoadAssetBundle (runningEvent.bundle, 
					(assetBundle) => 
					{
						if (assetBundle != null) 
						{
							// Japanese uses unsuffixed asset names and other languages the "_en"
							// variants, e.g. banner "x" loads "x_en", "x_wide_en" and
							// "x_pregame_en".
							string postFix = "_en";
							if (Language.CurrentLanguage () == LanguageCode.JA) {
								postFix = string.Empty;
							}

                            Debug.Log(assetBundle.GetAllAssetNames().ToStringFull());
                            runningEvent.bannerTexture = assetBundle.LoadAsset<Texture> (runningEvent.bannerFileName+postFix);
							runningEvent.bannerWideTexture = assetBundle.LoadAsset<Texture> (runningEvent.bannerFileName + "_wide" + postFix);
							runningEvent.bannerPregameTexture = assetBundle.LoadAsset<Texture> (runningEvent.bannerFileName + "_pregame" + postFix);
						}
						totalTaskCount--;
                    },
                    () => {
                        totalTaskCount--;
                    }
				);            
            } 
			else 
			{
				totalTaskCount--;
			}
		}
		// Checked once per frame; with no events the counter is already zero and OnSuccess runs
		// without waiting.
		while (totalTaskCount > 0) 
		{
			yield return new WaitForEndOfFrame ();
		}

		if (OnSuccess != null) 
		{
			OnSuccess.Invoke ();
		}
	}

	#endregion

	#region Login Handling
	/// <summary>
	/// New players must accept terms before the nickname prompt; players with a stored account log
	/// in directly. The button sound plays in both cases.
	/// </summary>
	public void StartBtnTap()
	{
		if (!HaveAccount ()) {
            LongContentDialogPopup.Create (Language.Get ("TermOfUseTitle", LocalizationSheet.LoginScreen), 
                                 Language.Get ("TermOfUseContent", LocalizationSheet.LoginScreen), 
                                 Language.Get ("AcceptTerms", LocalizationSheet.LoginScreen), 
                                 Language.Get ("No", LocalizationSheet.CommonStrings), 
                                 true, ShowInputPopup, null);
		} 
		else {
			Login ();
		}

        if (FindObjectOfType<UISound>() != null)
        {
            FindObjectOfType<UISound>().PlaySound(UISFX.ButtonPress);
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }
	}

    /// <summary>
    /// Accept callback of the terms dialog; the nickname popup it opens hands the entered text to
    /// HandleNewUserNicknameInput.
    /// </summary>
    void ShowInputPopup(DialogPopup dummy)
    {
        InputPopup.Create(Language.Get("FirstLoginTitle", LocalizationSheet.LoginScreen.ToString()), Language.Get("FirstLoginMsg", LocalizationSheet.LoginScreen.ToString()),
                      Language.Get("Ok", LocalizationSheet.CommonStrings.ToString()), Language.Get("Cancel", LocalizationSheet.CommonStrings.ToString()), true, this.HandleNewUserNicknameInput, null);
    }

    /// <summary>
    /// Logs in with stored credentials, loads the returned player JSON, requests the promo inbox
    /// without waiting for it and moves on; failures go to OnLoginFailed.
    /// </summary>
    void Login () 
	{
		GameSparksManager.Login(
			PlayerData.Instance.GamesparksUsername, 
			PlayerData.Instance.GamesparksPassword, 
			(_playerDataJson) => 
			{
				PlayerData.Instance.LoadFromJson (_playerDataJson, true);

				GameSparksManager.CheckPromoEventReward (
					(inbox) =>
					{
						PlayerData.Instance.SetInbox(inbox);
					}, null, 0);

				OnPlayerDataReceived ();
			}, OnLoginFailed);
	}

    /// <summary>
    /// When the login details are reported as cleared, the message becomes the "moved to a new
    /// device" text and the title is blanked; a "CANCELLED" error shows nothing.
    /// </summary>
    void OnLoginFailed (string errorString, bool doesClearLoginDetail)
    {
        if (errorString == "CANCELLED") {
            return;
        }

        var popupTitle = Language.Get("ConnectionError");
        if (doesClearLoginDetail) {
            errorString = Language.Get("DataTransferedToNewDevice", LocalizationSheet.LoginScreen);
            popupTitle = string.Empty;
        }

        DialogPopup.Create(popupTitle, 
                           errorString, 
                           Language.Get("Ok", LocalizationSheet.CommonStrings), 
                           string.Empty, 
                           true, null, null);
    }

	/// <summary>
	/// The scene change waits on two stages in order, essential bundles then event banners.
	/// Prologue is chosen only when shouldCheckTutorial is true, as after registration, and the
	/// tutorial is not done; a normal login always goes to menu.
	/// </summary>
	void OnPlayerDataReceived(bool shouldCheckTutorial = false) 
	{		
		AssetBundleManager.LoadAllEssentialBundles
			(()=>{
				// Download event banners
				StartCoroutine(IEDownloadRunningEventBundles(()=>
					{					
						if(shouldCheckTutorial && !PlayerData.Instance.DoneTutorial){
						    SceneManager.LoadScene ("Prologue");
						}else{
							SceneManager.LoadScene ("menu");
						}
					}
				));
			}
		);
	}

#endregion

#region Restore Device Handling

    /// <summary>
    /// Typed credentials replace the local account with a placeholder nickname and are saved before
    /// Login uses them.
    /// </summary>
    void HandleRestoreDeviceInput (CredentialsPopup popup) 
    {
        string username = popup.GetUserInput1();
        string password = popup.GetUserInput2();
        PlayerData.Instance.SetupNewGamesparksAccount(username, password, "unknown nickname");
        PlayerData.Instance.Save();
        Login();
    }

    /// <summary>
    /// Without an account this restores from typed credentials; with one it offers to move the
    /// account off this device.
    /// </summary>
    public void DeviceTransferRestoreBtnTap() {
        if (!HaveAccount()) 
        {
            CredentialsPopup.Create(Language.Get("RestoreDeviceTitle", LocalizationSheet.LoginScreen.ToString()), Language.Get("RestoreDeviceMsg", LocalizationSheet.LoginScreen.ToString()),
                          Language.Get("Ok", LocalizationSheet.CommonStrings.ToString()), Language.Get("Cancel", LocalizationSheet.CommonStrings.ToString()), true, this.HandleRestoreDeviceInput, null);
        }
        else {
            AskToSetTransferingDevice();
        }

        if (FindObjectOfType<UISound>() != null)
        {
            FindObjectOfType<UISound>().PlaySound(UISFX.ButtonPress);
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }
    }

    void AskToSetTransferingDevice() 
    {
        DialogPopup.Create(Language.Get("SetDeviceTransferTitle", LocalizationSheet.LoginScreen.ToString()),
                           Language.Get("SetDeviceTransferMsg", LocalizationSheet.LoginScreen.ToString()),
                           Language.Get("Ok", LocalizationSheet.CommonStrings.ToString()),
                           Language.Get("Cancel", LocalizationSheet.CommonStrings.ToString()),
                           true, (DialogPopup obj) => 
                          {
                              // The flag is set before the server call, so if the app closes
                              // before the reply, the next Awake still shows the waiting popup.
                              PlayerPrefs.SetInt(IsInDeviceTransferingModeKey, 1);
                              GameSparksManager.SetTransferingDevice(ShowTransferingOutAccountInfo, SetTransferingDeviceFailed, 0);
                          },
                          (DialogPopup obj) => 
                          {

                          });
    }

    /// <summary>
    /// Shows the username and password to enter on the new device and starts the polling in Update;
    /// the popup's only button cancels the transfer.
    /// </summary>
    void ShowTransferingOutAccountInfo() {
        isWaitingForTransferedOutResponse = true;
        transferingOutPopupObj = DialogPopup.Create(Language.Get("SetDeviceTransferSuccessTitle", LocalizationSheet.LoginScreen.ToString()),
                           string.Format(Language.Get("SetDeviceTransferSuccessMsg", LocalizationSheet.LoginScreen.ToString()),
                                         PlayerData.Instance.GamesparksUsername, PlayerData.Instance.GamesparksPassword),
                           Language.Get("Cancel", LocalizationSheet.CommonStrings.ToString()),
                           string.Empty,
                           false, CancelDeviceTranferingOut, null).gameObject;
    }

    void SetTransferingDeviceFailed(string reason) {
        DialogPopup.Create(Language.Get("SetDeviceTransferErrorTittle", LocalizationSheet.LoginScreen.ToString()),
                           Language.Get(reason, LocalizationSheet.LoginScreen.ToString()),
                           Language.Get("OK", LocalizationSheet.CommonStrings.ToString()), true, null);
    }

    /// <summary>
    /// On success the flag and polling are cleared and the popup closed. A
    /// "CurrentDeviceIDNotFound" reply is treated as the transfer having already finished; any
    /// other reason shows an error, and the popup is closed either way.
    /// </summary>
    void CancelDeviceTranferingOut(DialogPopup popup) {
        GameSparksManager.CancelDeviceTransfering(
            () => { 
                PlayerPrefs.SetInt(IsInDeviceTransferingModeKey, 0); 
                isWaitingForTransferedOutResponse = false;
                Destroy (popup.gameObject);
            },
            (reason) => { 
                if (reason == "CurrentDeviceIDNotFound") {
                    OnDataTransferedOutSuccess();
                }
                else {
                    DialogPopup.Create(Language.Get("CancelDeviceTransferingOutErrorTittle", LocalizationSheet.CloudCode),
                                       Language.Get(reason, LocalizationSheet.LoginScreen.ToString()),
                                       Language.Get("OK", LocalizationSheet.CommonStrings.ToString()), true, null);
                }
                Destroy (popup.gameObject); 
            }, 0);
    }

    /// <summary>
    /// Ends the transfer locally: stops polling, clears the flag, closes the waiting popup and the
    /// last server popup, clears cached player data and resets the GameSparks connection, then
    /// tells the player the data has moved.
    /// </summary>
    void OnDataTransferedOutSuccess() {
        isWaitingForTransferedOutResponse = false;
        PlayerPrefs.SetInt(IsInDeviceTransferingModeKey, 0);
        if (transferingOutPopupObj != null) {
            Destroy (transferingOutPopupObj);
        } 
        if (ServerPopup.lastCreatedPopup != null) {
            Destroy(ServerPopup.lastCreatedPopup.gameObject);
        }
        nicknameDisplayText.text = string.Empty;
        PlayerData.Instance.ClearDataCache();
        GameSparks.Core.GS.Reset();
        DialogPopup.Create(Language.Get(string.Empty), 
                            Language.Get("DataTransferedToNewDevice", LocalizationSheet.LoginScreen), 
                            Language.Get("Ok", LocalizationSheet.CommonStrings), 
                            string.Empty, true, null, null);
    }
#endregion

    /// <summary>
    /// Loads the Audio scene additively only when no MusicController exists, so coming back to
    /// login does not load a second one; after loading, two more frames pass before the
    /// MusicController is looked up and the main theme started.
    /// </summary>
    IEnumerator LoadAudioScene() {
        if (FindObjectOfType<MusicController>() == null) {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Audio", LoadSceneMode.Additive);

            while (!asyncLoad.isDone) {
                yield return null;
            }

            yield return null;
            yield return null;

            if (FindObjectOfType<MusicController>() != null)
            {
                FindObjectOfType<MusicController>().PlaySong(Song.MainTheme);
            }
            else
            {
                Debug.LogError("No MusicController found.\n");
            }
        }
    }
}

namespace Assets.Scenes.Login
{
    /// <summary>
    /// Shape that JsonUtility fills from a build manifest; of its fields, only
    /// cloudBuildTargetName, buildNumber and scmCommitId are read by LoginController.
    /// </summary>
    [Serializable]
    public class UnityCloudBuildManifestData
    {
        public string scmCommitId;
        public string scmBranch;
        public string buildNumber;
        public string buildStartTime;
        public string projectId;
        public string bundleId;
        public string unityVersion;
        public string xcodeVersion;
        public string cloudBuildTargetName;
    }
}
