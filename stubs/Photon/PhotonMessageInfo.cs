// Stand-in for Photon Unity Networking (PUN classic): PhotonMessageInfo, who sent an RPC, an instantiation or a view's update, and when (server time).
public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public double timestamp;

	public PhotonMessageInfo(PhotonPlayer sender, double timestamp)
	{
		this.sender = sender;
		this.timestamp = timestamp;
	}
}
