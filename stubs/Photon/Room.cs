// Stand-in for Photon Unity Networking (PUN classic): Room, a room on the in-process server with its name, player limit,
// open and visible flags, custom properties, players and master client.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class Room
{
	public readonly string Name;
	public readonly int MaxPlayers;
	public bool IsOpen;
	public bool IsVisible = true;
	public readonly Hashtable CustomProperties = new Hashtable();
	internal readonly List<PhotonClient> clients = new List<PhotonClient>();
	internal int masterClientId;
	internal int nextActor = 1;

	internal Room(string name, int maxPlayers, bool isOpen, Hashtable properties)
	{
		Name = name;
		MaxPlayers = maxPlayers;
		IsOpen = isOpen;
		if (properties != null) foreach (var pair in properties) CustomProperties[pair.Key] = pair.Value;
	}

	public int PlayerCount { get { return clients.Count; } }

	public override string ToString()
	{
		return "Room: '" + Name + "' " + (IsOpen ? "open" : "closed") + " " + PlayerCount + "/" + MaxPlayers;
	}
}
