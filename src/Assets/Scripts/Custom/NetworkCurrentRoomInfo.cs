using UnityEngine;

/// <summary>
/// Plain data holder for the room name and network number of the current room.
/// </summary>
public class NetworkCurrentRoomInfo {
	public string roomName;
	public int networkNumber;
	public bool isReconnected; //If the player is trying to reconnect with the same roomName and networkNumber
}
