// Stand-in for the GameSparks Unity SDK's GameSparks.Core.GSData: a JSON object held as a Dictionary<string, object>.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public class GSData
	{
		protected IDictionary<string, object> _data;

		public GSData()
		{
			_data = new Dictionary<string, object>();
		}

		public GSData(IDictionary<string, object> data)
		{
			_data = data ?? new Dictionary<string, object>();
		}

		public string JSON
		{
			get { return JsonConvert.SerializeObject(_data); }
		}

		public IDictionary<string, object> BaseData
		{
			get { return _data; }
		}

		public bool ContainsKey(string name)
		{
			return _data.ContainsKey(name);
		}

		public string GetString(string name)
		{
			object o;
			return _data.TryGetValue(name, out o) ? o as string : null;
		}

		public long? GetLong(string name)
		{
			object o;
			if (_data.TryGetValue(name, out o) && (o is long || o is int || o is double))
				return Convert.ToInt64(o);
			return null;
		}

		public float? GetFloat(string name)
		{
			object o;
			if (_data.TryGetValue(name, out o) && (o is long || o is int || o is double || o is float))
				return Convert.ToSingle(o);
			return null;
		}

		public int? GetInt(string name)
		{
			long? l = GetLong(name);
			return l == null ? (int?)null : (int)l.Value;
		}

		public bool? GetBoolean(string name)
		{
			object o;
			return _data.TryGetValue(name, out o) && o is bool ? (bool)o : (bool?)null;
		}

		public GSData GetGSData(string name)
		{
			object o;
			if (_data.TryGetValue(name, out o) && o is IDictionary<string, object>)
				return new GSData((IDictionary<string, object>)o);
			return null;
		}

		List<object> GetList(string name)
		{
			object o;
			return _data.TryGetValue(name, out o) ? o as List<object> : null;
		}

		public List<GSData> GetGSDataList(string name)
		{
			List<object> list = GetList(name);
			return list == null ? null : list.OfType<IDictionary<string, object>>().Select(d => new GSData(d)).ToList();
		}

		public List<string> GetStringList(string name)
		{
			List<object> list = GetList(name);
			return list == null ? null : list.Select(o => o as string).ToList();
		}

		public List<int> GetIntList(string name)
		{
			List<object> list = GetList(name);
			return list == null ? null : list.Select(o => Convert.ToInt32(o)).ToList();
		}

		/// <summary> Parses a JSON object into the nested dictionaries, lists, strings, longs, doubles and bools GSData holds. </summary>
		protected static IDictionary<string, object> Parse(string json)
		{
			JsonReader reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
			return (IDictionary<string, object>)FromToken(JObject.Load(reader));
		}

		static object FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)token).Properties())
						dict[p.Name] = FromToken(p.Value);
					return dict;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken t in (JArray)token)
						list.Add(FromToken(t));
					return list;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
