/*
 * Shows one promo event's banner and its start and end dates, converted from Unix time, and passes
 * the leaderboard button press to its controller along with the event data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PromoEventCell : MonoBehaviour
{
	[SerializeField]
	private RawImage bannerImage	= default(RawImage);
	[SerializeField]
	private Text startDateText		= default(Text);
	[SerializeField]
	private Text endDateText	= default(Text);

	private PromoEventData data;

	public PromoEventsController managerScript;

	public void UpdateDisplay(PromoEventData _data, PromoEventsController _managerScript)
	{
		data = _data;
		managerScript = _managerScript;

		bannerImage.texture = _data.bannerTexture;

		DateTime startTime = UnixTimeConverter.FromUnixTime(_data.startDate);
		// Month, day and year are formatted into the localized template, in the same way as the
		// present box.
		startDateText.text = string.Format(Language.Get("EventStart"), startTime.Month, startTime.Day, startTime.Year);

		DateTime endTime = UnixTimeConverter.FromUnixTime(_data.endDate);
		endDateText.text = string.Format(Language.Get("EventEnd"), endTime.Month, endTime.Day, endTime.Year);
	}

	// -------------------------------------------
	public void OnClickShowLeaderboard()
	{
		// Data stays null until UpdateDisplay has run.
		managerScript.OnClickShowLeaderboard(data);
	}
}
