// Stand-in for the GameSparks Unity SDK's GameSparks.Core.GSTypedResponse: typed view over a response's GSData.
namespace GameSparks.Core
{
	public class GSTypedResponse
	{
		protected GSData response;

		public GSTypedResponse(GSData response)
		{
			this.response = response;
		}

		public string JSONString
		{
			get { return response.JSON; }
		}
	}
}
