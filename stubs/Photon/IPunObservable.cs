// Stand-in for Photon Unity Networking (PUN classic): IPunObservable, a script whose state a PhotonView sends and receives.
public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
