// Stand-in for Photon Unity Networking (PUN classic): PhotonMessageInfo, who sent an instantiation or a view's update.
public struct PhotonMessageInfo
{
	public PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer sender)
	{
		this.sender = sender;
	}
}
