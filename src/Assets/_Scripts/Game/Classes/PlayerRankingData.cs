/*
 * Serializable ranking entry with score, current and previous rank, event and tank type.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerRankingData {

    public long score;
    public int rank;
    public string eventName;
    public string tankType;
    public int previousRank;
}
