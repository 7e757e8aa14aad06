/*
 * Serializable record of one mission's clear state, reward flag and per-property progress.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MissionResults
{
	public string id;
	public bool isClear;
	public bool gotReward;
	public int[] propertyProgress;
}
