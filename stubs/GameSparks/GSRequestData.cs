// Stand-in for the GameSparks Unity SDK's GameSparks.Core.GSRequestData: GSData built from JSON to send or read.
namespace GameSparks.Core
{
	public class GSRequestData : GSData
	{
		public GSRequestData()
		{
		}

		public GSRequestData(string json) : base(Parse(json))
		{
		}
	}
}
