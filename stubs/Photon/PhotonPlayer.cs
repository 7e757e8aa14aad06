// Stand-in for Photon Unity Networking (PUN classic): PhotonPlayer, a player of a client, with its actor number in the room,
// its nickname and its custom properties, which the server hands to the other players of the room.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	public int ID;
	public string NickName = "";
	public readonly Hashtable CustomProperties = new Hashtable();
	readonly PhotonClient client;

	internal PhotonPlayer(PhotonClient client, int id)
	{
		this.client = client;
		ID = id;
	}

	public bool IsLocal { get { return client == PhotonNetwork.client; } }
	public bool IsMasterClient { get { return client.room != null && client.room.masterClientId == ID; } }

	/// The custom properties and the nickname (key 255), as PUN gives them.
	public Hashtable AllProperties
	{
		get
		{
			var all = new Hashtable();
			foreach (var pair in CustomProperties) all[pair.Key] = pair.Value;
			all[(byte)255] = NickName;
			return all;
		}
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		PhotonServer.SetPlayerProperties(client, propertiesToSet);
	}

	/// The player with that actor number in the game client's room.
	public static PhotonPlayer Find(int ID)
	{
		return PhotonServer.Player(PhotonNetwork.room, ID);
	}

	public override string ToString()
	{
		return "#" + ID + " '" + NickName + "'";
	}
}
