/*
 * Defines the contract for an online session service (sign-in, matchmaking, lobbies, profiles and
 * in-game messages) as one singleton that persists across scenes. Subclasses start operations
 * through the abstract request methods and report outcomes through the Callback_ methods, which
 * raise the public events through the protected Invoke helpers, so callers subscribe to events
 * rather than to the service. The instance getter lazily builds a GameObject carrying
 * NetworkInterfaceForPhoton. Awake keeps the first live instance, runs its OnAwake setup and keeps
 * it across scene loads, while any later copy destroys its own GameObject.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;


public abstract class NetworkInterface : Photon.MonoBehaviour {
	//events
	public event Action<string> OnSignInFinished;
	public event Action<string> OnSignOutFinished;
	public event Action<string, string, string> OnGetUserProfileSuccess;
	public event Action<string> OnGetUserProfileFailed;
	public event Action<string> OnSmartMatchFinished;
	public event Action<string> OnCreateLobbyFinished;
	public event Action<string> OnJoinLobbyFinished;
	public event Action<NetworkLobbyMemberData[]> OnLobbyMembersChanged;
	public event Action<object[]> OnGetLobbyListSuccess;
	public event Action<string> OnGetLobbyListFailed;
	public event Action OnPeerGamesReady;

	/// <summary>
	/// Each helper checks for subscribers first, so reporting a result when nobody listens does
	/// nothing instead of calling a null delegate.
	/// </summary>
	protected void InvokeOnSignInFinished(string arg) { if (OnSignInFinished != null) OnSignInFinished(arg); }
	protected void InvokeOnSignOutFinished(string arg) { if (OnSignOutFinished != null) OnSignOutFinished(arg); }
	protected void InvokeOnGetUserProfileSuccess(string arg1, string arg2, string arg3) { if (OnGetUserProfileSuccess != null) OnGetUserProfileSuccess(arg1, arg2, arg3); }
	protected void InvokeOnGetUserProfileFailed(string arg) { if (OnGetUserProfileFailed != null) OnGetUserProfileFailed(arg); }
	protected void InvokeOnSmartMatchFinished(string arg) { if (OnSmartMatchFinished != null) OnSmartMatchFinished(arg); }
	protected void InvokOnCreateLobbyFinished(string arg) { if (OnCreateLobbyFinished != null) OnCreateLobbyFinished(arg); }
	protected void InvokeOnJoinLobbyFinished(string arg) { if (OnJoinLobbyFinished != null) OnJoinLobbyFinished(arg); }
	protected void InvokeOnLobbyMembersChanged(NetworkLobbyMemberData[] arg) { if (OnLobbyMembersChanged != null) OnLobbyMembersChanged(arg); }
	protected void InvokeOnGetLobbyListSuccess(object[] arg) { if (OnGetLobbyListSuccess != null) OnGetLobbyListSuccess(arg); }
	protected void InvokeOnGetLobbyListFailed(string arg) { if (OnGetLobbyListFailed != null) OnGetLobbyListFailed(arg); }
	protected void InvokeOnPeerGamesReady() { if (OnPeerGamesReady != null) OnPeerGamesReady(); }

	//
	private static NetworkInterface _instance;

	/// <summary>
	/// Called from Awake only on the instance that survives the duplicate check, just before it is
	/// stored in _instance.
	/// </summary>
	abstract protected void OnAwake();
	abstract public string DisplayName { get; protected set; }
	abstract public string GamerTag { get; protected set; }
	abstract public string GamerScore { get; protected set; }
	abstract public int UserRating { get; protected set; }
	abstract public bool HaveUserProfile { get; protected set; }
	abstract public bool IsSignedIn { get; }

	abstract public void SmartMatch();
	abstract public void StopSmartMatch();
	abstract public void GetLobbyList();
	abstract public bool IsLobbyArbiter();
	abstract public void CreateGameSessionFromLobby();
	/// <summary>
	/// The optional temporaryCallack arguments let a single call be told its own result, alongside
	/// any other subscribers of the matching event.
	/// </summary>
	abstract public void JoinLobbySession(string sessionID, Action<string> temporaryCallack = null);
	abstract public void CreateLobby(string lobbyName, StageData stageData, Action<string> temporaryCallack = null);
	abstract public void LeaveLobbySession();
	abstract public void CancelSignIn();
	abstract public void SignIn(Action<string> temporaryCallack = null);
	abstract public void SignOut();
	abstract public void GetUserProfile();

	abstract public void SendGameMessage(GameLevelMessage message, object param1 = null, object param2 = null);

	abstract public void Callback_SignIn_Complete();
	abstract public void Callback_SignIn_Fail(string message);
	abstract public void Callback_SignOut_Complete();
	abstract public void Callback_SwitchAccount_Complete();
	abstract public void Callback_SwitchAccount_Fail(string reason);

	//Gamespark callbacks
	abstract public void Callback_GetLeaderboard_Complete(RankingDetail[] _rankingDetailList);
	abstract public void Callback_GetLeaderboard_Fail(string message);

	//Lobby Callbacks
	abstract public void Callback_GetLobbyList_Complete(object[] lobbyDetailList);
	abstract public void Callback_GetLobbyList_Fail(string message);
	abstract public void Callback_CreateLobby_Complete(string message);
	abstract public void Callback_JoinLobby_Complete(string message);
	abstract public void Callback_LobbyMembers_Changed(NetworkLobbyMemberData[] newData);

	//Profile Callbacks
	abstract public void Callback_GetUserProfile_Complete(string displayName, string gamerTag, string gamerScore);
	abstract public void Callback_GetUserProfile_Fail(string message);

	//Win/Lose Result callbacks
	abstract public void Callback_UpdateLastElo(int _lastElo);

	//Ranking order
	abstract public void Callback_UpdateRankingOrderCurrent(string gamerTag, int ranhkingOrder);

	protected NetworkInterface() { }
	/// <summary>
	/// With no live instance, the first access creates the GameObject; after that every caller gets
	/// the same component until it is destroyed, since Unity's == treats a destroyed object as
	/// null.
	/// </summary>
	public static NetworkInterface instance { get {
			if (_instance == null)
			{
				GameObject go = new GameObject("NetworkInterfacePhoton", typeof(NetworkInterfaceForPhoton));
				_instance = go.GetComponent<NetworkInterface>();
			}
			return _instance;
		}}
	void Awake() {
		// A second copy, such as one placed in a later scene, removes its whole GameObject and
		// leaves _instance untouched.
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			OnAwake();
			_instance = this;
			GameObject.DontDestroyOnLoad(this);
		}
	}

	/// <summary>
	/// The Photon implementation sends each value as an RPC named "RPC_" plus the member name, so a
	/// new member needs a [PunRPC] method with exactly that name.
	/// </summary>
	public enum GameLevelMessage
	{
		stageLoaded,
		stageTimeSync,
	}
}
