// Stand-in for Photon Unity Networking (PUN classic): PhotonPlayer, a player in the room.
public class PhotonPlayer
{
	public int ID;

	public PhotonPlayer(int id)
	{
		ID = id;
	}
}
