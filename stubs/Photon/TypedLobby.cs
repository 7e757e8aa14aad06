// Stand-in for Photon Unity Networking (PUN classic): TypedLobby, the lobby a room is listed in (the game passes none: the default lobby).
public class TypedLobby
{
	public string Name;
}
