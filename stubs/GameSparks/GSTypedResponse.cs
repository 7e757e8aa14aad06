// Stand-in for the GameSparks Unity SDK's GameSparks.Core.GSTypedResponse: typed view over a response's GSData
// ("error" holds the errors in GameSparks' form, e.g. {"DETAILS":"UNRECOGNISED"}; "scriptData" what the cloud code added).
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

		public GSData Errors
		{
			get { return response.GetGSData("error"); }
		}

		public bool HasErrors
		{
			get { return Errors != null; }
		}

		public GSData ScriptData
		{
			get { return response.GetGSData("scriptData"); }
		}
	}
}
