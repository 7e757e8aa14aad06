/*
 * Drives the lobby screen shown after a player chooses to host a multiplayer game. CreateGame asks
 * NetworkInterface to create a lobby while a wait popup is shown. OnCreateLobbyCallback then
 * either reveals the start button or offers a way back, and StartGame turns the lobby into a game
 * session. While the page is active it listens to the lobby-members event and rebuilds the player
 * list from pooled rows on each change. The subscription is removed on disable, on cancel and on a
 * failed create, so the handler is not left attached after the page goes away.
 */
using System;
using UnityEngine;

public class MultiplayerFlow2Controller : NavigationPage
{
	[SerializeField, Header("Creating Lobby")]
	private GameObject startGameButton = default(GameObject);
	[SerializeField, Header("Stage Details")]
	private StageSelectListRow stageRow = default(StageSelectListRow);
	[Header("Player Listing")]
	[SerializeField]
	private RectTransform listParent = default(RectTransform);
	[SerializeField]
	private GameObject listRowPrefab = default(GameObject);
	private ListReusabeObjects<LobbyMemberListRow> listRows;
	private StageData stageData;

	protected override void NavigateToSelf()
	{
		gameObject.SetActive(true);
		// Removing before adding keeps a single subscription even if the page is shown again while
		// already subscribed.
		NetworkInterface.instance.OnLobbyMembersChanged -= new Action<NetworkLobbyMemberData[]>(UpdateLobbyMembers);
		NetworkInterface.instance.OnLobbyMembersChanged += new Action<NetworkLobbyMemberData[]>(UpdateLobbyMembers);
	}

	public override void NavigateBack()
	{
		// Leaves the lobby before hiding the page; CancelCreateGame and the wait popup's button
		// both come through here.
		NetworkInterface.instance.LeaveLobbySession();
		gameObject.SetActive(false);
		base.NavigateBack();
	}

	private void OnDisable()
	{
		NetworkInterface.instance.OnLobbyMembersChanged -= new Action<NetworkLobbyMemberData[]>(UpdateLobbyMembers);
	}

	public void StartGame()
	{
		// Only the lobby arbiter may create the game session; for any other member the call does
		// nothing.
		if (NetworkInterface.instance.IsLobbyArbiter())
		{
			NetworkInterface.instance.CreateGameSessionFromLobby();
		}
	}

	public void CancelCreateGame()
	{
		NavigateBack();
	}

	public void CreateGame(string lobbyName, StageData stageData)
	{
		this.stageData = stageData;
		NetworkInterface.instance.OnLobbyMembersChanged -= new Action<NetworkLobbyMemberData[]>(UpdateLobbyMembers);
		NetworkInterface.instance.OnLobbyMembersChanged += new Action<NetworkLobbyMemberData[]>(UpdateLobbyMembers);
		// The wait popup's button cancels creation by unsubscribing and leaving the lobby through
		// NavigateBack.
		DialogPopup.Create(Language.Get("Wait", "CommonStrings"), Language.Get("CreatingLobbySessionWait", "SelectStageUI"), Language.Get("Ok", "CommonStrings"), true, delegate(DialogPopup obj)
		{
			NetworkInterface.instance.OnLobbyMembersChanged -= new Action<NetworkLobbyMemberData[]>(UpdateLobbyMembers);
			NavigateBack();
		});
		NetworkInterface.instance.CreateLobby(lobbyName, stageData, new Action<string>(OnCreateLobbyCallback));
	}

	private void OnCreateLobbyCallback(string err)
	{
		// Relies on the wait popup from CreateGame still being the last popup created.
		UnityEngine.Object.Destroy(DialogPopup.lastCreatedPopup.gameObject);
		if (!string.IsNullOrEmpty(err))
		{
			NetworkInterface.instance.OnLobbyMembersChanged -= new Action<NetworkLobbyMemberData[]>(UpdateLobbyMembers);
			DialogPopup.Create(Language.Get("Wait", "CommonStrings"), Language.Get("JoiningLobbySessionWait", "SelectStageUI"), Language.Get("Cancel", "CommonStrings"), Language.Get("Retry", "CommonStrings"), true, delegate(DialogPopup obj)
			{
				NavigateBack();
			}, delegate(DialogPopup obj)
			{
			});
		}
		else
		{
			// The start button only appears once the lobby exists without error.
			startGameButton.SetActive(true);
		}
	}

	private LobbyMemberListRow CreateNewListRow()
	{
		GameObject rowObject = UnityEngine.Object.Instantiate(listRowPrefab);
		// Passing false keeps the prefab's local position, scale and rotation under the list
		// parent.
		rowObject.transform.SetParent(listParent, false);
		return rowObject.GetComponent<LobbyMemberListRow>();
	}

	private void RetireListRow(LobbyMemberListRow row)
	{
		row.gameObject.SetActive(false);
	}

	private void UpdateLobbyMembers(NetworkLobbyMemberData[] lobbyData)
	{
		if (listRows == null)
		{
			// Created on the first update, with CreateNewListRow to build rows and RetireListRow
			// to hide them.
			listRows = new ListReusabeObjects<LobbyMemberListRow>(4, CreateNewListRow, RetireListRow);
		}
		// Every row is retired before one is taken per member, so with 3 members and then 2, all
		// three rows are hidden and two are shown again with the new names.
		listRows.RetireAllObjects();
		foreach (NetworkLobbyMemberData networkLobbyMemberData in lobbyData)
		{
			LobbyMemberListRow lobbyMemberListRow = listRows.NewReusableObject();
			lobbyMemberListRow.label.text = networkLobbyMemberData.nickName;
			lobbyMemberListRow.image.gameObject.SetActive(false);
			lobbyMemberListRow.data = networkLobbyMemberData;
			lobbyMemberListRow.gameObject.SetActive(true);
		}
	}
}
