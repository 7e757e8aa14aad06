// Stand-in for Photon Unity Networking (PUN classic): RoomOptions, what a room is created with.
using ExitGames.Client.Photon;

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsOpen = true;
	public Hashtable CustomRoomProperties;
}
