// Stand-in for Photon Unity Networking (PUN classic): Photon.MonoBehaviour, the base that gives a script its photonView.
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			// Looked up on every read, so a PhotonView added or removed later shows at once; PUN
			// keeps the first one it finds.
			get { return GetComponent<PhotonView>(); }
		}
	}
}
