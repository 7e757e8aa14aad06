/*
 * Maps a GameSparks virtual good to an icon path under item_icons/, read from its property set, or
 * returns an empty string when no entry is found.
 */
using GameSparks.Api.Responses;
using UnityEngine;

public static class GameSparksAPIExtentions
{
	public static string GetIconPath(this ListVirtualGoodsResponse._VirtualGood virtualGood)
	{
		if (virtualGood.PropertySet != null)
		{
			string shortCode = virtualGood.ShortCode;
			
			// Emblem types have EMBLEM_{type} as shortcode, but only one data entry named EMBLEM.
			if (shortCode.StartsWith("EMBLEM_"))
			{
				shortCode = "EMBLEM";
			}

			var data = virtualGood.PropertySet.GetGSData(shortCode);
			
			// Falls back to a generic "data" entry when no entry matches the short code.
			if (data == null)
			{
				data = virtualGood.PropertySet.GetGSData("data");
			}

			if (data != null)
			{
				// An icon value of "sword" yields "item_icons/sword".
				return "item_icons/"+data.GetString("icon");
			}
			else
			{
				Debug.Log("virtualGood.ShortCode: " + virtualGood.ShortCode + ", " + virtualGood.PropertySet.JSON);
			}
		}

		return string.Empty;	
	}
}
