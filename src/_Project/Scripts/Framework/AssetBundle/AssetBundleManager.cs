/*
 * Downloads asset bundles by short code through Unity's cache and hands each loaded bundle to a
 * caller's callback, through one scene-wide instance that the static members reach. A load first
 * records the bundle's URL and remote version in PlayerPrefs, waits for any running download, then
 * either reuses the stored URL or asks the player to agree to a large download after a HEAD
 * request for its size. Downloads run one at a time through a shared operation field; timeouts and
 * unfinished requests are retried, and successful bundles are unloaded two frames later. Essential
 * bundles can be fetched in sequence behind a progress popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class AssetBundleManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake and Init and cleared in OnDisable; most static members read it without a null
	/// check, so they need a live instance.
	/// </summary>
	private static AssetBundleManager staticScript;

	/// <summary>
	/// When true, DownloadBundle always takes the consent path, even for a bundle whose URL and
	/// cache entry already exist.
	/// </summary>
	private bool hasNewAssetBundle;
	private int newBaseAssetBundleVersion;

	// UnityWebRequest Method
	private bool isDownloading;
	private bool isBundleDownloaded;
	/// <summary>
	/// Non-null while a download runs; IELoadBundleUnityWebRequestMethod waits for it to become
	/// null, so only one bundle downloads at a time.
	/// </summary>
	private AsyncOperation currentDownloadOperationWebRequestMethod;
	private float downloadingBundleTimeout = 0;
	//~UnityWebRequest Method
	private float downloadPercent;
	
	[SerializeField]
	private bool isInited = false;

	/// <summary>
	/// Prepended to a short code to match entries in S3BundleVersions.
	/// </summary>
	private const string platformPrefix = "android_";

	private List<string> essentialBundleShortcodes = new List<string>();
	private bool hasPlayerGiveConsent = true;
	private AssetBundleS3Version[] s3BundleVersions = new AssetBundleS3Version[0];

	private Dictionary<string, string> downloadURLByBundle = new Dictionary<string, string>();
	private Dictionary<string, int> downloadVersionOfBundle = new Dictionary<string, int>();
	private Dictionary<int, AssetBundle> partAssetBundleByFamily = new Dictionary<int, AssetBundle>();
	private List<AssetBundle> effectAssetBundles = new List<AssetBundle>();
	/// <summary>
	/// One callback per short code; a later request for the same code replaces the earlier
	/// callback.
	/// </summary>
	private Dictionary<string, Action<AssetBundle>> waitingActionOnURLReceived = new Dictionary<string, Action<AssetBundle>>();
	private Dictionary<string, Action> waitingActionOnUserRefuse = new Dictionary<string, Action>();
	private List<Coroutine> allLoadPartTasks = new List<Coroutine>();

	public static List<string> EssentialBundleShortcodes
	{
		get
		{
			return staticScript.essentialBundleShortcodes;
		}

		set
		{
			staticScript.essentialBundleShortcodes = value;
		}
	}

	public static bool HasPlayerGiveConsent
	{
		get
		{
			return staticScript.hasPlayerGiveConsent;
		}
		set
		{
			staticScript.hasPlayerGiveConsent = value;
		}
	}

	public static bool HasNewAssetBundle
	{
		get
		{
			return staticScript.hasNewAssetBundle;
		}
		set
		{
			Debug.Log("has new asset bundle: " + value);
			staticScript.hasNewAssetBundle = value;
		}
	}

	public static int NewBaseAssetBundleVersion
	{
		get
		{
			return staticScript.newBaseAssetBundleVersion;
		}

		set
		{
			staticScript.newBaseAssetBundleVersion = value;
		}
	}

	public static AssetBundleS3Version[] S3BundleVersions
	{
		get
		{
			return staticScript.s3BundleVersions;
		}

		set
		{
			staticScript.s3BundleVersions = value;
		}
	}

	public static bool IsDownloading
	{
		get
		{
			return staticScript.isDownloading;
		}
		
		private set
		{
			Debug.LogWarning("set downloading value from " + staticScript.isDownloading + " to " + value);
			staticScript.isDownloading = value;
		}
	}

	public static bool IsBundleDownloaded
	{
		get
		{
			if (staticScript == null)
			{
				return false;
			}
			return staticScript.isBundleDownloaded;
		}
	}

	/// <summary>
	/// Maps raw progress so the first 30% shows as 0–60 and the rest as 60–100. For example, raw
	/// 20% shows 40, raw 65% shows 60 + 35*4/7 = 80, and raw 100% shows 100.
	/// </summary>
	public static float DownloadPercent
	{
		get
		{
			if (staticScript == null)
			{
				return 0;
			}

			// No running operation reads as complete.
			if (staticScript.currentDownloadOperationWebRequestMethod == null)
			{
				return 100; 
			}

			if (staticScript.currentDownloadOperationWebRequestMethod != null)
			{
				staticScript.downloadPercent = staticScript.currentDownloadOperationWebRequestMethod.progress*100;

				if (staticScript.downloadPercent < 30)
				{
					staticScript.downloadPercent *= 2;
				}
				else
				{
					staticScript.downloadPercent = 60 + (staticScript.downloadPercent - 30)*4 / 7;
				}
			}

			return staticScript.downloadPercent;
		}
	}

	/// <summary>
	/// Keeps the first instance; later copies destroy their whole GameObject.
	/// </summary>
	void Awake()
	{
		if (staticScript == null)
		{
			staticScript = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Init()
	{
		staticScript = this;
	}

	void OnDisable()
	{
		if (staticScript == this)
			staticScript = null;
	}

	/// <summary>
	/// Runs Init once, on the first frame where GameSparksManager reports a login.
	/// </summary>
	void Update()
	{
		if (!isInited && GameSparksManager.IsLoggedIn())
		{
			isInited = true;
			Init();
		}
	}

	//If a bundle is not downloaded into a local cache, download it. Otherwise, instantiate the one in the Caching.
	private void DownloadBundle(string bundleShortCode, Action<AssetBundle> OnBundleLoaded = null, Action OnUserRefuseToDownload = null, bool useS3 = true, int amazonVersion = -1)
	{
		// Set before any branch, so it stays true until the download finishes or the player
		// cancels in the consent popup.
		IsDownloading = true;

		// Empty until StoreDownloadURLByShortCode has run for this code; an empty URL forces the
		// consent path.
		string currentAssetbundleURL = PlayerPrefs.GetString("bundle_"+bundleShortCode);

		if (OnBundleLoaded != null)
		{
			waitingActionOnURLReceived[bundleShortCode] = OnBundleLoaded;
		}
		else
		{
			waitingActionOnURLReceived.Remove(bundleShortCode);
		}

		if (OnUserRefuseToDownload != null)
		{
			waitingActionOnUserRefuse[bundleShortCode] = OnUserRefuseToDownload;
		}
		else
		{
			waitingActionOnUserRefuse.Remove(bundleShortCode);
		}

		List<Hash128> listOfCachedVersions = new List<Hash128>();
		// An empty list means Unity's cache holds no version under this name, so the bundle must
		// be fetched again.
		Caching.GetCachedVersions(bundleShortCode, listOfCachedVersions);

		Debug.Log("listOfCachedVersions.Count: " + listOfCachedVersions.Count);

		if (HasNewAssetBundle || string.IsNullOrEmpty(currentAssetbundleURL) || listOfCachedVersions.Count == 0)
		{
			// new assetbundle in the game -> either app version or base asset bundle version upgrade
			// currentAssetbundleURL is not null -> mean not the first time you run the game -> create a popup
			// if you have a new assetbundle version -> ask the player once again -> a part of asset bundle has new version, not the whole bundle upgraded 
			AskForDownloadConsent(bundleShortCode, amazonVersion);
		}
		else
		{
			// Reuses the version stored alongside the URL, so the cached copy with that version
			// can satisfy the request.
			int amazonRawVlue = PlayerPrefs.GetInt("bundle_version"+bundleShortCode);
			OnURLReceived(bundleShortCode, currentAssetbundleURL, amazonRawVlue);
		}		
	}

	//Make the players aware of large download via a popup with download size
	private void AskForDownloadConsent(string bundleShortCode, int amazonVersion)
	{
		// On a failed HEAD request IEGetFileSize reports a fixed value of at least 1, so the popup
		// is still shown.
		GetFileSize(GetS3URL(bundleShortCode), (sizeInMB) => {
			if (sizeInMB >= 1)
			{
				DialogPopup.Create(string.Empty, 
					string.Format(Language.Get("BigFileDownload", LocalizationSheet.LoginScreen), sizeInMB.ToString("F2")+" MB"),
					Language.Get("Ok"),
					Language.Get("Cancel"),
					true,
					(obj) => {
						//User decides to download the bundle
						OnURLReceived(bundleShortCode, GetS3URL(bundleShortCode), amazonVersion);
					},
					(obj) => {
						//User decides to cancel downloading
						// action OnBundleLoaded is removed to prevent the callback is invoked whenever asset bundle download complete
						// Eg: after clicking HQ -> player is asked if they want to download assets bundle 2 -> player ignores the download -> assetbundle downloads in background -> callback named OnBundleLoaded -> newly downloaded asset is visualized 
						waitingActionOnURLReceived.Remove(bundleShortCode);
						// Cleared directly on the field, so the IsDownloading setter's log line is
						// skipped; IELoadAssetBundle waits on this field.
						isDownloading = false;

						if (waitingActionOnUserRefuse.ContainsKey(bundleShortCode))
						{
							isDownloading = false;
							waitingActionOnUserRefuse[bundleShortCode]();
							waitingActionOnUserRefuse.Remove(bundleShortCode);
						}
					});
			}
			else
			{
				OnURLReceived(bundleShortCode, GetS3URL(bundleShortCode), amazonVersion);
			}
		});
	}

	/// <summary>
	/// The same URL is used whichever value useRawLink has.
	/// </summary>
	private static string GetS3URL(string bundleShortCode, bool useRawLink = true)
	{
		if (useRawLink) 
		{
			return string.Format("https://bundles.example/{0}/Android/{1}", (GameSparksSettings.PreviewBuild ? "Preview" : "Live"), bundleShortCode);
		}

		return string.Format("http://cloudfront.net/{0}/Android/{1}", (GameSparksSettings.PreviewBuild ? "Preview" : "Live"), bundleShortCode);
	}

	/// <summary>
	/// Uses a 120-second timeout.
	/// </summary>
	private void OnURLReceived(string bundleShortCode, string url, int version)
	{
		OnURLReceived(bundleShortCode, url, version, 120);
	}

	private void OnURLReceived(string bundleShortCode, string url, int version, float timeOut)
	{
		Debug.Log(string.Format("url: {0}", url));
		StoreDownloadURLByShortCode(bundleShortCode, url, version);
		if (waitingActionOnURLReceived.ContainsKey(bundleShortCode))
		{
			// With a callback and an empty URL the callback gets null and nothing is downloaded.
			if (string.IsNullOrEmpty(url))
			{
				waitingActionOnURLReceived[bundleShortCode](null);
			}
			else
			{
				StartCoroutine(IELoadBundleUnityWebRequestMethod(bundleShortCode, url, version, timeOut, waitingActionOnURLReceived[bundleShortCode]));
			}
		}
		else
		{
			// OnBundleLoaded == null, still load the asset bundle, for updating the cache only
			StartCoroutine(IELoadBundleUnityWebRequestMethod(bundleShortCode, url, version, timeOut));
		}
	}

	/// <summary>
	/// Writes the keys that DownloadBundle and IsNewAssetbundleVersion read back later.
	/// </summary>
	private void StoreDownloadURLByShortCode(string bundleShortCode, string url, int version)
	{
		downloadURLByBundle[bundleShortCode] = url;
		PlayerPrefs.SetString("bundle_"+bundleShortCode, url);
		PlayerPrefs.SetInt("bundle_version"+bundleShortCode, version);
		downloadVersionOfBundle[bundleShortCode] = version;
	}

	/// <summary>
	/// The version becomes the cache version for UnityWebRequest.GetAssetBundle, with no CRC check;
	/// a matching cached copy is loaded instead of downloaded.
	/// </summary>
	public IEnumerator IELoadBundleUnityWebRequestMethod(string bundleShortCode, string downloadUrl, int version, float timeOut = 120, Action<AssetBundle> OnBundleLoaded = null, bool shouldUnload = true)
	{

		// A version of -1 falls back to the last stored version for this code, and anything still
		// negative becomes 0.
		if (version == -1 && downloadVersionOfBundle.ContainsKey(bundleShortCode))
		{
			version = downloadVersionOfBundle[bundleShortCode];
		}

		if (version < 0)
		{
			version = 0;
		}
		
		while (currentDownloadOperationWebRequestMethod != null)
		{
			yield return new WaitForEndOfFrame();
		}

		IsDownloading = true;
		
		UnityWebRequest downloadRequest = UnityWebRequest.GetAssetBundle(downloadUrl, (uint)version, 0);
		
		currentDownloadOperationWebRequestMethod = downloadRequest.SendWebRequest();
		
		// timeOut counts down by frame time, so a default of 120 ends the wait after about 120
		// seconds of frames.
		while (!currentDownloadOperationWebRequestMethod.isDone && timeOut >= 0)
		{
			timeOut -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		OnDownloadFinish(downloadRequest, timeOut < 0, bundleShortCode, OnBundleLoaded, shouldUnload);
	}

	/// <summary>
	/// Runs after a timeout or an unfinished request; a missing remote entry gives version 1.
	/// </summary>
	private IEnumerator IERetryDownload(float waitTime, string bundleShortCode, Action<AssetBundle> OnBundleLoaded, Action OnUserRefuseToDownload = null)
	{
		yield return new WaitForSeconds(waitTime);
		AssetBundleS3Version s3Data = S3BundleVersions.FirstOrDefault(obj => obj.shortCode == (platformPrefix+bundleShortCode));
		int s3Version = s3Data == null ? 1 : s3Data.version;
		
		// Cleared so the new download is not blocked by the failed operation.
		currentDownloadOperationWebRequestMethod = null;
		bool isS3Link = s3Data != null;
		DownloadBundle(bundleShortCode, OnBundleLoaded, OnUserRefuseToDownload, isS3Link, s3Version);
	}

	/// <summary>
	/// Callback function of UnityWebRequest in IELoadBundle, exclusively used when download a bundle successfully or unsuccessfully (because of timeout or incomplete download)
	/// </summary>
	/// <param name="downloadRequest">Download request.</param>
	/// <param name="hasTimedOut">If set to <c>true</c> has timed out.</param>
	/// <param name="bundleShortCode">Bundle short code.</param>
	/// <param name="OnBundleLoaded">On bundle loaded.</param>
	private void OnDownloadFinish(UnityWebRequest downloadRequest, bool hasTimedOut, string bundleShortCode, Action<AssetBundle> OnBundleLoaded, bool shouldUnload)
	{
		currentDownloadOperationWebRequestMethod = null;
		bool shouldRedownload = false;
		// An unfinished request is aborted and retried.
		if (!downloadRequest.isDone)
		{
			downloadRequest.Abort();
			
			shouldRedownload = true;
		}
		else if (DownloadHandlerAssetBundle.GetContent(downloadRequest) == null)
		{
			Debug.Log("Null bundle content, either the bundle was empty or the link is incorrect " + downloadRequest.url);
			shouldRedownload = false;
		}
			

		Debug.Log("shouldRedownload: " + shouldRedownload + ", hasTimedOut: " + hasTimedOut);

		if (shouldRedownload || hasTimedOut)
		{
			// Setting this makes the retried DownloadBundle go through the size check and consent
			// popup again.
			hasNewAssetBundle = true;
			StartCoroutine(IERetryDownload(0.5f, bundleShortCode, OnBundleLoaded, waitingActionOnUserRefuse.ContainsKey(bundleShortCode) ? waitingActionOnUserRefuse[bundleShortCode] : null));
		}
		else
		{
			// Content is read before Dispose, because the request's handler owns the bundle.
			IsDownloading = false;
			
			AssetBundle assetBundle = DownloadHandlerAssetBundle.GetContent(downloadRequest);
			downloadRequest.Dispose();
			
			OnDownloadFinishSucessfullyWebRequestMethod(bundleShortCode, assetBundle, OnBundleLoaded, shouldUnload);
		}
	}

	/// <summary>
	/// The callback runs before the delayed unload starts, so a caller that keeps the bundle beyond
	/// two frames must pass shouldUnload as false.
	/// </summary>
	private void OnDownloadFinishSucessfullyWebRequestMethod(string bundleShortCode, AssetBundle assetBundle, Action<AssetBundle> OnBundleLoaded, bool shouldUnload)
	{
		currentDownloadOperationWebRequestMethod = null;
		
		if (OnBundleLoaded != null)
		{
			OnBundleLoaded.Invoke(assetBundle);
		}
			
		if (shouldUnload && assetBundle != null) 
		{
			StartCoroutine(IEDelayedUnloadBundle(assetBundle));
		}
		
		isBundleDownloaded = true;

		// The stored base version only ever increases.
		if (NewBaseAssetBundleVersion > PlayerPrefs.GetInt("assetBundleBaseVersion"))
		{
			PlayerPrefs.SetInt("assetBundleBaseVersion", NewBaseAssetBundleVersion);
		}
	}

	private IEnumerator IEDelayedUnloadBundle(AssetBundle assetBundle)
	{
		// reset bundle after 2 frames -> because Caching will NOT finish until 2 frames later
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// Passing false unloads the bundle's data but keeps objects already loaded from it.
		assetBundle.Unload(false);
	}

	private void OnGetURLFailed(string errorString)
	{
		IsDownloading = false;
	}
	
	/// <summary>
	/// Only bundles that IsNewAssetbundleVersion flags are fetched; with none, OnFinished runs at
	/// once and no popup is shown.
	/// </summary>
	public static void LoadAllEssentialBundles(Action OnFinished)
	{
		List<string> needToDownloadBundles = new List<string>(EssentialBundleShortcodes);
		needToDownloadBundles.RemoveAll(shortCode => {
			return !IsNewAssetbundleVersion(shortCode);
		});

		if (needToDownloadBundles.Count == 0)
		{
			if (OnFinished != null)
			{
				OnFinished();
			}

			return;
		}

		// The essential bundles are then fetched one after another by IELoadAllEssentialBundles.
		staticScript.StartCoroutine(IELoadAllEssentialBundles(needToDownloadBundles, OnFinished));
	}

	private static IEnumerator IELoadAllEssentialBundles(List<string> needToDownloadBundles, Action OnFinished)
	{
		bool isLoadingEssentialBundle = false;

		DownloadPopup downloadPopup = DownloadPopup.Create();
		downloadPopup.downloadPercentText.text = "0%";
		for (int i = 0; i < needToDownloadBundles.Count; i++)
		{
			isLoadingEssentialBundle = true;
			// Both the loaded and the refused callbacks clear the flag, so a refusal moves on to
			// the next bundle rather than stalling.
			LoadAssetBundle(needToDownloadBundles[i], (obj) => { isLoadingEssentialBundle = false; }, () => { isLoadingEssentialBundle = false; } );
			while (isLoadingEssentialBundle)
			{
				// Finished bundles give an equal share each, and the current bundle adds its share
				// of DownloadPercent. For example, with 4 bundles at i = 1 and 80% progress, the
				// popup shows 25 + 20 = 45%.
				int alreadyDownloadPercent = (100*i / needToDownloadBundles.Count);
				Debug.Log("DownloadPercent: " + DownloadPercent + ", i: " + i + ", " + needToDownloadBundles.Count);
				downloadPopup.downloadPercentText.text = (alreadyDownloadPercent + Mathf.Round(DownloadPercent/needToDownloadBundles.Count))+"%";
				yield return new WaitForEndOfFrame();
			}
		}

		if (OnFinished != null)
		{
			OnFinished();
		}
	}

	private static void GetFileSize(string url, System.Action<float> OnFileSizeReceived)
	{
		staticScript.StartCoroutine(staticScript.IEGetFileSize(url, OnFileSizeReceived));
	}

	private IEnumerator IEGetFileSize(string url, System.Action<float> OnFileSizeReceived)
	{
		UnityWebRequest webRequest = UnityWebRequest.Head(url);
		webRequest.Send();
		while (!webRequest.isDone)
		{
			yield return null;
		}

		if (string.IsNullOrEmpty(webRequest.error))
		{
			// Content-Length is in bytes and is divided by one million, so 2,500,000 bytes reports
			// 2.5.
			long fileSizeInByte = long.Parse(webRequest.GetResponseHeader("Content-Length"));
			OnFileSizeReceived(fileSizeInByte / 1000000f);
		}
		else
		{
			OnFileSizeReceived(3.14f);
		}
	}

	/// <summary>
	/// True when the remote version is newer than the stored one, when no version has been stored
	/// (0), or when the cache has no copy.
	/// </summary>
	private static bool IsNewAssetbundleVersion(string shortCode)
	{
		int currentPlayerAssetbundleVersion = PlayerPrefs.GetInt("bundle_version"+shortCode);
		AssetBundleS3Version s3VersionInfo = S3BundleVersions.FirstOrDefault(versionInfo => versionInfo.shortCode == (platformPrefix+shortCode));
		int version = s3VersionInfo == null ? 0 : s3VersionInfo.version;
		List<Hash128> cachedVersions = new List<Hash128>();
		Caching.GetCachedVersions(shortCode, cachedVersions);
		return version > currentPlayerAssetbundleVersion || currentPlayerAssetbundleVersion == 0 || cachedVersions.Count == 0;
	}

	private static IEnumerator IELoadAssetBundle(string shortCode, Action<AssetBundle> OnBundleLoaded, Action OnUserRefuseToDownload)
	{
		// An empty short code reports null at once.
		if (string.IsNullOrEmpty(shortCode))
		{
			if (OnBundleLoaded != null)
			{
				OnBundleLoaded(null);
			}
			yield break;
		}

		AssetBundleS3Version s3VersionInfo = S3BundleVersions.FirstOrDefault(versionInfo => versionInfo.shortCode == (platformPrefix+shortCode));
		int version = s3VersionInfo == null ? 0 : s3VersionInfo.version;
		// Storing the URL first means DownloadBundle finds a non-empty URL, so it asks for consent
		// only when HasNewAssetBundle is set or the cache is empty.
		staticScript.StoreDownloadURLByShortCode(shortCode, GetS3URL(shortCode), version);

		yield return new WaitForEndOfFrame();

		Debug.Log("Load S3 version completed " + version + ", isDownloading: " + IsDownloading);

		// wait for the current download to finish, then this step can continue
		while (staticScript.isDownloading)
		{
			yield return new WaitForEndOfFrame();
		}

		// Reads the version stored a few lines above for this same code.
		staticScript.DownloadBundle(shortCode, OnBundleLoaded, OnUserRefuseToDownload, true, staticScript.downloadVersionOfBundle[shortCode]);
	}

	/// <summary>
	/// Needs a live instance, because the coroutine runs on it.
	/// </summary>
	public static void LoadAssetBundle(string shortCode, Action<AssetBundle> OnBundleLoaded, Action OnUserRefuseToDownload = null)
	{
		staticScript.StartCoroutine(IELoadAssetBundle(shortCode, OnBundleLoaded, OnUserRefuseToDownload));
	}
}
