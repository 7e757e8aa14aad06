// Who plays an actor: this client or a peer, a human or the CPU; networkLocal and networkRemote are the game logic of a multiplayer stage.
public enum ActorType
{
	Unset,
	localHuman,
	remoteHuman,
	localCPUTank,
	remoteCPUTank,
	localCPUInsects,
	remoteCPUInsects,
	local,
	networkLocal,
	networkRemote
}
