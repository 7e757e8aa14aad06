/*
 * Persistent singleton that holds version and server time helpers and runs the sync and
 * connection-check coroutines. The instance getter loads the "DB/SyncManager" prefab when no
 * instance exists, and Awake keeps the first instance across scene loads and destroys any later
 * copy. Start fills the tank skin database from cache, or from JSON when the cache load fails.
 * SyncAll and SyncDatabasesOnly share the _isSyncing flag so that only one sync runs at a time;
 * each coroutine waits one frame, clears the flag, hides the loading window and reports true.
 * CheckInternetConnection requests a ping URL and maps the outcome to an RFMConnectStatus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using GameSparks.Core;
using GameSparks.Api.Requests;
using DG.Tweening;
using UnityEngine.UI;
using GameSparks.Api.Responses;
using System.Linq;

public class SyncManager : MonoBehaviour
{
	private static SyncManager _singleton;
	bool _loginSuccess = false;
	/// <summary>
	/// Set before a sync coroutine starts and cleared inside it; it blocks overlapping SyncAll and
	/// SyncDatabasesOnly calls.
	/// </summary>
	bool _isSyncing = false;
	public string authToken;

	#region Init

	public static string appVersion = "1.2.0";
	public static string maxDatabaseVersionSupported{ get{ return "2.3.0.0.0"; } }

	public static SyncManager instance
	{
		get
		{
			if (_singleton == null)
			{
                // If the prefab is active, its Awake runs during Instantiate and already sets
                // _singleton, so the next assignment points at the same component.
                var go = Instantiate(Resources.Load("DB/SyncManager")) as GameObject;
				_singleton = go.GetComponent<SyncManager>();
			}
			return _singleton;
		}
	}

	void Awake()
	{
		// Checking for this as well as null lets the same object pass if Awake runs after the
		// getter has already stored it.
		if (_singleton == this || _singleton == null)
		{
			_singleton = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
    
	public static string GetTimeStringInServerFormat(DateTime dateTime)
    {
        // H and m are not zero-padded, so 9:05 on 2016-09-11 gives "2016-09-11 9:5"; the parser
        // below accepts the same pattern.
        return dateTime.ToString("yyyy-MM-dd H:m");
    }

    /// <summary>
    /// Parses the server pattern with the invariant culture and returns the local current time
    /// instead of throwing when the string does not match.
    /// </summary>
    public static DateTime ConvertDateTimeStringToServerFormat(string strDateTime)
    {
        // "2016-09-11 13:24"
        DateTime dateTime1 = new DateTime();
        if (false == DateTime.TryParseExact(strDateTime, "yyyy-MM-dd H:m", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime1))
        {
            return DateTime.Now;
        }
        return dateTime1;
    }

    /// <summary>
    /// An empty B counts as older even when A is also empty; otherwise the parts are compared as
    /// numbers, with non-numeric or missing B parts read as 0. For "1.2.0" against "1.10", 1 equals
    /// 1 and 2 is less than 10, so the result is false.
    /// </summary>
    public static bool IsANewerThanB(string versionStringA, string versionStringB)
    {
        if (string.IsNullOrEmpty(versionStringB))
        {
            return true;
        }
        else if (string.IsNullOrEmpty(versionStringA))
        {
            return false;
        }
        var arrVersionA = versionStringA.Split('.');
        var arrVersionB = versionStringB.Split('.');

        for (int ix = 0; ix < arrVersionA.Length; ix++)
        {
            int nVersionA = 0;
            int.TryParse(arrVersionA[ix], out nVersionA);

            int nVersionB = 0;
            if (ix < arrVersionB.Length)
                int.TryParse(arrVersionB[ix], out nVersionB);
                
            if (nVersionA > nVersionB)
                return true;
            else if (nVersionA < nVersionB)
                return false;
        }

        // Parts of B beyond A's length are never compared, so "1.2" against "1.2.1" reaches here
        // and returns false, the same as for equal versions.
        if (arrVersionB.Length > arrVersionA.Length)
            return false;

        return false;// equal       
    }
        
    // Use this for initialization
    void Start()
	{
        // Runs once when the object starts: the cache is tried first, and JSON with a null
        // argument is the fallback.
        if (TankSkinDatabase.instance.IsInitialized() == false)
        {
            // load data from cache
            bool isDataLoaded = TankSkinDatabase.instance.InitializeFromCache();

            if (isDataLoaded == false)
            {
                TankSkinDatabase.instance.InitializeFromJson(null);
            }
        }
    }
    #endregion

    #region Sync Process   
    public void SyncDatabasesOnly(System.Action<bool> onSyncCompleteDelegate)
    {
        // A call made while a sync is running returns without ever invoking its callback.
        if (_isSyncing)
        {
            return;
        }
        _isSyncing = true;
        StartCoroutine(SyncDBOnly(onSyncCompleteDelegate));
    }

    public void SyncAll(System.Action<bool> onSyncCompleteDelegate)
    {
        if (_isSyncing)
        {
            return;
        }
        _isSyncing = true;
        StartCoroutine(Sync(onSyncCompleteDelegate));
    }

    IEnumerator SyncDBOnly(System.Action<bool> onSyncCompleteDelegate)
    {
        // Waiting one frame means the callback fires after the caller has returned, never inside
        // the SyncAll or SyncDatabasesOnly call.
        yield return null;

        _isSyncing = false;

        LoadingWindow.instance.Enable(false);
        if (onSyncCompleteDelegate != null)
        {
            onSyncCompleteDelegate(true);
        }
    }

    IEnumerator Sync(System.Action<bool> onSyncCompleteDelegate)
    {
        yield return null;

        _isSyncing = false;
        LoadingWindow.instance.Enable(false);
        if (onSyncCompleteDelegate != null)
        {
            onSyncCompleteDelegate(true);
        }
    }
        

    /// <summary>
    /// Check internet connection
    /// </summary>
    /// <param name="onCheckingCompleteDelegate"></param>
    public void CheckInternetConnection(Action<RFMConnectStatus> onCheckingCompleteDelegate)
    {
        StartCoroutine(DoCheckInternetConnection(onCheckingCompleteDelegate));
    }

    public IEnumerator DoCheckInternetConnection(Action<RFMConnectStatus> onCheckingCompleteDelegate)
    {
        // The loading window stays up on failure with a timed message and is hidden only on
        // success.
        LoadingWindow.instance.ShowText(Language.Get("CheckingInternetConnectionMsg", "CommonStrings"));

        string url = "file:///info/ping/";
        WWW www = new WWW(url);
        yield return www;

        if (!string.IsNullOrEmpty(www.error) || www.text.Contains("error"))
        {

            // check Internet connection possibility
            if (IsInternetConnectionPossible() == false || !string.IsNullOrEmpty(www.error))
            {
                LoadingWindow.instance.ShowText(Language.Get("NoInternetMsg", "CommonStrings"), 1.5f);
                // Unlike the sync callbacks, this delegate is called without a null check, so it
                // must be supplied.
                onCheckingCompleteDelegate(RFMConnectStatus.notReachable);
            }
            else
            {
                LoadingWindow.instance.ShowText(Language.Get("ServerMaintenanceMsg", "CommonStrings"), 1.5f);
                onCheckingCompleteDelegate(RFMConnectStatus.maintenance);
            }
        }
        else
        {
            LoadingWindow.instance.Enable(false);
            onCheckingCompleteDelegate(RFMConnectStatus.success);
        }
    }


    /// <summary>
    /// True for carrier data or local area network reachability; false when Unity reports
    /// NotReachable.
    /// </summary>
    public bool IsInternetConnectionPossible()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
            Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }
        return false;
    }
    #endregion
}
