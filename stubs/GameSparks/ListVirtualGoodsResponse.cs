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

		/// <summary>
		/// Builds a new List on each read, empty when the response has no virtualGoods, whereas the
		/// SDK's property is a GSEnumerable.
		/// </summary>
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

			public string Description
			{
				get { return response.GetString("description"); }
			}

			public string GooglePlayProductId
			{
				get { return response.GetString("googlePlayProductId"); }
			}

			public bool? Disabled
			{
				get { return response.GetBoolean("disabled"); }
			}

			public long? Currency1Cost
			{
				get { return response.GetLong("currency1Cost"); }
			}

			public List<_BundledGood> BundledGoods
			{
				get { return (response.GetGSDataList("bundledGoods") ?? new List<GSData>()).Select(d => new _BundledGood(d)).ToList(); }
			}

			public class _BundledGood : GSTypedResponse
			{
				public _BundledGood(GSData data) : base(data)
				{
				}

				public long? Qty
				{
					get { return response.GetLong("qty"); }
				}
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
