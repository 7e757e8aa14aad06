// Stand-in for Photon Unity Networking (PUN classic): PhotonTargets, who an RPC goes to.
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }
