// Stand-in for the GameSparks Unity SDK's GameSparks.Api.Responses.ListVirtualGoodsResponse and its _VirtualGood entries.
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class ListVirtualGoodsResponse : GSTypedResponse
	{
		public ListVirtualGoodsResponse(GSData data) : base(data)
		{
		}

		public List<_VirtualGood> VirtualGoods
		{
			get { return (response.GetGSDataList("virtualGoods") ?? new List<GSData>()).Select(d => new _VirtualGood(d)).ToList(); }
		}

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
