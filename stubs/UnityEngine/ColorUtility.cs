// Part of the Unity engine stand-in: ColorUtility, reading an HTML colour ("#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA").
using System.Globalization;

namespace UnityEngine
{
	public static class ColorUtility
	{
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 1f);
			if (string.IsNullOrEmpty(htmlString)) return false;
			// Colour names such as red, which Unity accepts, fail here.
			if (htmlString[0] != '#') return false;
			string hex = htmlString.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
			{
				var expanded = new System.Text.StringBuilder();
				foreach (char c in hex) expanded.Append(c).Append(c);
				hex = expanded.ToString();
			}
			uint value;
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return false;
			if (hex.Length == 6) value = (value << 8) | 0xFF;
			color = new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
			return true;
		}
	}
}
