/*
 * Snapshot of one room member built from a PhotonPlayer: gamerTag is actor ID plus nickname, color
 * is parsed from the "tclr" player property, and the remaining properties read the player live.
 */
using UnityEngine;

/// <summary>
/// Stores the Lobby info.
/// </summary>
public struct NetworkLobbyMemberData {
	public string gamerTag;
	public Color color;
	public PhotonPlayer photonPlayer;
	public NetworkLobbyMemberData(PhotonPlayer photonPlayer) {
		this.gamerTag = photonPlayer.ID + photonPlayer.NickName;
		this.photonPlayer = photonPlayer;
		//custom logic
		object strColor;
		photonPlayer.AllProperties.TryGetValue("tclr", out strColor);
		this.color = Color.black;
		ColorUtility.TryParseHtmlString((string)strColor, out this.color);
	}
	public string nickName { get { return photonPlayer.NickName; } }
	public bool isLocal { get { return photonPlayer.IsLocal; } }
	public bool isMasterClient { get { return photonPlayer.IsMasterClient; } }
}
