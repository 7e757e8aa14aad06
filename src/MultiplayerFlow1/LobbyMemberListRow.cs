/*
 * A lobby list row: tapping calls the optional callback with the row itself, so the handler can
 * read its data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LobbyMemberListRow : MonoBehaviour
{
	public Text label;
	public Image image;
	public NetworkLobbyMemberData data;
	[NonSerialized]
	public StageData stageData;
	[NonSerialized]
	public Action<LobbyMemberListRow> onButtonTapCallback;

	public void OnTap()
	{
		if(onButtonTapCallback != null)
		{
			onButtonTapCallback(this);
		}
	}
}
