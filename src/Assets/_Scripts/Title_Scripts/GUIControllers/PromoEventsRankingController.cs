/*
 * Each FillData destroys the rows it made before. It finds the tank's position in the unit
 * database's tank order and uses it to index the event's cached leaderboard array. It then
 * instantiates one text row per entry.
 */
using System.Collections.Generic;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

// One tank type's leaderboard of an event: a row a player, with their rank and name.
public class PromoEventsRankingController : MonoBehaviour
{
	public GameObject rowPrefab;
	public Transform listParent;

	List<GameObject> rows = new List<GameObject>();

	public void FillData(string eventId, string tankType, PromoEventsController owner)
	{
		foreach (GameObject row in rows) Destroy(row);
		rows.Clear();

		int tankIx = System.Array.FindIndex(UnitSettingsDatabase.instance.tanks, t => t.id == tankType);
		LeaderboardDataResponse[] leaderboards;
		// An unknown tank, an uncached event or a tank without a cached board leaves the list
		// empty.
		if (tankIx < 0 || !GameManager.instance.cachedLeaderboards.TryGetValue(eventId, out leaderboards) || leaderboards[tankIx] == null)
			return;
		foreach (LeaderboardDataResponse._LeaderboardData entry in leaderboards[tankIx].Data)
		{
			GameObject row = Instantiate(rowPrefab, listParent);
			row.SetActive(true);
			row.GetComponentInChildren<Text>().text = entry.Rank + ". " + entry.UserName;
			rows.Add(row);
		}
	}
}
