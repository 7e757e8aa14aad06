/*
 * Serializable login bonus event whose group id is the same value as its id.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerLoginBonusEventData
{
	public string id;
	public string instanceId;
	public int[] receivedOrderList;

    public string groupId{ get{ return this.id;}}
}
