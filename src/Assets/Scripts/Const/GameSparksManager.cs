/*
 * Connects the game to the GameSparks backend through one scene-persistent object, reached by its
 * static methods through `instance`. Register and Login both end in PostAuthenticationProcess.
 * That method checks the server status, then syncs reference data: cached collection versions,
 * loaded from PlayerPrefs in Start, are compared with the server's versions. Each database is
 * first seeded from its cache, and a coroutine then waits for the collection, virtual good and
 * constant downloads. Most other requests send a LogEventRequest and pass errors to
 * HandleErrorResponse. That shared handler resets the session on authorization errors and offers a
 * retry dialog on timeouts, and retries run again through short delay coroutines.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Platforms;
using System.Linq;
using System;

using LitJson;
/// <summary>
/// Each public entry point is static and works through `instance`, so every call needs Awake to
/// have run on an active object first.
/// </summary>
public class GameSparksManager : MonoBehaviour
{
    /// <summary>
    /// True from the moment Register sends until its response is handled. The loading popup's
    /// cancel callback clears it, and a late response then finds it false and is dropped.
    /// </summary>
    bool isSigningUp = false;
    /// <summary>
    /// Works like isSigningUp, but for Login: clearing it on cancel makes the pending
    /// authentication response return early.
    /// </summary>
    bool isLoggingIn = false;

    string latestMapID;
    bool isLoadingUnlockStatusFromServer;
    bool isDatabaseVersionLoaded = false;
    /// <summary>
    /// Found lazily in Update. Until a PlatformBase child exists it stays null, and
    /// GetCurrentUserID and IsLoggedIn dereference it.
    /// </summary>
    private PlatformBase _platformBase = null;

    /// <summary>
    /// Version of each collection last applied on this device, mirrored in PlayerPrefs under
    /// "databaseVersion_&lt;name&gt;". LevelUpRewards and PromoEventRewards never get an entry, so
    /// indexing with them throws KeyNotFoundException.
    /// </summary>
    private Dictionary<CollectionNames, int> databaseVersions = new Dictionary<CollectionNames, int>();
    /// <summary>
    /// The pending delayed retry of SavePlayerData. A new save stops it, so only the newest
    /// jsonData keeps retrying.
    /// </summary>
    private Coroutine savingCoroutine = null;

    /// <summary>
    /// Starts as ACCOUNT but is overwritten in Awake from PlayerPrefs.
    /// </summary>
    private AuthenticatedMode authenticatedMode = AuthenticatedMode.ACCOUNT;

#region LEADERBOARD
    /// <summary>
    /// Static hook invoked for every NewHighScoreMessage, whether or not the global rank moved.
    /// </summary>
    public static System.Action<NewHighScoreMessage._LeaderboardRankDetails> OnScoreChange;
    /// <summary>
    /// Holds only messages whose global rank changed; MarkRankchangeSeen sets it back to null.
    /// </summary>
    private NewHighScoreMessage._LeaderboardRankDetails rankChangeDetail;
    private string rankChangeLeaderboardShortCode;
    #endregion


    /// <summary>
    /// Each Awake makes the newest component the shared instance, and no other copy is destroyed.
    /// The assignment has to come before the next line, because the PlayerAuthenticatedMode setter
    /// reads `instance`.
    /// </summary>
    void Awake()
    {
		// Check if instance already exists
        if (instance != this)
        {
            instance = this;
        }

        // PlayerPrefs.GetInt returns 0 for a missing key, so a first launch casts 0 to the enum.
        // The setter also logs and writes the value straight back to PlayerPrefs.
        PlayerAuthenticatedMode = (AuthenticatedMode)PlayerPrefs.GetInt("authenticatedMode");
		
		// Sets this to not be destroyed when reloading scene
		DontDestroyOnLoad(gameObject);
    }

	// Use this for initialization
    void Start () 
    {
        // The SDK component is added at runtime on this persistent object, so it survives scene
        // loads along with the manager.
        gameObject.AddComponent<GameSparksUnity>();
        // Must run before any login response reaches CheckToUpdateAllDatabase, which indexes
        // databaseVersions for every synced collection.
        LoadCachedDatabaseVersions();
        // Installs the global high-score listener once for the lifetime of this object.
        InitGSLeaderboard();
	}

    void Update()
    {
        // Polls every frame until a PlatformBase child is found; after that the lookup is skipped.
        if (_platformBase == null)
        {
            _platformBase = GetComponentInChildren<PlatformBase>();
        }
    }

    public static string GetCurrentUserID()
    {
        return instance._platformBase.UserId;
    }
    
	public static void Reconnect()
	{
        GS.Reconnect();
	}
	
	public static bool IsGameSparkReady()
	{
		return GS.Available;
    }

	public static bool IsLoggedIn()
	{
        // Both conditions are needed: the SDK must report an authenticated session, and the
        // platform component must have a non-empty user id.
        return GS.Authenticated && !string.IsNullOrEmpty(GetCurrentUserID());
    }

    public static bool IsSigningUp
    {
        get { return instance.isSigningUp; }
    }

    public static bool IsLoggingIn
    {
        get { return instance.isLoggingIn; }
    }

    public static bool IsLoadingUnlockStatusFromServer
    {
        get { return instance.isLoadingUnlockStatusFromServer; }
    }

    /// <summary>
    /// Every set persists the mode immediately, so it is restored in the next Awake.
    /// </summary>
    public static AuthenticatedMode PlayerAuthenticatedMode
    {
        get { return instance.authenticatedMode; }
        set {
            instance.authenticatedMode = value;
            Debug.Log("Set authenticatedmode: " + value);
            PlayerPrefs.SetInt("authenticatedMode", (int)instance.authenticatedMode);
        }
    }

    public static void Register(string userName, string password, string displayName, string languageSegment, System.Action<string, string, string, string> OnSuccess, System.Action<string> OnFailed)
    {
        // The popup's cancel action clears isSigningUp and reports "CANCELLED", which also makes
        // the in-flight response be ignored.
        ServerPopup loading = ServerPopup.Create(true, (ServerPopup obj) =>
        {
            instance.isSigningUp = false;
            if (OnFailed != null)
            {
                OnFailed("CANCELLED");
            }
        });

        instance.isSigningUp = true;

        GSRequestData segmentsGSD = new GSRequestData();
        // The language segment is sent under the "LANGUAGE" key at registration, the same key
        // ChangeLanguageSegment later updates.
        segmentsGSD.Add(langueSegmentKey, languageSegment);
        
        new RegistrationRequest().SetDisplayName(displayName).SetPassword(password).SetUserName(userName).SetSegments(segmentsGSD).Send((response) =>
        {
            // A cancelled sign-up has already reported "CANCELLED", so the server result is
            // discarded here.
            if (!instance.isSigningUp)
            {
                return;
            }

            if (!response.HasErrors)
            {
                // Registers this device with null callbacks, so it runs alongside
                // PostAuthenticationProcess and its outcome is only seen if HandleErrorResponse
                // shows a dialog or resets.
                SetDeviceID(instance.DeviceId, null, null);
                PostAuthenticationProcess(response.ScriptData, loading, (playerDataJson) =>
                {
                    // OnSuccess is invoked without a null check, so callers must supply it. It
                    // receives the user name, password, player data JSON and display name in that
                    // order.
                    OnSuccess.Invoke(userName, password, playerDataJson, displayName);
                }, OnFailed);
            }
            else
            {
                // The popup is destroyed before any retry; a retried Register creates a fresh
                // popup of its own.
                Destroy(loading.gameObject);
                HandleRegisterError(response, userName, password, displayName, languageSegment, OnSuccess, OnFailed);
            }
            // Runs after both branches. A timeout retry calls Register again 0.5 s later, which
            // sets the flag back to true.
            instance.isSigningUp = false;
        });	
    }

    /// <summary>
    /// A timeout is detected by the substring "timeout" anywhere in the full response JSON. There
    /// is no retry counter, so each timed-out attempt schedules another one. Other errors go to
    /// OnFailed, which is called without a null check.
    /// </summary>
    static void HandleRegisterError(RegistrationResponse response, string userName, string password, string displayName, string languageSegment, System.Action<string, string, string, string> OnSuccess, System.Action<string> OnFailed)
    {
        Debug.Log("Error Registering Player " + response.Errors.JSON);
        if (response.JSONString.Contains("timeout"))
        {
            instance.StartCoroutine(instance.IERetryRegister(userName, password, displayName, languageSegment, OnSuccess, OnFailed));
        }
        else
        {
            OnFailed(response.Errors.JSON);
        }
    }

    /// <summary>
    /// The delay runs on the shared instance, so the retry survives scene loads but stops if this
    /// object is destroyed.
    /// </summary>
    IEnumerator IERetryRegister(string userName, string password, string displayName, string languageSegment, System.Action<string, string, string, string> OnSuccess, System.Action<string> OnFailed)
    {
        yield return new WaitForSeconds(.5f);
        Register(userName, password, displayName, languageSegment, OnSuccess, OnFailed);
    }

    public static void Login(string userName, string password, System.Action<string> OnSuccess, System.Action<string, bool> OnFailed)
    {
        ServerPopup loading = ServerPopup.Create(true, (ServerPopup obj) =>
        {
            instance.isLoggingIn = false;
            if (OnFailed != null)
            {
                OnFailed("CANCELLED", false);
            }
        });
        // Set after the popup exists, so cancel and response handling both see a defined flag.
        instance.isLoggingIn = true;

        new AuthenticationRequest().SetUserName(userName).SetPassword(password).Send((response) =>
        {
            if (!instance.isLoggingIn)
            {
                return;
            }

            if (!response.HasErrors)
            {
                HandleLoginSuccess(response, loading, userName, OnSuccess, OnFailed);
            }
            else
            {
                // Adapts the two-argument OnFailed to one argument, always passing false for
                // clearing the saved login.
                HandleLoginError(response, loading, userName, password, OnSuccess, (string obj) => {OnFailed(obj, false);});
            }
            instance.isLoggingIn = false;
        });
    }

    /// <summary>
    /// Sorts a successful login three ways from the AccountStatus script data. If the account is
    /// locked on this device or bound elsewhere, login is refused. If this device is receiving a
    /// transfer, its id is registered before continuing. Otherwise post-login processing runs
    /// directly.
    /// </summary>
    static void HandleLoginSuccess(AuthenticationResponse response, ServerPopup loading, string userName, System.Action<string> OnSuccess, System.Action<string, bool> OnFailed)
    {
        // Stays false for both non-locked branches. OnDeviceLockedOrTransfered receives a copy, so
        // setting it true there only changes what that method passes to OnFailed.
        bool doesClearLoginDetail = false;
        string accountStatus;
        if (IsDeviceLockedToOrTransferedOut(response.ScriptData, out accountStatus))
        {
            Destroy(loading.gameObject);
            OnDeviceLockedOrTransfered(accountStatus, doesClearLoginDetail, OnFailed);
        }
        else if (IsDataTransferedFromOldDevice(response.ScriptData))
        {
            // On a transfer, the display name from the response is written into local player data
            // and saved before the device id is re-registered.
            PlayerData.Instance.UpdateNickName(response.DisplayName);
            PlayerData.Instance.Save();
            // Device registration must succeed before ACCOUNT mode is set and post-login runs. A
            // failure reports DeviceTransferError with clear-login false instead.
            SetDeviceID(instance.DeviceId, () =>
            {
                PlayerAuthenticatedMode = AuthenticatedMode.ACCOUNT;
                PostAuthenticationProcess(response.ScriptData, loading, OnSuccess, (string errorString) =>
                {
                    OnFailed(errorString, doesClearLoginDetail);
                });
            }, (string obj) =>
            {
                OnFailed(Language.Get("DeviceTransferError", LocalizationSheet.LoginScreen), false);
            });
        }
        else
        {
            // A plain login switches to ACCOUNT mode before the database sync starts.
            PlayerAuthenticatedMode = AuthenticatedMode.ACCOUNT;
            PostAuthenticationProcess(response.ScriptData, loading, OnSuccess, (string errorString) =>
            {
                OnFailed(errorString, doesClearLoginDetail);
            });
        }




    }

    static void PostAuthenticationProcess(GSData responseScriptData, ServerPopup loading, System.Action<string> OnSuccess, System.Action<string> OnFailed)
    {
        Debug.Log("Player Authenticated..." + responseScriptData.JSON);

        bool isServerAvaiable;
        // When the server is unavailable, ProcessServerStatus has already shown a dialog and
        // destroyed the popup. In that case neither OnSuccess nor OnFailed is ever called.
        ProcessServerStatus(responseScriptData.GetGSData("serverStatus"), loading.gameObject, out isServerAvaiable);
        if (isServerAvaiable)
        {
            string playerDataJson = responseScriptData.GetGSData("playerData").JSON;


            // Promo event ids and essential bundle codes are assigned before the database sync
            // starts, so they are in place by the time OnSuccess runs.
            GameManager.instance.runningPromoEventIds = responseScriptData.GetStringList("runningPromoEventIds");
            AssetBundleManager.EssentialBundleShortcodes = responseScriptData.GetStringList("essentialBundles");

            // Only the failure path destroys the loading popup; on success the popup is left to
            // the caller's OnSuccess flow.
            CheckToUpdateAllDatabase(responseScriptData.GetGSData("dataVersion"),
            () =>
            {
                if (OnSuccess != null)
                {
                    OnSuccess(responseScriptData.GetGSData("playerData").JSON);
                }
            },
            (string errorString) =>
            {
                Destroy(loading.gameObject);
                if (OnFailed != null)
                {
                    OnFailed(errorString);
                }
            });


            // Runs right after the sync coroutine starts, not after it finishes, so bundle
            // versions are set while databases may still be downloading. A null list keeps the
            // previous versions.
            LoadAssetBundleVersions(responseScriptData.GetGSDataList("assetBundleVersions"));
        }
    }

    /// <summary>
    /// A missing serverStatus object is treated like maintenance. For example, a response without
    /// "serverStatus" shows the maintenance dialog and returns false.
    /// </summary>
    static void ProcessServerStatus(GSData serverStatusGS, GameObject loadingObj, out bool isServerAvaiable)
    {
        isServerAvaiable = false;
        ServerStatus serverStatus = serverStatusGS == null ? null : JsonUtility.FromJson<ServerStatus>(serverStatusGS.JSON);
        if (serverStatus == null || serverStatus.isMaintenancing)
        {
            DialogPopup.Create(Language.Get("ServerUnderMaintenance"));
            Destroy(loadingObj);
        }
        else if (serverStatus.IsOutdated(Application.version))
        {
            DialogPopup.Create(string.Empty, Language.Get("GameVersionIsOutdated"), Language.Get("Update"), true, (DialogPopup obj) =>
            {
                // The Update button opens the store page for the app; the dialog itself stays up
                // until dismissed.
                Application.OpenURL("https://play.google.com/store/apps/details?id=jp.co.zenlara.PRJ006");
            });
            Destroy(loadingObj);
        }
        else
        {
            isServerAvaiable = true;
        }
    }

    /// <summary>
    /// Errors are classified by substring. "authorized", "AUTHORIZED" or "UNRECOGNISED" mean bad
    /// credentials: the cached player data and stored user name are wiped and the "Wrong email or
    /// password" key is used. Anything else maps to "UnknownError". The key is localized before
    /// being passed on.
    /// </summary>
    static void HandleLoginError(AuthenticationResponse response, ServerPopup loading, string userName, string password, System.Action<string> OnSuccess, System.Action<string> OnFailed)
    {
        Debug.Log("Error Authenticating Player..." + response.Errors.JSON);
        if (OnFailed != null)
        {
            string failedKey = "UnknownError";
            if (response.Errors.JSON.Contains("authorized") || response.Errors.JSON.Contains("AUTHORIZED") || response.Errors.JSON.Contains("UNRECOGNISED"))
            {
                failedKey = "Wrong email or password";
                PlayerData.Instance.ClearDataCache();
                PlayerData.Instance._gamesparksUsername = string.Empty;
            }

            OnFailed(Language.Get(failedKey));
            Destroy(loading.gameObject);
        }
    }

    static void LoadAssetBundleVersions(List<GSData> versionDataList)
    {
        if (versionDataList == null)
            return;
        // Replaces the whole array, one slot per server entry in the same order; LitJson maps each
        // entry's JSON onto AssetBundleS3Version.
        AssetBundleManager.S3BundleVersions = new AssetBundleS3Version[versionDataList.Count];
        for (int i = 0; i < versionDataList.Count; i++)
        {
            AssetBundleManager.S3BundleVersions[i] = JsonMapper.ToObject<AssetBundleS3Version>(versionDataList[i].JSON, false);
        }
    }

    /// <summary>
    /// These key names are used both in the GetConstants response and as PlayerPrefs keys.
    /// </summary>
    const string maxStaminaKey = "maxStamina";
    const string staminaRestoreTimeKey = "staminaRestoreTime";

    /// <summary>
    /// Builds the list of collections whose server version is newer than the cached one. For
    /// example, a server "LevelsVersion" of 7 against a cached 5 adds (Levels, 7), while 5 against
    /// 5 is skipped. A missing "&lt;Name&gt;Version" key counts as 0.
    /// </summary>
    static void CheckToUpdateAllDatabase(GSData serverDataVersions, System.Action OnSuccess, System.Action<string> OnFailed)
    {
        List<KeyValuePair<CollectionNames, int>> databaseListToUpdate = new List<KeyValuePair<CollectionNames, int>>();
        foreach (CollectionNames databaseName in (CollectionNames[])System.Enum.GetValues(typeof(CollectionNames)))
        {
			// These two enum members are never loaded in LoadCachedDatabaseVersions, so they must
			// be skipped here too or the dictionary lookup below would throw.
			if(databaseName == CollectionNames.LevelUpRewards)
			{
				continue;
			}
			if(databaseName == CollectionNames.PromoEventRewards)
			{
				continue;
			}

            int? databaseVersion = serverDataVersions.GetInt(databaseName + "Version");
            int serverVersion = databaseVersion == null ? 0 : (int)databaseVersion;
            // Indexing requires that LoadCachedDatabaseVersions already ran, which Start ensures.
            if (serverVersion > instance.databaseVersions[databaseName])
            {
                databaseListToUpdate.Add(new KeyValuePair<CollectionNames, int>(databaseName, serverVersion));
            }
        }
        // Every database is seeded from cache or shipped data before downloads start, so
        // collections that are up to date are usable and outdated ones are overwritten when their
        // data arrives.
        InitializeAllDatabasesFromCache();
        instance.StartCoroutine(instance.IEWaitTillAllDatabaseUpdate(databaseListToUpdate, serverDataVersions, OnSuccess, OnFailed));
    }

    /// <summary>
    /// Runs three independent syncs and reports once after all three have called back: collection
    /// data, virtual goods and constants. Each success or failure callback decrements the counter
    /// exactly once. Any failure sets hasFailed, and the last error string reported wins. Exactly
    /// one of OnSuccess or OnFailed then runs.
    /// </summary>
    IEnumerator IEWaitTillAllDatabaseUpdate(List<KeyValuePair<CollectionNames, int>> databaseListToUpdate, GSData serverDataVersions, System.Action OnSuccess, System.Action<string> OnFailed)
    {
        int taskCountDown = 3;
        bool hasFailed = false;
        string errorString = string.Empty;
        // A task may call back synchronously, for example when constants need no download, so the
        // counter can already be below 3 before the loop starts.
        UpdateDatabase(databaseListToUpdate, ()=> { taskCountDown--; }, (string obj) => { hasFailed = true; errorString = obj; taskCountDown--; });
        CheckToUpdateVirtualGoodDB(serverDataVersions, () => { taskCountDown--; }, (string obj) => { hasFailed = true; errorString = obj; taskCountDown--; });
        CheckToUpdateConstants(serverDataVersions, () => { taskCountDown--; }, (string obj) => { hasFailed = true; errorString = obj; taskCountDown--; });

        // Checks once per frame. If a task never calls back, the coroutine keeps waiting and
        // neither outcome fires.
        while (taskCountDown > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!hasFailed && OnSuccess != null)
        {
            OnSuccess();
        }

        if (hasFailed && OnFailed != null)
        {
            OnFailed(errorString);
        }
    }
#region DATABASE LOADING

    /// <summary>
    /// Reads each cached version with a default of 0. On a first install any positive server
    /// version therefore triggers a download.
    /// </summary>
    static void LoadCachedDatabaseVersions()
    {
        foreach (CollectionNames databaseName in (CollectionNames[])System.Enum.GetValues(typeof(CollectionNames)))
        {
			if(databaseName == CollectionNames.LevelUpRewards)
			{
				continue;
			}
			if(databaseName == CollectionNames.PromoEventRewards)
			{
				continue;
            }
            instance.databaseVersions[databaseName] = PlayerPrefs.GetInt("databaseVersion_" + databaseName, 0);
        }
        // Set once the versions are in memory; nothing in this class reads it.
        instance.isDatabaseVersionLoaded = true;
    }

    // What is up to date comes from the cache, or else the shipped data; the downloads then replace what changed.
    static void InitializeAllDatabasesFromCache()
    {
        if (!TankSkinDatabase.instance.InitializeFromCache()) TankSkinDatabase.instance.InitializeFromJson();
        if (!LevelsDatabase.instance.InitializeFromCache()) LevelsDatabase.instance.InitializeFromJson();
        if (!MissionsDatabase.instance.InitializeFromCache()) MissionsDatabase.instance.InitializeFromJson();
        if (!StagesDatabase.instance.InitializeFromCache()) StagesDatabase.instance.InitializeFromJson();
        if (!UnitSettingsDatabase.instance.InitializeFromCache()) UnitSettingsDatabase.instance.InitializeFromJson();
        if (!PromoEventsDatabase.instance.InitializeFromCache()) PromoEventsDatabase.instance.InitializeFromJson();
        if (!LoginBonusDatabase.instance.InitializeFromCache()) LoginBonusDatabase.instance.InitializeFromJson();
        // Virtual goods have no shipped JSON fallback; their cache is only filled by
        // UpdateVirtualGoodDB.
        VirtualGoodDatabase.instance.InitializeFromCache();
    }

    /// <summary>
    /// Matches each downloaded collection with the version that was requested for it. For example,
    /// a downloaded "Stages" entry with (Stages, 4) in the request list is applied as version 4. A
    /// collection not in the list gets Find's default pair, so version 0 is recorded.
    /// </summary>
    static void InitializeAllDatabasesFromGSJsons(List<KeyValuePair<CollectionNames, int>> databaseNamesAndVersions, List<GSData> allDownloadedDatabases)
    {
        foreach (GSData metaData in allDownloadedDatabases)
        {

            CollectionNames databaseName = Constants.CollectionNameFromString(metaData.GetString("collectionName"));
            int databaseVersion = databaseNamesAndVersions.Find((KeyValuePair<CollectionNames, int> keyValuePair) => { return keyValuePair.Key == databaseName; }).Value;

            // Each document in the collection's "data" list is kept as its raw JSON string and
            // handed to the matching database loader.
            string[] jsons = metaData.GetGSDataList("data").Select((GSData gsData) => { return gsData.JSON; }).ToArray();
            InitializeDatabaseFromGSJsons(databaseName, databaseVersion, jsons);
        }
    }
    static void InitializeDatabaseFromGSJsons(CollectionNames name, int version, string[] documentJsons)
    {
        Debug.Log("InitializeDatabaseFromGSJsons: " + name + ", version: " + version);

        // Enemies, Tanks, Skills and SkillGroups all feed UnitSettingsDatabase through separate
        // loaders. A collection with no case only has its version recorded.
        switch (name)
        {

            case CollectionNames.TankSkins:
                TankSkinDatabase.instance.InitializeFromGSJsons(documentJsons, true);
                break;
            case CollectionNames.Levels:
                LevelsDatabase.instance.InitializeFromGSJsons(documentJsons, true);
                break;
            case CollectionNames.Missions:
                MissionsDatabase.instance.InitializeFromGSJsons_Missions(documentJsons, true);
                break;
            case CollectionNames.Stages:
                StagesDatabase.instance.InitializeFromGSJsons(documentJsons, true);
                break;
            case CollectionNames.Enemies:
                UnitSettingsDatabase.instance.InitializeFromGSJsons_Enemies(documentJsons, true);
                break;
            case CollectionNames.Tanks:
                UnitSettingsDatabase.instance.InitializeFromGSJsons_Tanks(documentJsons, true);
                break;
            case CollectionNames.Skills:
                UnitSettingsDatabase.instance.InitializeFromGSJsons_Skills(documentJsons, true);
                break;
            case CollectionNames.SkillGroups:
                UnitSettingsDatabase.instance.InitializeFromGSJsons_SkillGroups(documentJsons, true);
                break;
            case CollectionNames.Localization:
                Language.LoadFromGSJsons(documentJsons);
                break;
            case CollectionNames.MissionGroups:
                MissionsDatabase.instance.InitializeFromGSJsons_Groups(documentJsons, true);
                break;
            case CollectionNames.PromoEvents:
                PromoEventsDatabase.instance.InitializeFromGSJsons(documentJsons, true);
                break;
            case CollectionNames.LoginBonuses:
                LoginBonusDatabase.instance.LoadFromGSJsons_Bonuses(documentJsons, true);
                break;
            case CollectionNames.LoginBonusGroups:
                LoginBonusDatabase.instance.LoadFromGSJsons_Groups(documentJsons, true);
                break;
        }
        // The version is stored in memory and in PlayerPrefs only after the data is loaded, so the
        // next launch skips this collection until the server raises its version.
        instance.databaseVersions[name] = version;
        PlayerPrefs.SetInt("databaseVersion_" + name.ToString(), version);
    }

    static void UpdateDatabase(List<KeyValuePair<CollectionNames, int>> databaseNamesAndVersions, System.Action OnSuccess, System.Action<string> OnFailed)
    {
        // Collections are requested by enum name, matching the "collectionName" strings that the
        // response is later mapped back from.
        List<string> databaseNames = new List<string>(databaseNamesAndVersions.Count);

        for (int i = 0; i < databaseNamesAndVersions.Count; i++)
        {
            databaseNames.Add(databaseNamesAndVersions[i].Key.ToString());
        }

        // An empty list still sends GetMetadata, and success is reported once the response
        // arrives.
        new LogEventRequest().SetEventKey("GetMetadata")
            .SetEventAttribute("collectionNames", databaseNames)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // A "customError" string in the script data counts as failure even though the
                    // transport succeeded; the value is localized as a key.
                    if (response.ScriptData != null && !string.IsNullOrEmpty(response.ScriptData.GetString("customError")))
                    {
                        OnFailed(Language.Get(response.ScriptData.GetString("customError")));
                    }
                    else
                    {
                        List<GSData> downloadedDatabases = response.ScriptData.GetGSDataList("collections");
                        InitializeAllDatabasesFromGSJsons(databaseNamesAndVersions, downloadedDatabases);

                        if (OnSuccess != null)
                        {
                            OnSuccess();
                        }
                    }
                }
                else
                {
                    // No retry action and the default retryTimes of 9999 are passed. Because 9999
                    // is not below 15, a timeout skips the retry dialog and reaches OnFailed with
                    // the localized error JSON.
                    HandleErrorResponse(response, null, OnFailed);
                }
            });

    }
#endregion
    /// <summary>
    /// Fetches constants when the server version is above the cached "databaseVersion_Constant"
    /// (default 0). For example, server 3 against cached 2 downloads; server 2, or no
    /// "ConstantVersion" key, loads the stored values and succeeds at once.
    /// </summary>
    static void CheckToUpdateConstants(GSData serverDataVersions, System.Action OnSuccess, Action<string> OnFailed)
    {
        int? serverConstantVersion = serverDataVersions.GetInt("ConstantVersion");
        if(serverConstantVersion != null && serverConstantVersion > PlayerPrefs.GetInt("databaseVersion_Constant"))
        {
            UpdateConstants(serverConstantVersion.Value, OnSuccess, OnFailed);
        }else
        {
            LoadConstant();
            OnSuccess();
        }
    }

    /// <summary>
    /// Only keys present in the response overwrite PlayerPrefs. The version is written last, so a
    /// failed request leaves the old version and the next login tries again.
    /// </summary>
    static void UpdateConstants(int version, System.Action OnSuccess, Action<string> OnFailed)
    {
        new LogEventRequest().SetEventKey("GetConstants").Send((response) => {
            if(!response.HasErrors)
            {
                GSData data = response.ScriptData.GetGSData("data");
                if (data.ContainsKey(maxStaminaKey))
                {
                    PlayerPrefs.SetInt(maxStaminaKey, data.GetInt(maxStaminaKey).Value);
                }
                if (data.ContainsKey(staminaRestoreTimeKey))
                {
                    PlayerPrefs.SetInt(staminaRestoreTimeKey, data.GetInt(staminaRestoreTimeKey).Value);
                }

                LoadConstant();

                PlayerPrefs.SetInt("databaseVersion_Constant", version);
                OnSuccess();
            }
            else
            {
                OnFailed(response.Errors.JSON);
            }
        });
    }

    /// <summary>
    /// Stored values win; when a key has never been saved, the current Constants value is passed as
    /// the default and kept.
    /// </summary>
    static void LoadConstant()
    {
        Debug.Log(" PlayerPrefs.GetInt(maxStaminaKey: " + PlayerPrefs.GetInt(maxStaminaKey));
        Debug.Log(" PlayerPrefs.GetInt(staminaRestoreTimeKey: " + PlayerPrefs.GetInt(staminaRestoreTimeKey));

        Constants.maxStamina = PlayerPrefs.GetInt(maxStaminaKey, Constants.maxStamina);
        Constants.staminaRestoreTime = PlayerPrefs.GetInt(staminaRestoreTimeKey, Constants.staminaRestoreTime);
    }

    /// <summary>
    /// Waits 0.5 s, then resends the same JSON with the attempt count raised by one.
    /// </summary>
    IEnumerator IERetrySavePlayerData(string jsonData, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        SavePlayerData(jsonData, retryTimes + 1);
        savingCoroutine = null;
    }

    /// <summary>
    /// Shared timeout limit for HandleErrorResponse: retry dialogs are only offered while
    /// retryTimes is below 15.
    /// </summary>
    const int maxErrorRetry = 15;
    /// <summary>
    /// Sends the whole player JSON. On an error the send is repeated after 0.5 s while retryTimes
    /// is below maxTries, so with the default 15 there are at most 15 retries after the first
    /// attempt. Calling it again cancels any pending retry, leaving only the newest data in flight.
    /// Success is only logged.
    /// </summary>
    public static void SavePlayerData(string jsonData, int retryTimes = 0, int maxTries = 15)
    {
        if(instance.savingCoroutine != null)
        {
            instance.StopCoroutine(instance.savingCoroutine);
        }
        new LogEventRequest().SetEventKey("SavePlayerData")
            .SetEventAttribute("data", new GSRequestData(jsonData))
            .Send((response) => {
                Debug.Log("Save player success");
        },(response)=>{
                if (retryTimes < maxTries)
            {
                instance.savingCoroutine = instance.StartCoroutine(instance.IERetrySavePlayerData(jsonData, retryTimes));
            }
        });
    }

    public static void ChangeLanguageSegment(string languageSegmentName)
    {
        ChangeSegment(langueSegmentKey, languageSegmentName);
    }

    /// <summary>
    /// Does nothing when not logged in. A timeout shows the retry dialog because 0 is passed, but
    /// with no retry action Retry only closes it. On success the virtual goods list is downloaded
    /// again and stored under the unchanged cached version.
    /// </summary>
    public static void ChangeSegment(string segmentKey, string segmentValue, System.Action<string> OnSuccess = null, System.Action<string, bool> OnFailed = null)
    {
        if (!IsLoggedIn()) return;
        
        new LogEventRequest().SetEventKey("ChangeSegment")
            .SetEventAttribute("segmentKey", segmentKey)
            .SetEventAttribute("segmentValue", segmentValue)
            .Send((response) => {
                if (response.HasErrors)
                {
                    HandleErrorResponse(response, null, (string obj) => {
                        if (OnFailed != null)
                        {
                            OnFailed(obj, false);
                        }
                    }, 0);
                }
                else
                {

                    UpdateVirtualGoodDB(GetCachedVirtualGoodDBVersion());
                }
        });
    }

    /// <summary>
    /// Refreshes promo event ids as a side effect before handing back the player data JSON;
    /// OnSuccess is called without a null check.
    /// </summary>
    public static void GetPlayerData(System.Action<string>OnSuccess, System.Action<string, bool> OnFailed = null)
    {
        new LogEventRequest().SetEventKey("GetPlayerData")
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    GameManager.instance.runningPromoEventIds = response.ScriptData.GetStringList("runningPromoEventIds");

                    string playerDataJson = response.ScriptData.GetGSData("playerData").JSON;
                    OnSuccess(playerDataJson);
                }
                else
                {
                    HandleErrorResponse(response, null, (string obj) => {
                        if (OnFailed != null)
                        {
                            OnFailed(obj, false);
                        }
                    });
                }
            });
    }

    /// <summary>
    /// Shared error routing, chosen by substring. "AUTHORIZED" or "UNRECOGNISED" resets the SDK
    /// session, deletes every PlayerPrefs key (cached versions, mode, device id included) and loads
    /// the LoginGUI scene, with no callback. A timeout with retryTimes below 15 shows Retry/Cancel.
    /// Otherwise OnFailed gets a localized message.
    /// </summary>
    static void HandleErrorResponse(GSTypedResponse response, System.Action OnClickRetry, System.Action<string> OnFailed, int retryTimes = 9999, string errorKey = "")
    {
        if (response.Errors.JSON.Contains("AUTHORIZED") || response.Errors.JSON.Contains("UNRECOGNISED"))
        {
            Debug.Log("gsReset " + response.Errors.JSON);

            GS.Reset();
            PlayerPrefs.DeleteAll();
            SceneManager.LoadScene("LoginGUI");
        }
        else if(response.Errors.JSON.Contains("timeout") && retryTimes < maxErrorRetry)
        {
            // Retry runs OnClickRetry, usually a delayed resend with retryTimes + 1. Cancel
            // reports the localized "timeout" key. For example, a request retried by timeouts
            // shows the dialog for retryTimes 0 to 14, and at 15 the error goes to OnFailed.
            DialogPopup.Create(Language.Get("ConnectionError", LocalizationSheet.LoginScreen), Language.Get("CheckInternetAndRetry", LocalizationSheet.LoginScreen), Language.Get("Retry"), Language.Get("Cancel"), false, 
            (DialogPopup popup) =>
            {
                if (OnClickRetry != null)
                {
                    OnClickRetry();
                }
            },
            (DialogPopup popup) =>
            {
                if (OnFailed != null)
                {
                    OnFailed(Language.Get("timeout"));
                }
            });
        }
        else if (OnFailed != null)
        {
            // With an errorKey such as "reason", an error object like {"reason":"X"} is reported
            // as the localization of "X", or as the word "reason" if that localization is empty.
            // Without the key, the whole error JSON is used as the lookup key.
            if (string.IsNullOrEmpty(errorKey) || !response.Errors.ContainsKey(errorKey))
            {
                OnFailed(Language.Get(response.Errors.JSON, LocalizationSheet.CloudCode));
            }
            else
            {
                string localizedString = Language.Get(response.Errors.GetString(errorKey), LocalizationSheet.CloudCode);
                OnFailed(string.IsNullOrEmpty(localizedString) ? errorKey : localizedString);
            }
        }
    }

    /// <summary>
    /// Returns a three-slot int array in which only the Stamina index is set, and only when
    /// "newStamina" is present. The other slots stay 0, and the long and string arrays are null. No
    /// retry action is passed to the error handler.
    /// </summary>
    public static void WatchVideoAd(int adType = (int)AdsData.Ad\u4F7F\u7528\u7B87\u6240.FixedBonus, System.Action<int[], long[], string[]> OnSuccess = null, System.Action<string> OnFailed = null, int retryTimes = 0)
    {
        new LogEventRequest()
            .SetEventKey("WatchVideoAd")
            .SetEventAttribute("adType", adType)
            .SetDurable(true)
            .Send(
                (response) =>
                {
                    if (!response.HasErrors)
                    {
                        if (OnSuccess != null)
                        {
                            int? newStamina = response.ScriptData.GetInt("newStamina");
                            int[] results = new int[3];

                            if(newStamina != null)
                            {
                                results[(int)EscalatingValues.Stamina] = newStamina.Value;
                            }

                            OnSuccess(results, null, null);
                        }
                    }
                    else
                    {
                        HandleErrorResponse(response, null, OnFailed, retryTimes);
                    }

                });
    }

    /// <summary>
    /// Resends with the same retryTimes after 0.5 s; SetDeviceID itself always passes 0 to the
    /// error handler.
    /// </summary>
    IEnumerator IERetrySetDeviceID(string deviceID, System.Action OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        SetDeviceID(deviceID, OnSuccess, OnFailed, retryTimes);
    }

    /// <summary>
    /// Binds this account to deviceID. Because retryTimes 0 is given to HandleErrorResponse, every
    /// timeout offers a retry dialog, and Retry schedules the delayed resend.
    /// </summary>
    public static void SetDeviceID(string deviceID, System.Action OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        new LogEventRequest()
            .SetEventKey("SetDeviceID")
            .SetEventAttribute("deviceID", deviceID)
            .SetDurable(true)
            .Send(
                (response) =>
                {
                    if (!response.HasErrors)
                    {

                        if (OnSuccess != null)
                        {
                            OnSuccess();
                        }
                    }
                    else
                    {
                        HandleErrorResponse(response, 
                        ()=> { instance.StartCoroutine(instance.IERetrySetDeviceID(deviceID, OnSuccess, OnFailed, retryTimes)); }
                        , OnFailed, 0);
                    }

                });
    }

    /// <summary>
    /// Marks this device as the one handing its account over. The request can succeed while the
    /// script data reports "success" missing or false; both count as failure and pass the "result"
    /// text. A timeout retry resends immediately with the count raised, so dialogs stop after 15
    /// attempts.
    /// </summary>
    public static void SetTransferingDevice(System.Action OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        new LogEventRequest()
            .SetEventKey("SetTransferringDevice")
            .SetEventAttribute("DeviceID", instance.DeviceId)
            .Send(
                (response) =>
                {
                    if (!response.HasErrors)
                    {
                        Debug.Log(response.ScriptData.JSON);
                        bool? isSuccess = response.ScriptData.GetBoolean("success");
                        if(isSuccess == null || !isSuccess.Value)
                        {
                            if (OnFailed != null)
                            {
                                string reason = response.ScriptData.GetString("result");
                                OnFailed(reason);
                            }
                        }
                        else
                        {

                            if (OnSuccess != null)
                            {
                                OnSuccess();
                            }
                        }
                    }
                    else
                    {
                        HandleErrorResponse(response, ()=>{ SetTransferingDevice(OnSuccess, OnFailed, retryTimes + 1);}, OnFailed, retryTimes + 1);
                    }

                });
    }

    /// <summary>
    /// Same success and "result" handling as SetTransferingDevice, but timeouts only raise the
    /// count and pass no retry action.
    /// </summary>
    public static void CancelDeviceTransfering(System.Action OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        new LogEventRequest()
            .SetEventKey("CancelTransferring")
            .SetEventAttribute("DeviceID", instance.DeviceId)
            .Send(
            (response) =>
            {
                Debug.Log("CancelDeviceTransfering: " + response.HasErrors);

                if (!response.HasErrors)
                {
                    bool? isSuccess = response.ScriptData.GetBoolean("success");
                    if (isSuccess == null || !isSuccess.Value)
                    {
                        if (OnFailed != null)
                        {
                            string reason = response.ScriptData.GetString("result");
                            OnFailed(reason);
                        }
                    }
                    else
                    {

                        if (OnSuccess != null)
                        {
                            OnSuccess();
                        }
                    }
                }
                else
                {
                    HandleErrorResponse(response, null, OnFailed, retryTimes + 1);
                }
            });
    }



    /// <summary>
    /// True in two cases. The account is "InTransfer" and locked out to this very device, so this
    /// device gave it away. Or the account is "Active" and bound to a different, non-empty device
    /// id. An "Active" account with an empty CurrentDeviceID is free and returns false.
    /// </summary>
    static bool IsDeviceLockedToOrTransferedOut(GSData loginResponseData, out string accountStatus)
    {
        accountStatus = loginResponseData.GetString("AccountStatus");
        if(accountStatus == "InTransfer")
        {
            string lockOutDeviceID = loginResponseData.GetString("LockoutDeviceID");
            if (lockOutDeviceID == instance.DeviceId)
            {
                return true;
            }
        }
        else if(accountStatus == "Active")
        {
            string currentDeviceID = loginResponseData.GetString("CurrentDeviceID");
            if (!string.IsNullOrEmpty(currentDeviceID) && currentDeviceID != instance.DeviceId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when the account is "InTransfer" and locked to some other id, a null one included,
    /// meaning this device is the receiver. Login checks the locked case first; for "InTransfer"
    /// the two tests never both hold.
    /// </summary>
    static bool IsDataTransferedFromOldDevice(GSData loginResponseData)
    {
        string accountStatus = loginResponseData.GetString("AccountStatus");
        if (accountStatus == "InTransfer")
        {
            string lockOutDeviceID = loginResponseData.GetString("LockoutDeviceID");
            if (lockOutDeviceID != instance.DeviceId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// An "Active" account bound elsewhere also clears cached player data and resets the SDK
    /// session, and tells the caller to clear saved login details. An account locked by its own
    /// transfer only reports the message.
    /// </summary>
    static void OnDeviceLockedOrTransfered(string accountStatus, bool doesClearLoginDetail, System.Action<string, bool> OnFailed)
    {
        if (accountStatus == "Active")
        {
            doesClearLoginDetail = true;
            PlayerData.Instance.ClearDataCache();
            GS.Reset();
        }

        if (OnFailed != null)
        {
            OnFailed(Language.Get("DeviceLockedToTransferOut", LocalizationSheet.LoginScreen), doesClearLoginDetail);
        }
    }

    /// <summary>
    /// Reports true only for an "Active" status. Error responses are dropped, so OnSuccess is never
    /// called then, and it is called without a null check.
    /// </summary>
    public static void CheckTransferingOutStatus(System.Action<bool>OnSuccess)
    {
        new LogEventRequest()
            .SetEventKey("GetAccountStatus")
            .Send(
                (response) => {
                if (!response.HasErrors)
                {
                    string accountStatus = response.ScriptData.GetString("AccountStatus");
                    bool isActive = accountStatus == "Active";

                    OnSuccess(isActive);
                }
            }
        );
    }

    IEnumerator IERetryCreateIngameSession(StageData stageData, BoostItemData[] boostData, System.Action<int[], string, long> OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        CreateIngameSession(stageData, boostData, OnSuccess, OnFailed, retryTimes);
    }

    /// <summary>
    /// Opens a stage session on the server after sending the stage fields and boosts. Coin, premium
    /// and stamina come back in that order in the int array, with -1 for any value the server
    /// omitted. A missing sessionStartTime becomes 0.
    /// </summary>
    public static void CreateIngameSession(StageData stageData, BoostItemData[] boostData, System.Action<int[], string, long> OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        GSRequestData stageDataGSD = FromStageDataToGSRequestData(stageData);
        List<GSData> boostItemDataGSDList = FromBoostDataToGSDataList(boostData);

        new LogEventRequest()
            .SetEventKey("CreateIngameSession")
            .SetEventAttribute("stage", stageDataGSD)
            .SetEventAttribute("boost", boostItemDataGSDList)
            .SetDurable(false)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    if (OnSuccess != null)
                    {
                        int newCoin = response.ScriptData.ContainsKey("newCoin") ? response.ScriptData.GetInt("newCoin").Value : -1;
                        int newPremium = response.ScriptData.ContainsKey("newPremium") ? response.ScriptData.GetInt("newPremium").Value : -1;
                        int newStamina = response.ScriptData.ContainsKey("newStamina") ? response.ScriptData.GetInt("newStamina").Value : -1;


                        GSData resultGSD = response.ScriptData.GetGSData("result");


                        string ingameSessionID = resultGSD.GetString("sessionId");
                        long sessionStartTime = resultGSD.ContainsKey("sessionStartTime") ? resultGSD.GetLong("sessionStartTime").Value : 0;

                        OnSuccess(new int[] { newCoin, newPremium, newStamina }, ingameSessionID, sessionStartTime);
                    }
                }
                else
                {
                    // Errors are mapped through the "reason" key. Retry waits 0.5 s and resends
                    // with the count raised, so timeouts stop offering retries after 15.
                    HandleErrorResponse(response, 
                    () => { instance.StartCoroutine(instance.IERetryCreateIngameSession(stageData, boostData, OnSuccess, OnFailed, retryTimes + 1));
                    }, OnFailed, retryTimes, "reason");
                }
            });
    }

    /// <summary>
    /// Only the id, the two level ids and the map area index are sent; other StageData fields stay
    /// on the client.
    /// </summary>
    static GSRequestData FromStageDataToGSRequestData(StageData stageData)
    {
        GSRequestData stageDataGSD = new GSRequestData();
        stageDataGSD.Add("id", stageData.id);
        stageDataGSD.Add("baseLevelID", stageData.baseLevelID);
        stageDataGSD.Add("logicLevelID", stageData.logicLevelID);
        stageDataGSD.Add("mapAreaIx", stageData.mapAreaIx);
        return stageDataGSD;
    }

    /// <summary>
    /// A null boost array gives an empty list; each item is serialized by LitJson to JSON and
    /// wrapped as request data.
    /// </summary>
    static List<GSData> FromBoostDataToGSDataList(BoostItemData[] boostData)
    {
        List<GSData> boostItemDataGSDList = new List<GSData>();
        if (boostData != null)
        {
            for (int i = 0; i < boostData.Length; i++)
            {
                GSRequestData boostItemDataGSD = new GSRequestData(JsonMapper.ToJson(boostData[i]));
                boostItemDataGSDList.Add(boostItemDataGSD);
            }
        }
        return boostItemDataGSDList;
    }

    IEnumerator IERetryChargePlayerOnEnteredStage(string ingameSessionID, System.Action<string> OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        ChargePlayerOnEnteredStage(ingameSessionID, OnSuccess, OnFailed, retryTimes);
    }

    /// <summary>
    /// Charges the entry cost for an already created session id and returns the updated player data
    /// JSON. Its retries follow the same pattern as CreateIngameSession.
    /// </summary>
    public static void ChargePlayerOnEnteredStage(string ingameSessionID, System.Action<string> OnSuccess = null, System.Action<string> OnFailed = null, int retryTimes = 0)
    {
        new LogEventRequest()
            .SetEventKey("ChargePlayerOnEnteredStage")
            .SetEventAttribute("sessionID", ingameSessionID)
            .SetDurable(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    if (OnSuccess != null)
                    {
                        string playerDataJson = response.ScriptData.GetGSData("playerData").JSON;

                        OnSuccess(playerDataJson);
                    }
                }
                else
                {
                    HandleErrorResponse(response, () => { instance.StartCoroutine(instance.IERetryChargePlayerOnEnteredStage(ingameSessionID, OnSuccess, OnFailed, retryTimes + 1)); }, OnFailed, retryTimes, "reason");
                }
            });
    }

    IEnumerator IERetryEndInGameSession(string ingameSessionID, StageData stage, StagePlayerRecord playerRecord, System.Action<string> OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        EndInGameSession(ingameSessionID, stage, playerRecord, OnSuccess, OnFailed, retryTimes);
    }

    /// <summary>
    /// Submits the stage result. Pending level-up rewards are only stored when OnSuccess is
    /// non-null, since both run inside that check.
    /// </summary>
    public static void EndInGameSession(string ingameSessionID, StageData stage, StagePlayerRecord playerRecord, System.Action<string> OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        GSRequestData stageDataGSD = FromStageDataToGSRequestData(stage);

        new LogEventRequest()
            .SetEventKey("EndIngameSession")
            .SetEventAttribute("ingameSessionID", ingameSessionID)
            .SetEventAttribute("stage", stageDataGSD)
            .SetEventAttribute("playerRecord", new GSRequestData(JsonMapper.ToJson(playerRecord)))
            .SetDurable(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    if (OnSuccess != null)
                    {
                        StorePendingPlayerLevelUpReward(response);

                        string playerDataJson = response.ScriptData.GetGSData("playerData").JSON;

                        OnSuccess(playerDataJson);
                    }
                }
                else
                {
                    HandleErrorResponse(response, ()=> { instance.StartCoroutine(instance.IERetryEndInGameSession(ingameSessionID, stage, playerRecord, OnSuccess, OnFailed, retryTimes + 1)); }, OnFailed, retryTimes, "reason");
                }
            });
    }

    IEnumerator IERetryUpdateInGameSession(string ingameSessionID, StagePlayerRecord playerRecord, System.Action<string> OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        UpdateInGameSession(ingameSessionID, playerRecord, OnSuccess, OnFailed, retryTimes);
    }

    /// <summary>
    /// The response must contain "result". When "playerLevelData" has a "levelUpRewards" list, the
    /// whole list is saved under "LevelUpReward" as a JSON array of each reward's JSON, replacing
    /// any earlier value. An empty list leaves the key untouched.
    /// </summary>
    static void StorePendingPlayerLevelUpReward(LogEventResponse response)
    {
        GSData gsDataResult = response.ScriptData.GetGSData("result");
        GSData playerLevelDataGSD = gsDataResult.GetGSData("playerLevelData");
        if (playerLevelDataGSD != null)
        {
            List<GSData> levelUpRewardsGSD = playerLevelDataGSD.GetGSDataList("levelUpRewards");
            if (levelUpRewardsGSD != null)
            {
                for (int i = 0; i < levelUpRewardsGSD.Count; i++)
                {
                    List<string> levelUpRewardsJson = levelUpRewardsGSD.Select((GSData reward) => { return reward.JSON; }).ToList();
                    PlayerPrefs.SetString("LevelUpReward", JsonMapper.ToJson(levelUpRewardsJson));
                }
            }
        }
    }

    /// <summary>
    /// Sends progress mid-session: the consumed item counts as a name-to-count object, plus
    /// captured insect types. The returned player data JSON is passed on.
    /// </summary>
    public static void UpdateInGameSession(string ingameSessionID, StagePlayerRecord playerRecord, System.Action<string> OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        GSRequestData consumedItemGSD = new GSRequestData();
        foreach (KeyValuePair<string, long> pair in playerRecord.consumedItems)
        {
            consumedItemGSD.Add(pair.Key, pair.Value);
        }

        new LogEventRequest()
            .SetEventKey("UpdateIngameSession")
            .SetEventAttribute("ingameSessionID", ingameSessionID)
            .SetEventAttribute("consumedItems", consumedItemGSD)
            .SetEventAttribute("insectTypesCaptured", playerRecord.insectTypesCaptured)
            .SetDurable(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    if (OnSuccess != null)
                    {
                        string playerDataJson = response.ScriptData.GetGSData("playerData").JSON;

                        OnSuccess(playerDataJson);
                    }
                }
                else
                {
                    HandleErrorResponse(response, ()=> { instance.StartCoroutine(instance.IERetryUpdateInGameSession(ingameSessionID, playerRecord, OnSuccess, OnFailed, retryTimes + 1)); }, OnFailed, retryTimes, "reason");
                }
            });
    }

    IEnumerator IEIncreaseInsectEXP(string id, int amount, System.Action<InsectCollected> OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        IncreaseInsectEXP(id, amount, OnSuccess, OnFailed, retryTimes);
    }

    /// <summary>
    /// The server response's "insect" object is mapped by LitJson onto InsectCollected; the false
    /// argument is passed through to LitJson unchanged.
    /// </summary>
    public static void IncreaseInsectEXP(string id, int amount, System.Action<InsectCollected> OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        new LogEventRequest()
            .SetEventKey("IncreaseInsectEXP")
            .SetEventAttribute("id", id)
            .SetEventAttribute("amount", amount)
            .SetDurable(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {

                    if (OnSuccess != null)
                    {
                        GSData insectCollectedGSD = response.ScriptData.GetGSData("insect");
                        OnSuccess(JsonMapper.ToObject<InsectCollected>(insectCollectedGSD.JSON, false));
                    }
                }
                else
                {
                    HandleErrorResponse(response, ()=> { instance.StartCoroutine(instance.IEIncreaseInsectEXP(id, amount, OnSuccess, OnFailed, retryTimes + 1)); 
},                        OnFailed, retryTimes);
                }
            });
    }

    IEnumerator IEAcceptGift(List<KeyValuePair<int, string>> idAndParameters, System.Action<List<RuntimeItem>> OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        AcceptGift(idAndParameters, OnSuccess, OnFailed, retryTimes);
    }

    /// <summary>
    /// Claims gifts in one request, each as an {id, parameter} object; the single-id overloads send
    /// a null parameter. Retries resend the same list after 0.5 s.
    /// </summary>
    public static void AcceptGift(List<KeyValuePair<int, string>> idAndParameters, System.Action<List<RuntimeItem>> OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        List<GSData> paramsGSD = idAndParameters.Select(
            (KeyValuePair<int,string> singleKeyValuePair)=>{ 
                GSRequestData gsd = new GSRequestData(); 
                gsd.Add("id", singleKeyValuePair.Key);
                gsd.Add("parameter", singleKeyValuePair.Value);
                return (GSData)gsd; 
            }).ToList();
        new LogEventRequest().SetEventKey("AcceptGift").SetEventAttribute("idAndParameters", paramsGSD)
                     .SetDurable(true)
                .Send((response) =>
                {
                    HandleAcceptGiftResponse(response, idAndParameters, OnSuccess, OnFailed, retryTimes);
                });
    }

    /// <summary>
    /// When the response carries "playerData", local player data is reloaded from it first, so the
    /// returned inbox reflects the claim. Without it, the current inbox is returned unchanged.
    /// </summary>
    static void HandleAcceptGiftResponse(LogEventResponse response, List<KeyValuePair<int, string>> idAndParameters, System.Action<List<RuntimeItem>> OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        if (!response.HasErrors)
        {
            if (OnSuccess != null)
            {

                if (response.ScriptData.ContainsKey("playerData"))
                {
                    PlayerData.Instance.LoadFromJson(response.ScriptData.GetGSData("playerData").JSON, true);
                }

                OnSuccess(PlayerData.Instance.GetInbox());
            }
        }
        else
        {
            HandleErrorResponse(response, 
            () => { instance.StartCoroutine(instance.IEAcceptGift(idAndParameters, OnSuccess, OnFailed, retryTimes + 1)); },
            OnFailed, retryTimes);
        }
    }

    public static void AcceptGift(int giftID, System.Action<List<RuntimeItem>> OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        AcceptGift(new List<KeyValuePair<int, string>>() { new KeyValuePair<int, string>(giftID, null) }, OnSuccess, OnFailed, retryTimes);
    }

    public static void AcceptGift(int giftID, string paramJson, System.Action<List<RuntimeItem>> OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        AcceptGift(new List<KeyValuePair<int, string>>() { new KeyValuePair<int, string>(giftID, paramJson) }, OnSuccess, OnFailed, retryTimes);
    }

    public static void AcceptGift(List<int>giftIDs, System.Action<List<RuntimeItem>> OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        List<KeyValuePair<int, string>> giftIDsAndParams = new List<KeyValuePair<int, string>>(giftIDs.Select((int id) => {  return new KeyValuePair<int, string>(id, null); }));
        AcceptGift(giftIDsAndParams, OnSuccess, OnFailed, retryTimes);
    }

    IEnumerator IEConsumeItems(List<KeyValuePair<string, int>> codesAndQuantities, System.Action OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        yield return new WaitForSeconds(.5f);
        ConsumeItems(codesAndQuantities, OnSuccess, OnFailed, retryTimes);
    }

    /// <summary>
    /// Each entry is sent as a shortCode and quantity pair in one request.
    /// </summary>
    public static void ConsumeItems(List<KeyValuePair<string, int>> codesAndQuantities, System.Action OnSuccess, System.Action<string> OnFailed, int retryTimes = 0)
    {
        List<GSData> paramsGSD = codesAndQuantities.Select(
            (KeyValuePair<string, int> keyAndValue) => 
            {
                GSRequestData gsd = new GSRequestData();
                gsd.Add("shortCode", keyAndValue.Key);
                gsd.Add("quantity", keyAndValue.Value);
                return (GSData)gsd;
            }).ToList();
        new LogEventRequest().SetEventKey("ConsumeItems").SetEventAttribute("codesAndQuantities", paramsGSD)
                     .SetDurable(true)
                .Send((response) => {
                    HandleConsumeItemsResponse(response, codesAndQuantities, OnSuccess, OnFailed, retryTimes);
                });
    }
    /// <summary>
    /// A clean response still fails unless "result.success" is true; in that case OnFailed gets the
    /// raw result JSON.
    /// </summary>
    static void HandleConsumeItemsResponse(LogEventResponse response, List<KeyValuePair<string, int>> codesAndQuantities, System.Action OnSuccess, System.Action<string> OnFailed, int retryTimes)
    {
        if (!response.HasErrors)
        {
            GSData resultGSD = response.ScriptData.GetGSData("result");
            bool? success = resultGSD.GetBoolean("success");
            if (success != null && success.Value)
            {
                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            }
            else if (OnFailed != null)
            {
                OnFailed(resultGSD.JSON);
            }
        }
        else
        {
            HandleErrorResponse(response, 
                () => { instance.StartCoroutine(instance.IEConsumeItems(codesAndQuantities, OnSuccess, OnFailed, retryTimes + 1)); }
            , OnFailed, retryTimes);
        }
    }

    #region virtual good
    /// <summary>
    /// Downloads virtual goods only when the server's "VirtualGoodVersion" is above the cached one,
    /// for example 4 against 3. A missing key or an equal version succeeds immediately.
    /// </summary>
    static void CheckToUpdateVirtualGoodDB(GSData serverDataVersions, System.Action OnSuccess, System.Action<string> OnFailed)
    {
        int? _serverVirtualGoodVersion = serverDataVersions.GetInt("VirtualGoodVersion");
        Debug.Log("_serverVirtualGoodVersion: " + _serverVirtualGoodVersion + ", PlayerPrefs.GetInt(\"databaseVersion_VirtualGood\"): " + PlayerPrefs.GetInt("databaseVersion_VirtualGood"));
        if (_serverVirtualGoodVersion != null && _serverVirtualGoodVersion > GetCachedVirtualGoodDBVersion())
        {
            UpdateVirtualGoodDB(_serverVirtualGoodVersion.Value, OnSuccess, OnFailed);
        }
        else
        {
            OnSuccess();
        }
    }

    static int GetCachedVirtualGoodDBVersion()
    {
        return PlayerPrefs.GetInt("databaseVersion_VirtualGood");
    }

    /// <summary>
    /// Saves every virtual good's JSON as one array under "VirtualGoodDB", records the version,
    /// then rebuilds the database from that cache. Nothing is written when the request fails.
    /// </summary>
    static void UpdateVirtualGoodDB(int version, System.Action OnSuccess = null, System.Action<string> OnFailed = null)
    {
        new ListVirtualGoodsRequest().Send((response) =>
        {
            if (!response.HasErrors)
            {
                ListVirtualGoodsResponse._VirtualGood[] virtualGoodDatas = response.VirtualGoods.ToArray();
                string[] jsons = virtualGoodDatas.Select((ListVirtualGoodsResponse._VirtualGood good) => { return good.JSONString; }).ToArray();

                PlayerPrefs.SetString("VirtualGoodDB", JsonMapper.ToJson(jsons));
                PlayerPrefs.SetInt("databaseVersion_VirtualGood", version);

                VirtualGoodDatabase.instance.InitializeFromCache();

                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            }
            else
            {
                if (OnFailed != null)
                {
                    OnFailed(response.Errors.JSON);
                }
            }
        });
    }
    #endregion
    /// <summary>
    /// Converts each value with Convert.ToInt64, so numbers stored as any numeric type work, while
    /// a non-numeric value throws. A null input gives an empty dictionary.
    /// </summary>
    public static Dictionary<string, long> FromGSDataToInventory(GSData inventoryGSDatas)
    {
        Dictionary<string, long> inventory = new Dictionary<string, long>();
        if(inventoryGSDatas != null)
        {
            foreach (KeyValuePair<string, object> keyAndValue in inventoryGSDatas.BaseData)
            {
                inventory[keyAndValue.Key] = System.Convert.ToInt64(keyAndValue.Value);
            }
        }
        
        return inventory;
    }



    #region LEADERBOARD
    public static NewHighScoreMessage._LeaderboardRankDetails RankChangeDetail
    {
        get { return instance.rankChangeDetail; }
    }

    public static string RankChangeLeaderboardShortCode
    {
        get { return instance.rankChangeLeaderboardShortCode; }
    }

    void InitGSLeaderboard()
    {
        ListenToLeaderboardScoreChange();
    }


    void ListenToLeaderboardScoreChange()
    {
        // Assigning Listener replaces any listener set earlier.
        NewHighScoreMessage.Listener = (NewHighScoreMessage message) =>
        {
            // Only a change in global rank is kept for RankChangeDetail, but OnScoreChange fires
            // for every message.
            if (message.RankDetails.GlobalFrom != message.RankDetails.GlobalTo)
            {
                rankChangeLeaderboardShortCode = message.LeaderboardShortCode;
                rankChangeDetail = message.RankDetails;
            }

            if (OnScoreChange != null)
            {
                OnScoreChange(message.RankDetails);
            }
        };
    }

    public static void MarkRankchangeSeen()
    {
        instance.rankChangeDetail = null;
    }


    /// <summary>
    /// Each retry calls the request again directly, with no delay, and raises the count.
    /// </summary>
    static void ListLeaderboard(System.Action<ListLeaderboardsResponse> OnSuccess = null, System.Action<string> OnFailed = null, int retryTimes = 0)
    {
        new ListLeaderboardsRequest()
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    if (OnSuccess != null)
                    {
                        OnSuccess(response);
                    }
                }
                else
                {
                    HandleErrorResponse(response, () => { ListLeaderboard(OnSuccess, OnFailed, retryTimes + 1); }, OnFailed, retryTimes);
                }
            });
    }

    static void LoadLeaderboard(string eventName, string tankType, System.Action<LeaderboardDataResponse, string> OnSuccess = null, System.Action<string> OnFailed = null, int retryTimes = 0)
    {
        // Asks for up to 100000 entries of the event leaderboard for one tank type. The tank type
        // is echoed to OnSuccess so parallel callers can place the result.
        new LeaderboardDataRequest().SetLeaderboardShortCode(Constants.EventLeaderboardShortcode(eventName, tankType)).SetEntryCount(100000).SetDurable(false)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    if (OnSuccess != null)
                    {
                        OnSuccess(response, tankType);
                    }
                }
                else
                {
                    HandleErrorResponse(response, () => { LoadLeaderboard(eventName, tankType, OnSuccess, OnFailed, retryTimes + 1); }, OnFailed, retryTimes);
                }
            });
    }

    static void LoadOwnLeaderboard(string eventName, string tankType, System.Action<AroundMeLeaderboardResponse, string> OnSuccess = null, System.Action<string> OnFailed = null, int retryTimes = 0)
    {
        // Fetches up to 100 entries around the current player for the same leaderboard code.
        new AroundMeLeaderboardRequest().SetLeaderboardShortCode(Constants.EventLeaderboardShortcode(eventName, tankType)).SetEntryCount(100).SetDurable(false)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    if (OnSuccess != null)
                    {
                        OnSuccess(response, tankType);
                    }
                }
                else
                {
                    HandleErrorResponse(response, () => { LoadOwnLeaderboard(eventName, tankType, OnSuccess, OnFailed, retryTimes + 1); }, OnFailed, retryTimes);
                }
            });
    }

    /// <summary>
    /// Lists the server's leaderboards first, so only existing codes are queried. The failure path
    /// calls OnFailed without a null check.
    /// </summary>
    public static void LoadLeaderboardForAllTanks(string eventName, System.Action<LeaderboardDataResponse[], AroundMeLeaderboardResponse[]> OnSuccess = null, System.Action<string> OnFailed = null, int retryTimes = 0)
    {
        ListLeaderboard((ListLeaderboardsResponse leaderBoardList) =>
        {
            List<string> validLeaderboardShortCodes = leaderBoardList.Leaderboards.Select((ListLeaderboardsResponse._Leaderboard metadata) => { return metadata.ShortCode; }).ToList();
            instance.StartCoroutine(instance.IEWaitToLoadAllLeaderboard(eventName, validLeaderboardShortCodes, OnSuccess, OnFailed));
        }, (string obj) => {OnFailed(obj);}, 0);
    }

    /// <summary>
    /// Issues two requests per tank type and waits for all of them. For example, with 3 tanks and
    /// one leaderboard missing, the count starts at 6 and drops to 4 at once, leaving null slots
    /// for that tank. Results are placed by looking up the echoed tank type, since callbacks may
    /// return in any order.
    /// </summary>
    IEnumerator IEWaitToLoadAllLeaderboard(string eventName, List<string> validLeaderboardShortCodes, System.Action<LeaderboardDataResponse[], AroundMeLeaderboardResponse[]> OnSuccess = null, System.Action<string> OnFailed = null)
    {
        string[] tankTypes = UnitSettingsDatabase.instance.tanks.Select((TankBasicData tank) => { return tank.id; }).ToArray();

        LeaderboardDataResponse[] allLeaderboards = new LeaderboardDataResponse[tankTypes.Length];
        AroundMeLeaderboardResponse[] ownLeaderboards = new AroundMeLeaderboardResponse[tankTypes.Length];

        int taskCount = tankTypes.Length * 2;
        bool hasFailed = false;
        string errorString = string.Empty;

        for (int i = 0; i < tankTypes.Length; i++)
        {
            string leaderboardshortcode = Constants.EventLeaderboardShortcode(eventName, tankTypes[i]);
            if (!validLeaderboardShortCodes.Contains(leaderboardshortcode))
            {
                allLeaderboards[i] = null;
                ownLeaderboards[i] = null;
                taskCount--;
                taskCount--;
            }
            else
            {
                LoadLeaderboard(eventName, tankTypes[i], (LeaderboardDataResponse obj, string tankType) =>
                {
                    int index = System.Array.IndexOf(tankTypes, tankType);
                    allLeaderboards[index] = obj;
                    taskCount--;
                }, (string obj) => { hasFailed = true; errorString = obj; taskCount--; });

                LoadOwnLeaderboard(eventName, tankTypes[i], (AroundMeLeaderboardResponse obj, string tankType) =>
                {
                    int index = System.Array.IndexOf(tankTypes, tankType);
                    ownLeaderboards[index] = obj;
                    taskCount--;
                }, (string obj) => { taskCount--; });
            }
        }

        // Checks again each frame until every request has reported.
        while (taskCount > 0)
        {
            yield return null;
        }

        if (hasFailed)
        {
            OnFailed(errorString);
        }
        else
        {
            OnSuccess(allLeaderboards, ownLeaderboards);
        }
    }

    /// <summary>
    /// Rewards are only reported when the response contains "inbox"; otherwise no callback runs.
    /// </summary>
    public static void CheckPromoEventReward(System.Action<List<RuntimeItem>> OnSuccess = null, System.Action<string> OnFailed = null, int retryTimes = 0)
    {
        new LogEventRequest().SetEventKey("GetEventRankingRewards")
                     .SetDurable(false)
                     .Send((response) =>
                     {
                         if (!response.HasErrors)
                         {
                             if(response.ScriptData.ContainsKey("inbox"))
                             {

                                 List<RuntimeItem> rewards = response.ScriptData.GetGSDataList("inbox").Select((GSData giftGSDAta) => { return JsonMapper.ToObject<RuntimeItem>(giftGSDAta.JSON, true); }).ToList();
                             
                                 if (OnSuccess != null)
                                 {
                                     OnSuccess(rewards);
                                 }
                             }
                         }
                         else
                         {
                             HandleErrorResponse(response, null, OnFailed, retryTimes);
                         }
                     });
    }
    #endregion

    /// <summary>
    /// Like the device transfer calls, a missing or false "success" is a failure carrying the
    /// "result" text.
    /// </summary>
    public static void SendPromoCode(string code, System.Action OnSuccess, System.Action<string> OnFailed)
    {
        new LogEventRequest()
            .SetEventKey("PromoCode")
            .SetEventAttribute("code", code)
            .Send(
                (response) =>
                {
                    if (!response.HasErrors)
                    {
                        Debug.Log(response.ScriptData.JSON);
                        bool? isSuccess = response.ScriptData.GetBoolean("success");
                        if (isSuccess == null || !isSuccess.Value)
                        {
                            if (OnFailed != null)
                            {
                                string reason = response.ScriptData.GetString("result");
                                OnFailed(reason);
                            }
                        }
                        else
                        {

                            if (OnSuccess != null)
                            {
                                OnSuccess();
                            }
                        }
                    }
                    else
                    {
                        HandleErrorResponse(response, null, OnFailed);
                    }

                });
    }

    const string langueSegmentKey = "LANGUAGE";
    /// <summary>
    /// Prefers the id stored in PlayerPrefs, otherwise takes the SDK's device id and persists it.
    /// The value is then kept in _deviceIdCache for this object's lifetime, even after
    /// HandleErrorResponse deletes all PlayerPrefs.
    /// </summary>
    public string DeviceId
    {
        get
        {
            if (string.IsNullOrEmpty(_deviceIdCache))
            {
                string deviceID = string.Empty;
                if (PlayerPrefs.HasKey("gamespark_deviceid"))
                {
                    deviceID = PlayerPrefs.GetString("gamespark_deviceid", string.Empty);
                }
                if (string.IsNullOrEmpty(deviceID))
                {
                    deviceID = GS.GSPlatform.DeviceId;
                    PlayerPrefs.SetString("gamespark_deviceid", deviceID);
                    PlayerPrefs.Save();
                }

                _deviceIdCache = deviceID;
            }
            return _deviceIdCache;
        }
    }
    string _deviceIdCache;

    /// <summary>
    /// OnPurchaseValidated is only called when the response contains "playerData", with the product
    /// id, player data JSON and signature in that order. Errors pass the signature and error JSON.
    /// </summary>
    public static void ProcessPurchaseAndroid(string signedData, string signature, string productID, System.Action<string, string, string> OnPurchaseValidated, System.Action<string, string> OnPurchaseValidationFailed)
    {
        Debug.Log("signedData: " + signedData);
        Debug.Log("signature: " + signature);

        new GooglePlayBuyGoodsRequest().SetDurable(true).SetSignature(signature).SetSignedData(signedData).Send((response) =>
        {
            Debug.Log("Validate Purchase success");
            if (response.ScriptData.ContainsKey("playerData"))
            {
                string playerDataJson = response.ScriptData.GetGSData("playerData").JSON;
                OnPurchaseValidated(productID, playerDataJson, signature);
            }
        }, (BuyVirtualGoodResponse errorCallback) =>
        {
            Debug.Log("Validate Purchase error");
            OnPurchaseValidationFailed(signature, errorCallback.Errors.JSON);
        });
    }


    /// <summary>
    /// On success the currency code takes the first argument slot, and the receipt identifies the
    /// purchase in both callbacks.
    /// </summary>
    public static void ProcessPurchaseIOS(string currencyCode, string receipt, bool isSandboxAccount, double purchasePrice, System.Action<string, string, string> OnPurchaseValidated, System.Action<string, string> OnPurchaseValidationFailed)
    {

        Debug.Log("currencyCode: " + currencyCode);
        Debug.Log("receipt: " + receipt);

        new IOSBuyGoodsRequest().SetDurable(true).SetCurrencyCode(currencyCode).SetReceipt(receipt).SetSandbox(isSandboxAccount).SetSubUnitPrice(purchasePrice).Send((response) =>
        {
            Debug.Log("Validate Purchase success");
            if (response.ScriptData.ContainsKey("playerData"))
            {
                string playerDataJson = response.ScriptData.GetGSData("playerData").JSON;
                OnPurchaseValidated(currencyCode, playerDataJson, receipt);
            }
        }, (BuyVirtualGoodResponse errorCallback) =>
         {
             Debug.Log("Validate Purchase error");
             OnPurchaseValidationFailed(receipt, errorCallback.Errors.JSON);
         });
        
    }

    /// <summary>
    /// Waits 3 s, longer than the other retries, before asking again.
    /// </summary>
    IEnumerator IEBuyShopItem(int productID, System.Action<List<int>> OnBoughtSuccess, System.Action<string> OnBoughtFail, int retryTimes)
    {
        yield return new WaitForSeconds(3);
        BuyShopItem(productID, OnBoughtSuccess, OnBoughtFail, retryTimes);
    }
    /// <summary>
    /// Authorization errors only reset the SDK session, with no callback and no scene change. Other
    /// errors pass the raw error JSON.
    /// </summary>
    public static void BuyShopItem(int productID, System.Action<List<int>> OnBoughtSuccess, System.Action<string> OnBoughtFail, int retryTimes = 0)
    {
        new LogEventRequest()
            .SetEventKey("buyShopItem")
            .SetEventAttribute("productID", productID)    
            .Send((response) =>
            {
                bool hasError = response.HasErrors;
                if (!hasError)
                {
                    HandleBuyShopItemSuccess(response, productID, OnBoughtSuccess, OnBoughtFail, retryTimes);
                }
                else if (response.Errors.JSON.Contains("AUTHORIZED") || response.Errors.JSON.Contains("UNRECOGNISED"))
                {
                    GS.Reset();
                    Debug.LogError("Lost authentication");
                }
                else if (OnBoughtFail != null)
                {
                    OnBoughtFail(response.Errors.JSON);
                }
            });
    }

    static void HandleBuyShopItemSuccess(LogEventResponse response, int productID, System.Action<List<int>> OnBoughtSuccess, System.Action<string> OnBoughtFail, int retryTimes)
    {
        // A "customFailed" object is retried up to 5 times, 3 s apart (retryTimes 0 to 4 retry),
        // so at most 6 attempts are made before its "message" is reported.
        GSData gsdata = response.ScriptData.GetGSData("customFailed");
        if(gsdata != null)
        {
            if(retryTimes < 5)
            {
                instance.StartCoroutine(instance.IEBuyShopItem(productID, OnBoughtSuccess, OnBoughtFail, retryTimes+1));
            }else if(OnBoughtFail != null)
            {
                OnBoughtFail(gsdata.GetString("message"));
            }
        }
        else
        {
            bool boughtSuccess;
            int? success = response.ScriptData.GetInt("success");
            // Only an integer "success" equal to 1 counts. Any other value, or a missing key,
            // calls neither callback.
            boughtSuccess = (success == 1 && success != null);
            if (boughtSuccess && OnBoughtSuccess != null)
            {
                OnBoughtSuccess(response.ScriptData.GetIntList("results"));
            }
        }
    }

	/// <summary>
	/// Assigned in Awake; every static member goes through it.
	/// </summary>
	protected static GameSparksManager instance = null;
}
