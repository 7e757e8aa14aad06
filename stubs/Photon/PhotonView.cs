// Stand-in for Photon Unity Networking (PUN classic): PhotonView, the network identity of an object. Offline, the local player owns every view.
public class PhotonView : UnityEngine.MonoBehaviour
{
	public object[] instantiationData;
	public PhotonPlayer owner;

	public bool isMine
	{
		get { return owner == null || owner == PhotonNetwork.player; }
	}

	public void TransferOwnership(PhotonPlayer newOwner)
	{
		owner = newOwner;
	}
}
