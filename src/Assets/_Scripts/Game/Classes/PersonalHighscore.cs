/*
 * Serializable best result of score and stars for one map area and difficulty.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PersonalHighscore
{
	public int mapAreaIx;
	public int difficulty;
	public int score;
	public int stars;
}
