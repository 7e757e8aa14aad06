// Stand-in for ExitGames.Client.Photon.OperationResponse, a server's answer to an operation (only a WebRPC callback's parameter here).
namespace ExitGames.Client.Photon
{
	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public string DebugMessage;
	}
}
