using System;
using System.Text;
using LitJson;

// Values kept in PlayerPrefs as Base64 of their JSON.
public static class PlayerPrefsExtend
{
	public static T LoadFromBase64String<T>(this string base64)
	{
		return JsonMapper.ToObject<T>(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
	}

	public static string SaveToBase64String<T>(this T obj)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonMapper.ToJson(obj)));
	}
}
