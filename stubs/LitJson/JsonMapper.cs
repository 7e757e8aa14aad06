// Stand-in for LitJson's JsonMapper (the project's LitJson build), handed on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace LitJson
{
	public class JsonMapper
	{
		static JsonSerializerSettings Settings(bool skipNonMembers)
		{
			return new JsonSerializerSettings
			{
				// keep date-like strings as they are written, as LitJson does
				DateParseHandling = DateParseHandling.None,
				MissingMemberHandling = skipNonMembers ? MissingMemberHandling.Ignore : MissingMemberHandling.Error,
			};
		}

		public static string ToJson(object obj)
		{
			return JsonConvert.SerializeObject(obj, Settings(true));
		}

		public static T ToObject<T>(string json)
		{
			return ToObject<T>(json, true);
		}

		/// <summary> skipNonMembers: as LitJson's JsonReader.SkipNonMembers, true skips JSON members the type lacks, false makes them an error. </summary>
		public static T ToObject<T>(string json, bool skipNonMembers)
		{
			return JsonConvert.DeserializeObject<T>(json, Settings(skipNonMembers));
		}
	}
}
