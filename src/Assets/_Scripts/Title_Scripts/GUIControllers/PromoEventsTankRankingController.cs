using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

// An event's leaderboards, one row a tank type with the player's rank in it; a row opens that tank's leaderboard.
public class PromoEventsTankRankingController : MonoBehaviour
{
	public GameObject rowPrefab;
	public Transform listParent;

	List<GameObject> rows = new List<GameObject>();

	public void FillData(string eventId, PromoEventsController owner)
	{
		foreach (GameObject row in rows) Destroy(row);
		rows.Clear();

		LeaderboardDataResponse[] leaderboards;
		AroundMeLeaderboardResponse[] own;
		if (!GameManager.instance.cachedLeaderboards.TryGetValue(eventId, out leaderboards)) return;
		GameManager.instance.cachedOwnLeaderboards.TryGetValue(eventId, out own);
		TankBasicData[] tanks = UnitSettingsDatabase.instance.tanks;
		for (int i = 0; i < tanks.Length; i++)
		{
			if (leaderboards[i] == null) continue;
			string tankType = tanks[i].id;
			GameObject row = Instantiate(rowPrefab, listParent);
			row.SetActive(true);
			var mine = own == null || own[i] == null ? null : own[i].Data.FirstOrDefault(d => d.UserId == GameSparksManager.GetCurrentUserID());
			long rank = mine == null ? 0 : mine.Rank.GetValueOrDefault();
			row.GetComponentInChildren<Text>().text = tanks[i].GetLocalizedName() + (rank > 0 ? "  #" + rank : "");
			row.GetComponentInChildren<Button>().onClick.AddListener(() => owner.OnClickShowSpecificLeaderboard(eventId, tankType));
			rows.Add(row);
		}
	}
}
