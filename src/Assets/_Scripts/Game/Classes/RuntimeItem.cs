/*
 * Serializable gift item whose expiry is kept as a string and parsed on each read.
 */
using System;
using UnityEngine;

[Serializable]
public class RuntimeItem
{
    public int id;
    public string senderName;
    public string message;
    public string giftCode;
    public int amount;
    public string expiredDate;

    public DateTime ExpiredDate
    {
        get
        {
            // DateTime.Parse uses the current culture and throws on a null or unparseable string.
            return DateTime.Parse(this.expiredDate);
        }
    }
}
