/*
 * Serializable pairing of a virtual good's short code with a quantity.
 */
using System;
using UnityEngine;

[System.Serializable]
public class VirtualGood
{
    public string shortCode;
    public long quantity;
}
