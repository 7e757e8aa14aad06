/*
 * Holds the tank body data chosen from a config string, and returns that body's id as the config
 * string.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TankCustomData
{
    public TankBasicData body;

    public void Configure(string configString)
    {
        // An empty or unknown id falls back to "Tank_Type10" before the lookup.
        if (string.IsNullOrEmpty(configString) || UnitSettingsDatabase.instance.tanks_dict.ContainsKey(configString) == false)
        {
            configString = "Tank_Type10";
        }
        this.body = UnitSettingsDatabase.instance.GetTank(configString);

        // If the lookup still yields null, for example when the fallback id is also missing, the
        // first tank in the database is used.
        if (body == null)
        {
            this.body = UnitSettingsDatabase.instance.tanks[0];
            Debug.LogWarning("Body id was invalid! " + configString);
        }
    }

    public string GetConfigString()
    {
        // Throws if Configure has not run, since body is then null.
        return body.id;
    }
}
