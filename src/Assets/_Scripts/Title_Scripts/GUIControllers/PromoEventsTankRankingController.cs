/*
 * Each FillData destroys its earlier rows. It then walks the unit database's tanks, whose index
 * matches the event's cached leaderboard array, and makes one clickable row for each tank that has
 * a board.
 */
using System.Collections.Generic;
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
		if (!GameManager.instance.cachedLeaderboards.TryGetValue(eventId, out leaderboards)) return;
		TankBasicData[] tanks = UnitSettingsDatabase.instance.tanks;
		for (int i = 0; i < tanks.Length; i++)
		{
			if (leaderboards[i] == null) continue;
			// The id is held in a local declared inside the loop, so each click listener captures
			// its own tank rather than the shared i.
			string tankType = tanks[i].id;
			GameObject row = Instantiate(rowPrefab, listParent);
			row.SetActive(true);
			long rank = GameManager.instance.GetCachedOwnRank(eventId, i);
			// The rank is appended only when positive. Rank 3 gives the name followed by "  #3",
			// and rank 0 gives the name alone.
			row.GetComponentInChildren<Text>().text = tanks[i].GetLocalizedName() + (rank > 0 ? "  #" + rank : "");
			row.GetComponentInChildren<Button>().onClick.AddListener(() => owner.OnClickShowSpecificLeaderboard(eventId, tankType));
			rows.Add(row);
		}
	}
}
