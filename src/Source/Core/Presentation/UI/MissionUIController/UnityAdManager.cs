using System;
using UnityEngine;
using UnityEngine.Advertisements;

// The game's rewarded video ads: an ad watched to the end rewards the player, then no ad is offered until the cooldown has passed.
public static class UnityAdManager
{
	const string RewardedPlacementId = "rewardedVideo";
	const string LastAdWatchedKey = "LastAdWatchedTime";
	const double AdCoolDownMinutes = 30;

	public static void ShowRewardedAd(Action onAdCompleted, Action onAdFailed)
	{
		Advertisement.Show(RewardedPlacementId, new ShowOptions
		{
			resultCallback = result =>
			{
				if (result == ShowResult.Finished)
				{
					PlayerPrefs.SetString(LastAdWatchedKey, DateTime.UtcNow.Ticks.ToString());
					PlayerPrefs.Save();
					if (onAdCompleted != null) onAdCompleted();
				}
				else if (onAdFailed != null)
				{
					onAdFailed();
				}
			}
		});
	}

	public static bool IsAdsPlayingCooolingDown(out double timeLeftMinutes)
	{
		long lastWatched;
		long.TryParse(PlayerPrefs.GetString(LastAdWatchedKey), out lastWatched);
		timeLeftMinutes = AdCoolDownMinutes - (DateTime.UtcNow - new DateTime(lastWatched)).TotalMinutes;
		return timeLeftMinutes > 0;
	}
}
