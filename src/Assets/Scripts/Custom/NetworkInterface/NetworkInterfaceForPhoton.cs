/*
 * Implements the network interface on Photon: a lobby is a Photon room, sign-in means connecting
 * to the master server, and game start and stage readiness travel as RPCs through one PhotonView.
 * Photon callbacks are mapped onto the Callback_ methods, which raise the base class events.
 * isSigningIn lets only a pending sign-in accept a connection result, and doingSmartMatch decides
 * whether a join result counts as a smart match or as a lobby join. A game starts with
 * CreateGameSessionFromLobby on the master, then RPC_StartGame on every peer, then RPC_stageLoaded
 * as peers report their load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkInterfaceForPhoton : NetworkInterface, IPunCallbacks {

	#region photon overrides
	//PhotonCustomCallbacks
	public void OnConnectedToPhoton() {
	}
	public void OnLeftRoom() {
	}
	public void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
	}
	/// <summary>
	/// A null message signals success on the create and join paths; failures pass the string "Fail"
	/// instead of Photon's code and text.
	/// </summary>
	public void OnCreatedRoom() {
		Callback_CreateLobby_Complete(null);
	}
	public void OnPhotonCreateRoomFailed(object[] codeAndMsg) {
		Callback_CreateLobby_Complete("Fail");
	}
	public void OnJoinedRoom() {
		Callback_JoinLobby_Complete(null);
		// Passing null makes the member list be rebuilt from the room's current player list.
		Callback_LobbyMembers_Changed(null);
	}
	public void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
		Callback_JoinLobby_Complete("Fail");
	}
	public void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
		Callback_JoinLobby_Complete("Fail");
	}
	public void OnJoinedLobby() {
	}
	public void OnLeftLobby() {
	}
	public void OnFailedToConnectToPhoton(DisconnectCause cause) {
		// Connection failures become sign-in results only while a sign-in is pending; once it has
		// finished or been cancelled they are ignored.
		if (isSigningIn)
		{
			Callback_SignIn_Fail(cause.ToString());
		}
	}
	public void OnConnectionFail(DisconnectCause cause) {
		if (isSigningIn)
		{
			Callback_SignIn_Fail(cause.ToString());
		}
	}
	public void OnDisconnectedFromPhoton() {
		if (isSigningIn)
		{
			Callback_SignIn_Fail(null);
		}
	}
	public void OnPhotonInstantiate(PhotonMessageInfo info) {
	}
	public void OnReceivedRoomListUpdate() {
	}
	public void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		Callback_LobbyMembers_Changed(null);
	}
	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		Callback_LobbyMembers_Changed(null);
	}

	//PunCallbacks
	public void OnConnectedToMaster() {
		// GamerTag is the actor ID followed by the nickname, e.g. ID 3 with nickname "Tank" gives
		// "3Tank", the same form as NetworkLobbyMemberData.gamerTag.
		GamerTag = "" + PhotonNetwork.player.ID + PhotonNetwork.player.NickName;
		Callback_SignIn_Complete(); //we made it here because the sign in developed.
	}
	public void OnPhotonMaxCccuReached() {
	}
	public void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) {
	}
	public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
		Callback_LobbyMembers_Changed(null);
	}
	public void OnUpdatedFriendList() {
	}
	public void OnCustomAuthenticationFailed(string debugMessage) {
	}
	public void OnCustomAuthenticationResponse(Dictionary<string, object> data) {
	}
	public void OnWebRpcResponse(ExitGames.Client.Photon.OperationResponse response) {
	}
	public void OnOwnershipRequest(object[] viewAndPlayer) {
	}
	public void OnLobbyStatisticsUpdate() {
	}
	public void OnPhotonPlayerActivityChanged(PhotonPlayer player) {
	}
	public void OnOwnershipTransfered(object[] viewAndPlayer) {
	}
	#endregion

	#region NetworkInterface

	// Fields

	PhotonView photonView;
	/// <summary>
	/// Number of other peers that sent stageLoaded since the last game start;
	/// CreateGameSessionFromLobby and RPC_StartGame reset it to zero.
	/// </summary>
	int peerGamesReady;
	/// <summary>
	/// Set only by SmartMatch and cleared by the other lobby calls and after every join result, so
	/// a join counts as a smart match only when SmartMatch issued it.
	/// </summary>
	bool doingSmartMatch;
	/// <summary>
	/// True from SignIn until the first success or failure callback, or until CancelSignIn.
	/// </summary>
	bool isSigningIn;

	// Constructors

	public NetworkInterfaceForPhoton() : base() {
	}

	// Methods

	protected override void OnAwake() {
		// OnAwake runs only on the surviving singleton, so a destroyed duplicate never adds a
		// second view with this ID.
		photonView = gameObject.AddComponent(typeof(PhotonView)) as PhotonView;
		photonView.viewID = 999; //Every player should have the same viewID to send RPCs to the correct place.
		photonView.ownerId = 0;
	}

	// Properties

	override public string DisplayName {
		get;
		protected set;
	}

	override public string GamerTag {
		get;
		protected set;
	}
	override public string GamerScore {
		get;
		protected set;
	}
	override public int UserRating {
		get;
		protected set;
	}
	override public bool HaveUserProfile {
		get;
		protected set;
	}
	override public bool IsSignedIn {
		get { return PhotonNetwork.connectedAndReady; }
	}

	// Methods

	override public void SmartMatch() {
		doingSmartMatch = true;
		// The result returns through OnJoinedRoom or OnPhotonRandomJoinFailed, both ending in
		// Callback_JoinLobby_Complete, which raises OnSmartMatchFinished because the flag is set.
		PhotonNetwork.JoinRandomRoom();
	}
	override public void StopSmartMatch() {
		doingSmartMatch = false;
		PhotonNetwork.LeaveRoom();
	}
	override public void GetLobbyList() {
	}
	override public bool IsLobbyArbiter() {
		return PhotonNetwork.isMasterClient;
	}
	/// <summary>
	/// Only the master client acts: it records actor IDs in playerList order, closes the room, and
	/// sends that list to all peers including itself, so every peer builds the same slots; e.g. IDs
	/// 1 and 4 give [1, 4].
	/// </summary>
	override public void CreateGameSessionFromLobby() { //Team Leader Start
		if (PhotonNetwork.isMasterClient)
		{
			peerGamesReady = 0;
			int[] playerOrder = new int[PhotonNetwork.playerList.Length];
			for (int i = 0; i < playerOrder.Length; ++i)
			{
				playerOrder[i] = PhotonNetwork.playerList[i].ID;
			}
			PhotonNetwork.room.IsOpen = false;
			photonView.RPC("RPC_StartGame", PhotonTargets.All, new object[] { playerOrder });
		}
	}
	override public void JoinLobbySession(string sessionID, Action<string> temporaryCallack = null) {
		doingSmartMatch = false;

	}
	override public void CreateLobby(string lobbyName, StageData stageData, Action<string> temporaryCallack = null) {
		doingSmartMatch = false;
		if (temporaryCallack != null)
		{
			// tempDelegate is declared first so the lambda can name itself; it unsubscribes after
			// the first OnCreateLobbyFinished, so the caller's callback runs once.
			Action<string> tempDelegate = null;
			tempDelegate = (err) => {
				temporaryCallack(err);
				this.OnCreateLobbyFinished -= tempDelegate;
			};
			this.OnCreateLobbyFinished += tempDelegate;
		}
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.MaxPlayers = Constants.maxTankPlayers; //Sync this with server value - Max Players Lobby
		roomOptions.CustomRoomProperties = new Hashtable();
		// RPC_StartGame reads this "sID" room property on every peer to pick the stage to load.
		roomOptions.CustomRoomProperties.Add("sID", stageData.id);
		PhotonNetwork.CreateRoom(lobbyName, roomOptions, null);
	}
	override public void LeaveLobbySession() {
		doingSmartMatch = false;
		PhotonNetwork.LeaveRoom();
	}
	override public void CancelSignIn() {
		// The flag is cleared before disconnecting so the resulting disconnect callback is not
		// reported as a sign-in failure.
		isSigningIn = false;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.player.CustomProperties.Clear();
		PhotonNetwork.Disconnect();
	}
	override public void SignIn(Action<string> temporaryCallack = null) {
		if (temporaryCallack != null)
		{
			Action<string> tempDelegate = null;
			tempDelegate = (err) => {
				temporaryCallack(err);
				this.OnSignInFinished -= tempDelegate;
			};
			this.OnSignInFinished += tempDelegate;
		}

		// Set before connecting so the connection callbacks treat their result as this sign-in's
		// outcome.
		isSigningIn = true;

		PhotonNetwork.offlineMode = false;
		PhotonNetwork.playerName = PlayerData.Instance.NickName;
		//add custom properties
		PhotonNetwork.player.CustomProperties["tank"] = PlayerData.Instance.TankConfig;
		// The tank, s1, s2 and s3 properties are read back on every peer by
		// ProcessPlayerOrderForGameStart; a missing skill stores null through the ?. operator.
		PhotonNetwork.player.CustomProperties["s1"] = PlayerData.Instance.GetAttackSkill()?.id;
		PhotonNetwork.player.CustomProperties["s2"] = PlayerData.Instance.GetDefenseSkill()?.id;
		PhotonNetwork.player.CustomProperties["s3"] = PlayerData.Instance.GetUtilitySkill()?.id;

		// Connecting is asynchronous: success arrives in OnConnectedToMaster and failure in the
		// connection-fail or disconnect callbacks, while DisplayName is set right away.
		PhotonNetwork.ConnectUsingSettings("0.1");
		DisplayName = PhotonNetwork.playerName;
	}
	override public void SignOut() {
	}
	override public void GetUserProfile() {
	}
	override public void SendGameMessage(GameLevelMessage message, object param1 = null, object param2 = null) {
		// The RPC name is "RPC_" plus the enum name, e.g. stageLoaded calls RPC_stageLoaded, and
		// only Others receive it. The argument count follows which params are null: a null param1
		// with a non-null param2 still sends both, with null first.
		if (param1 == null && param2 == null)
		{
			photonView.RPC("RPC_" + message.ToString(), PhotonTargets.Others, new object[] { });
		}
		else if (param2 == null)
		{
			photonView.RPC("RPC_" + message.ToString(), PhotonTargets.Others, new object[] { param1 });
		}
		else
		{
			photonView.RPC("RPC_" + message.ToString(), PhotonTargets.Others, new object[] { param1, param2 });
		}
	}
	override public void Callback_SignIn_Complete() {
		// The guard lets each sign-in report at most one outcome, whichever of success or failure
		// arrives first.
		if (!isSigningIn) return;

		InvokeOnSignInFinished(null);
		isSigningIn = false;
		Debug.LogError("Signin complete");
	}
	override public void Callback_SignIn_Fail(string message) {
		if (!isSigningIn) return;

		InvokeOnSignInFinished(message);
		isSigningIn = false;
		Debug.LogError("Signin Failed: " + message);
	}
	override public void Callback_SignOut_Complete() {
		InvokeOnSignOutFinished(null);
	}
	override public void Callback_SwitchAccount_Complete() {
	}
	override public void Callback_SwitchAccount_Fail(string reason) {
	}
	override public void Callback_GetLeaderboard_Complete(RankingDetail[] _rankingDetailList) {
	}
	override public void Callback_GetLeaderboard_Fail(string message) {
	}
	override public void Callback_GetLobbyList_Complete(object[] lobbyDetailList) {
		InvokeOnGetLobbyListSuccess(lobbyDetailList);
	}
	override public void Callback_GetLobbyList_Fail(string message) {
		InvokeOnGetLobbyListFailed(message);
	}
	override public void Callback_CreateLobby_Complete(string message) {
		// Runs after creation success and failure alike; the member event then lists only the
		// local player.
		InvokOnCreateLobbyFinished(message);
		Callback_LobbyMembers_Changed(new NetworkLobbyMemberData[] { 
			new NetworkLobbyMemberData (PhotonNetwork.player)
		});
	}
	override public void Callback_JoinLobby_Complete(string message) {
		if (doingSmartMatch)
		{
			InvokeOnSmartMatchFinished(message);
		}
		else
		{
			InvokeOnJoinLobbyFinished(message);
		}
		doingSmartMatch = false;
	}
	override public void Callback_LobbyMembers_Changed(NetworkLobbyMemberData[] newData) {
		// Null means rebuild from PhotonNetwork.playerList; the join, player-connect, disconnect
		// and property-change handlers rely on this.
		if (newData == null)
		{
			newData = new NetworkLobbyMemberData[PhotonNetwork.playerList.Length];
			for (int i = 0; i < PhotonNetwork.playerList.Length; ++i)
			{
				newData[i] = new NetworkLobbyMemberData(PhotonNetwork.playerList[i]);
			}
		}
		InvokeOnLobbyMembersChanged(newData);
	}

	override public void Callback_GetUserProfile_Complete(string displayName, string gamerTag, string gamerScore) {
		Debug.Log("GetUserProfile Succeed: " + displayName + " : " + gamerTag + " : " + gamerScore);
	}
	override public void Callback_GetUserProfile_Fail(string message) {
		Debug.Log("GetUserProfile Failed: " + message);
	}

	override public void Callback_UpdateLastElo(int _lastElo) {
		Debug.Log("Callback_UpdateLastElo: " + _lastElo);
	}

	override public void Callback_UpdateRankingOrderCurrent(string gamerTag, int ranhkingOrder) {
		Debug.Log("Callback_UpdateRankingOrderCurrent: " + gamerTag + " ; " + ranhkingOrder);
	}

	#endregion

	#region RPC methods

	[PunRPC]
	void RPC_stageLoaded() {
		peerGamesReady++; // 1 because we dont count ourselves
		//human count, ourselves included
		int humanCount = 0;
		// humanCount includes this peer, but its own stageLoaded goes only to Others, so readiness
		// needs humanCount - 1 reports; with 3 humans it fires on the second report.
		foreach (StagePlayerConfigs config in GameManager.instance.activeStagePlayerConfig)
		{
			if (config.actorType == ActorType.localHuman || config.actorType == ActorType.remoteHuman)
			{
				humanCount++;
			}
		}
		if (peerGamesReady >= humanCount - 1)
		{
			InvokeOnPeerGamesReady();
			Debug.Log("All peers ready.");
		}
	}

	[PunRPC]
	void RPC_stageTimeSync(object param) {
	}

	[PunRPC]
	void RPC_StartGame(int[] playerOrder) { //Players Start.
		peerGamesReady = 0;
		ProcessPlayerOrderForGameStart(playerOrder);
		GameManager.instance.multiplayerMode = true;

		//read sid
		object sID = null;
		PhotonNetwork.room.CustomProperties.TryGetValue("sID", out sID);
		GameManager.instance.LoadStage(StagesDatabase.instance.GetStage((string)sID), DifficultyLevel.Easy, null);
	}

	void ProcessPlayerOrderForGameStart(int[] playerOrder) {
		GameManager.instance.activeStagePlayerConfig = new StagePlayerConfigs[playerOrder.Length + 1]; //+1 for GameLogic
		for (int i = 0; i < playerOrder.Length; ++i)
		{
			object tank;
			PhotonPlayer.Find(playerOrder[i]).AllProperties.TryGetValue("tank", out tank);
			object s1;
			PhotonPlayer.Find(playerOrder[i]).AllProperties.TryGetValue("s1", out s1);
			object s2;
			PhotonPlayer.Find(playerOrder[i]).AllProperties.TryGetValue("s2", out s2);
			object s3;
			PhotonPlayer.Find(playerOrder[i]).AllProperties.TryGetValue("s3", out s3);
			// Slot indices follow playerOrder, so all peers agree; the entry matching the local
			// actor ID becomes localHuman and the rest remoteHuman, e.g. order [1, 4] on actor 4
			// gives remote, then local.
			GameManager.instance.activeStagePlayerConfig[i] = new StagePlayerConfigs((playerOrder[i] == PhotonNetwork.player.ID) ? ActorType.localHuman : ActorType.remoteHuman, (string)tank, (string)s1, (string)s2, (string)s3, i, new BoostItemData[] { });
		}
		// The last slot is the game logic entry: networkLocal on the master client and
		// networkRemote elsewhere, with no tank or skills.
		GameManager.instance.activeStagePlayerConfig[playerOrder.Length] = new StagePlayerConfigs(PhotonNetwork.isMasterClient ? ActorType.networkLocal : ActorType.networkRemote, string.Empty, string.Empty, string.Empty, string.Empty, playerOrder.Length, new BoostItemData[] { });
	}

	#endregion;
}
