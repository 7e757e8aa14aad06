/*
 * Holds the player's profile as a lazily created singleton over PlayerDataBase's actual_data.
 * Login credentials are kept locally in PlayerPrefs, and the full record goes to the server as
 * JSON. Loading from JSON rebuilds the inventory from the raw GameSparks data, fills missing lists
 * with empty ones, drops inbox gifts unknown to the virtual good database, and then recomputes
 * total experience from fractional levels for the player and each collected insect.
 */
using GameSparks.Core;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class PlayerData : PlayerDataBase
{
    /// <summary>
    /// Created on first access to Instance, and authentication data is loaded once at that moment.
    /// </summary>
    private static PlayerData _singleton;
    public static PlayerData Instance
    {
        get
        {
            if (_singleton == null)
            {
                _singleton = new PlayerData();
                _singleton.LoadAuthenticationData();
            }
            return _singleton;
        }
    }

    public void Save()
    {
        // Credentials and nickname are stored only for players with an account; PlayerPrefs.Save
        // below still flushes whatever else is pending.
        if (HaveGamesparksAccount)
        {
            PlayerPrefs.SetString("gamesparksUserName", GamesparksUsername);
            PlayerPrefs.SetString("gamesparksPassword", GamesparksPassword);
            PlayerPrefs.SetString("nickname", NickName);
        }
        
        PlayerPrefs.Save();
    }

    public void SaveToServer()
    {
        // Skips the upload when the base class has not flagged unsaved changes.
        if (!needSavingToServer)
            return;
        
        // send json to server!
        GameSparksManager.SavePlayerData(SerializeToJSONString());
    }

    public string SerializeToJSONString()
    {
        return JsonUtility.ToJson(actual_data);
    }

    public void LoadFromJson(string jsonData, bool isFromServer = true)
    {
        actual_data = JsonUtility.FromJson<PlayerDataBase.PlayerDataStruct>(jsonData);
        // Unity's JsonUtility does not deserialize dictionaries, so the Inventory object is read
        // again from the raw JSON as GameSparks data and converted.
        GSRequestData requestData = new GSRequestData(jsonData);
        GSData inventoryData = requestData.GetGSData("Inventory");
        actual_data.Inventory = GameSparksManager.FromGSDataToInventory(inventoryData);
        
        // Any list absent from the JSON becomes empty, so later code can iterate it without null
        // checks.
        if(actual_data.Insect == null)
        {
            actual_data.Insect = new List<InsectCollected>();
        }
        if (actual_data.Inventory == null)
        {
            actual_data.Inventory = new Dictionary<string, long>();
        }
        if (actual_data.Inbox == null)
        {
            actual_data.Inbox = new List<RuntimeItem>();
        }
        if (actual_data.PersonalHighscores == null)
        {
            actual_data.PersonalHighscores = new List<PersonalHighscore>();
        }
        if(actual_data.MissionResults == null)
        {
            actual_data.MissionResults = new List<MissionResults>();
        }
        if (actual_data.Inbox != null)
        {
            // Drops gifts whose giftCode no longer matches a virtual good in the database.
            actual_data.Inbox.RemoveAll(present => VirtualGoodDatabase.instance.GetVirtualGood(present.giftCode) == null);
        }

        ConvertLevelToTotalEXP();

        ConvertInsectsAndSkillLevelToTotalEXP();

        // Listeners are notified only for server loads; pass false to load local JSON without
        // notifying them.
        if (isFromServer && OnDataReceivedFromServer != null)
        {
            OnDataReceivedFromServer();
        }
    }

    void ConvertLevelToTotalEXP()
    {
        // Levels below 1 are raised to 1 before the per-level experience bounds are looked up.
        if (actual_data.Level < 1)
            actual_data.Level = 1;

        actual_data.EXPTotal = LevelFractionToEXP(actual_data.Level, Constants.GetTotalExpStartOfLevel((int)actual_data.Level), Constants.GetTotalExpEndOfLevel((int)actual_data.Level));
    }

    public void ConvertInsectsAndSkillLevelToTotalEXP()
    {
        if (actual_data.Insect == null)
            return;

        for (int i = 0; i < actual_data.Insect.Count; i++)
        {
            var insect = actual_data.Insect[i];

            ConvertInsectAndSkillLevelToTotalEXP(insect);
        }
    }

    public void ConvertInsectAndSkillLevelToTotalEXP(InsectCollected insect)
    {
            if (insect.level < 1)
                insect.level = 1;

            if (insect.skillLevel < 1)
                insect.skillLevel = 1;

            insect.EXPTotal = LevelFractionToEXP(insect.level, Constants.GetTotalInsectExpStartOfLevel((int)insect.level), Constants.GetTotalInsectExpEndOfLevel((int)insect.level));

            SkillGroupData skillData = UnitSettingsDatabase.instance.GetSkillGroupByInsectID(insect.id);
            
            // Insects without a skill group keep their existing skillEXPTotal.
            if (skillData != null)
            {
                insect.skillEXPTotal = LevelFractionToEXP(insect.skillLevel, skillData.GetTotalSkillExpStartOfLevel((int)insect.skillLevel), skillData.GetTotalSkillExpEndOfLevel((int)insect.skillLevel));
            }
    }
    

    /// <summary>
    /// Callers pass the experience bounds of the level's integer part, and the fractional part
    /// interpolates between them: Level 3.25 with bounds 100 and 200 gives 100 + round(0.25 × 100)
    /// = 125.
    /// </summary>
    public static int LevelFractionToEXP(double Level, int levelStartXPTotal, int levelEndXPTotal)
    {
        int level = (int)Level;
        double levelFraction = Level - level;

        double start = levelStartXPTotal;
        double end = levelEndXPTotal;

        return (int)start + (int)System.Math.Round(levelFraction * (end - start));
    }
}
