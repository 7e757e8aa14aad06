// Stand-in for the GameSparks Unity SDK's GameSparks.Api.Responses.ListVirtualGoodsResponse (its _VirtualGood entries).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class ListVirtualGoodsResponse
	{
		public class _VirtualGood : GSTypedResponse
		{
			public _VirtualGood(GSData data) : base(data)
			{
			}

			public string ShortCode
			{
				get { return response.GetString("shortCode"); }
			}

			public string Name
			{
				get { return response.GetString("name"); }
			}

			public long? Currency2Cost
			{
				get { return response.GetLong("currency2Cost"); }
			}

			public GSData PropertySet
			{
				get { return response.GetGSData("propertySet"); }
			}
		}
	}
}
