// Stand-in for the GameSparks Unity SDK's GameSparks.Core.GSRequestData: GSData built from JSON or by Add, to send or read.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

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

		public GSRequestData Add(string name, object value)
		{
			_data[name] = Plain(value);
			return this;
		}

		/// <summary> The form GSData holds a value in: nested data as dictionaries, lists as List&lt;object&gt;, whole numbers as long. </summary>
		internal static object Plain(object value)
		{
			if (value is GSData)
				return ((GSData)value).BaseData;
			if (value is int || value is short || value is byte)
				return System.Convert.ToInt64(value);
			if (value is float)
				return System.Convert.ToDouble(value);
			if (value is IList)
				return ((IList)value).Cast<object>().Select(Plain).ToList();
			return value;
		}
	}
}
