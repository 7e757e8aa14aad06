/*
 * Holds one player's saved profile in a single serializable struct and exposes it through
 * properties and query methods for currencies, stamina, skills, insects, inbox, inventory,
 * highscores, missions and daily login. Most reads go straight to the private struct. Skill and
 * insect queries resolve skill groups through UnitSettingsDatabase and match them to collected
 * insects by insect id. Only the tutorial, tank config and skill-group setters raise the
 * needSavingToServer flag. Credentials load from PlayerPrefs in LoadAuthenticationData, and
 * ClearDataCache or SetupNewGamesparksAccount reset the struct to its defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

using GS = GameSparks.Api.Responses;

/// <summary>
/// Abstract base whose state lives almost entirely in actual_data; two insect-update methods cast
/// this to PlayerData, so they only work when the runtime object is a PlayerData.
/// </summary>
public abstract class PlayerDataBase
{
    public Action OnDataReceivedFromServer;
    public string _gamesparksUsername;
    public string _gamesparksPassword;
    public string _nickName;
    /// <summary>
    /// Every gameplay value read or written by this class lives here; replacing the struct (as
    /// ClearDataCache does) resets all of them at once.
    /// </summary>
    protected PlayerDataStruct actual_data;
    /// <summary>
    /// Set to true only by the DoneTutorial, TankConfig and three skill-group setters; currency,
    /// stamina and inventory changes leave it untouched.
    /// </summary>
    protected bool needSavingToServer = false;
    
    [System.Serializable]
    protected struct PlayerDataStruct
    {
        public string LastDayLogin;
        public string TankConfig;
        public string AttackSkill;
        public string DefenseSkill;
        public string UtilitySkill;
        public string[] CurrentTankSkins;
        public string[] OwnedTankSkins;
        public string Emblem;
        public string[] EmblemList;
        public int Coins;
        public int PremiumCurrency;
        public double Level;
        public int Stamina;
        public long staminaStartRestoringTime;
        public bool DoneTutorial;
        public List<MissionResults> MissionResults;
        public List<PersonalHighscore> PersonalHighscores;
        public List<RuntimeItem> Inbox;
        public Dictionary<string, long> Inventory;
        public List<InsectCollected> Insect;
        public PlayerLoginBonusData LoginBonus;
        /// <summary>
        /// Marked NonSerialized so serializers that honor the attribute skip it; it only changes
        /// through the private Exp setter.
        /// </summary>
        [System.NonSerialized]
        public int EXPTotal;
    }

    
    public string GamesparksUsername 
    {
        get { return _gamesparksUsername; }
    }
    
    public string GamesparksPassword 
    {
        get { return _gamesparksPassword; }
    }

    public string NickName 
    {
        get { return _nickName; }
        private set { _nickName = value; } 
    }

    public bool HaveGamesparksAccount {
        // True only when both username and password are non-empty; CheckNewDay uses this to decide
        // whether to track login dates.
        get { return !string.IsNullOrEmpty(GamesparksUsername) && !string.IsNullOrEmpty(GamesparksPassword); }
    }

    /// <summary>
    /// Builds a new array with each insect's GetClone result, so callers get their own array rather
    /// than the stored list.
    /// </summary>
    public InsectCollected[] GetCloneOfInsectCollectionData()
    {
        InsectCollected[] arr = new InsectCollected[actual_data.Insect.Count];
        for (int i = 0; i < actual_data.Insect.Count; i++)
            arr[i] = actual_data.Insect[i].GetClone();
        return arr;
    }

    public int Stamina
    {
        get
        {
            return actual_data.Stamina;
        }
        // Logs every change and writes the value as given; callers such as SubtractStamina or
        // UpdateSpecificEnergy apply any bounds themselves.
        set
        {
            Debug.Log(string.Format("Change stamina from {0} to {1}", actual_data.Stamina, value));
            actual_data.Stamina = value;
        }
    }

    public long StaminaStartRestoringTime
    {
        get
        {
            return actual_data.staminaStartRestoringTime;
        }
        set
        {
            actual_data.staminaStartRestoringTime = value;
        }
    }

    public int Level
    {
        // The stored level is a double holding the level from Constants.GetLevelFromExp plus a
        // progress term; the int cast truncates, so any fractional part is dropped here.
        get { return (int)actual_data.Level; }
    }

    public int Exp
    {
        get { return actual_data.EXPTotal; }
        // Writing total EXP recomputes Level in the same step, keeping the two fields in
        // agreement.
        private set
        {
            actual_data.EXPTotal = value;
            actual_data.Level = Constants.GetLevelFromExp(actual_data.EXPTotal) + Constants.GetPercentProgressToNextLevel(actual_data.EXPTotal);
        }
    }

    public int Coins
    {
        get { return actual_data.Coins; }
        set { actual_data.Coins = value; }
    }

    public int PremiumCurrency
    {
        get { return actual_data.PremiumCurrency; }
        set { actual_data.PremiumCurrency = value; }
    }

    public bool DoneTutorial
    {
        get { return actual_data.DoneTutorial; }
        set { actual_data.DoneTutorial = value; needSavingToServer = true; }
    }

    public string[] EmblemList
    {
        get { return actual_data.EmblemList; }
    }

    public string Emblem
    {
        get
        {
            // When no emblem is stored, the first owned emblem becomes the current one and is
            // written back into the struct. An empty list leaves Emblem empty.
            if (string.IsNullOrEmpty(actual_data.Emblem) && actual_data.EmblemList.Length > 0)
            {
                actual_data.Emblem = actual_data.EmblemList[0];
            }
            return actual_data.Emblem;
        }
        set
        {
            // Values not found in EmblemList are ignored silently, so Emblem can only hold an
            // owned emblem or the lazily chosen default.
            if (EmblemList.Contains(value))
            {
                actual_data.Emblem = value;
            }
        }
    }

    public string TankConfig
    {
        get
        {
            // An empty stored config reads as "Tank_Type10", but that default is not written back
            // into the struct.
            return string.IsNullOrEmpty(actual_data.TankConfig)? "Tank_Type10" : actual_data.TankConfig;
        }

        set
        {
            actual_data.TankConfig = value;
            needSavingToServer = true;
        }
    }

    public string AttackSkillGrp
    {
        get
        {
            return actual_data.AttackSkill;
        }
        set
        {
            actual_data.AttackSkill = value;
            needSavingToServer = true;
        }
    }

    public string DefenseSkillGrp
    {
        get
        {
            return actual_data.DefenseSkill;
        }
        set
        {
            actual_data.DefenseSkill = value;
            needSavingToServer = true;
        }
    }

    public string UtilitySkillGrp
    {
        get
        {
            return actual_data.UtilitySkill;
        }
        set
        {
            actual_data.UtilitySkill = value;
            needSavingToServer = true;
        }
    }

    public SkillData GetAttackSkill()
    {
        return GetRightSkillLevel(AttackSkillGrp);
    }

    public SkillData GetDefenseSkill()
    {
        return GetRightSkillLevel(DefenseSkillGrp);
    }

    public SkillData GetUtilitySkill()
    {
        return GetRightSkillLevel(UtilitySkillGrp);
    }

    /// <summary>
    /// Picks the attack group for offensive or any other category, and the defense or utility group
    /// for those two. It then returns the score bonus of the collected insect linked to that group,
    /// or 0 when the group is unknown or the insect is not collected.
    /// </summary>
    public float GetEquippedSkillScoreBonus(SkillCategoryType skillCategory)
    {
        string aSkill = AttackSkillGrp;
        if(skillCategory == SkillCategoryType.defensive)
        {
            aSkill = DefenseSkillGrp;
        }else if(skillCategory == SkillCategoryType.utility)
        {
            aSkill = UtilitySkillGrp;
        }
        SkillGroupData aSkillGroup = UnitSettingsDatabase.instance.GetSkillGroup(aSkill);
        if (aSkillGroup != null)
        {
            for (int i = 0; i < actual_data.Insect.Count; i++)
            {
                if (actual_data.Insect[i].id == aSkillGroup.insectID)
                    return actual_data.Insect[i].GetScoreBonus();
            }
        }
        return 0f;
    }

    public float GetAllEquippedSkillsScoreBonus()
    {
        float total = 0;
        total += GetEquippedSkillScoreBonus(SkillCategoryType.offensive);
        total += GetEquippedSkillScoreBonus(SkillCategoryType.defensive);
        total += GetEquippedSkillScoreBonus(SkillCategoryType.utility);

        return total;
    }

    /// <summary>
    /// Looks up the "DART" inventory entry; a missing inventory or missing key both give 0.
    /// </summary>
    public long GetDartCount()
    {
        Dictionary<string, long> dict = actual_data.Inventory;
        if (dict == null)
            return 0;

        if (dict.ContainsKey("DART"))
        {
            return dict["DART"];
        }

        return 0;
    }

    public long GetContinueTicketCount()
    {
        Dictionary<string, long> dict = actual_data.Inventory;
        if (dict == null)
            return 0;

        if (dict.ContainsKey("CONTINUE"))
        {
            return dict["CONTINUE"];
        }

        return 0;
    }

    protected List<MissionResults> MissionResults
    {
        get { return actual_data.MissionResults; }
        private set { actual_data.MissionResults = value; }
    }

    public PlayerLoginBonusData GetPlayerLoginBonusData()
    {	
		return actual_data.LoginBonus;
	}

    /// <summary>
    /// Reads username, password and nickname together, but only when the username key exists.
    /// Because ClearDataCache deletes just that key, a stored password and nickname are not
    /// reloaded afterwards.
    /// </summary>
    protected void LoadAuthenticationData()
    {
        //if there is no saved username key at all, that means this is the first time launching this game
        //in that case, don't load anything
        if (PlayerPrefs.HasKey("gamesparksUserName"))
        {
             _gamesparksUsername = PlayerPrefs.GetString("gamesparksUserName");
             _gamesparksPassword = PlayerPrefs.GetString("gamesparksPassword");
             _nickName = PlayerPrefs.GetString("nickname");
        }
    }

    public void OnPlayerDidTutorial()
    {
        DoneTutorial = true;
    }

    public bool HasCapturedInsect(string insectID)
    {
        return actual_data.Insect.Any(insect => insect.id == insectID);
    }

    /// <summary>
    /// The skill can grow while the insect's skill level is below the group's levelsCount; for
    /// example, skill level 2 with levelsCount 5 returns true, and level 5 returns false.
    /// </summary>
    public bool CanInsectSkillLevelUp(string insectID)
    {
        if (!HasCapturedInsect(insectID))
        {
            return false;
        }

        int levelsCount = UnitSettingsDatabase.instance.GetSkillGroupByInsectID(insectID).levelsCount;
        double level = GetSkillLevelByInsectID(insectID);

        return level < levelsCount;
    }

    public bool CanInsectLevelUp(string insectID)
    {
        if (!HasCapturedInsect(insectID))
        {
            return false;
        }

        double level = GetInsectLevel(insectID);

        return (level < Constants.maxInsectLevel);
    }

    public int CapturedInsectCount()
    {
        return actual_data.Insect.Count;
    }

    public int GetInsectExpTotal(string insectID)
    {
        for (int i = 0; i < actual_data.Insect.Count; i++)
        {
            if (actual_data.Insect[i].id == insectID)
                return actual_data.Insect[i].EXPTotal;
        }
        return 0;
    }

    public float GetSkillExpByGroupID(string groupID)
    {
        SkillGroupData sg = UnitSettingsDatabase.instance.GetSkillGroup(groupID);
        if(sg != null)
        {
            return GetSkillExpByInsectID(sg.insectID);
        }
        return 0f;
    }

    public float GetSkillExpByInsectID(string insectID)
    {
        for (int i = 0; i < actual_data.Insect.Count; i++)
        {
            if (actual_data.Insect[i].id == insectID)
                return actual_data.Insect[i].skillEXPTotal;
        }

        return 0f;
    }

    public double GetInsectLevel(string insectID)
    {
        for (int i = 0; i < actual_data.Insect.Count; i++)
        {
            if (actual_data.Insect[i].id == insectID)
                return actual_data.Insect[i].level;
        }

        return 0d;
    }

    public SkillData GetRightSkillLevel(string groupid)
    {
        SkillGroupData skillGroup = UnitSettingsDatabase.instance.GetSkillGroup(groupid);
        return GetRightSkillLevel(skillGroup);
    }

    /// <summary>
    /// Uses the collected insect's skill level, truncated to int, as the level to fetch from the
    /// database. Returns null when the group is null or its insect has not been collected.
    /// </summary>
    public SkillData GetRightSkillLevel(SkillGroupData skillGroup)
    {
        if (skillGroup == null)
            return null;
        for (int i = 0; i < actual_data.Insect.Count; i++)
        {
            if (actual_data.Insect[i].id == skillGroup.insectID)
                return UnitSettingsDatabase.instance.GetSkill(skillGroup.id, (int)actual_data.Insect[i].skillLevel);
        }

        return null;
    }

    public double GetSkillLevelByGroupID(string groupID)
    {
        SkillGroupData sg = UnitSettingsDatabase.instance.GetSkillGroup(groupID);
        if (sg != null)
        {
            return GetSkillLevelByInsectID(sg.insectID);
        }
        return 0d;
    }

    public double GetSkillLevelByInsectID(string insectID)
    {
        for (int i = 0; i < actual_data.Insect.Count; i++)
        {
            if (actual_data.Insect[i].id == insectID)
                return actual_data.Insect[i].skillLevel;
        }

        return 0d;
    }

    /// <summary>
    /// Appends a new insect first so FindIndex always finds it, then overwrites the entry at that
    /// index; for a new insect this writes the same object back. Afterwards the PlayerData
    /// conversion recomputes totals from the new data.
    /// </summary>
    public void UpdateInsectData(InsectCollected newInsectData)
    {
        if (!HasCapturedInsect(newInsectData.id))
        {
            actual_data.Insect.Add(newInsectData);
        }

        int insectIndex = actual_data.Insect.FindIndex(insect => insect.id == newInsectData.id);
        actual_data.Insect[insectIndex] = newInsectData;

        ((PlayerData)this).ConvertInsectAndSkillLevelToTotalEXP(newInsectData);
    }

    /**
       * Method to be called after a Login or a CreateAccount 
       * It updates the player data according the insect list from a server response
       * Supposely InsectData would have the most up to date and accurate data
       * */
    public void UpdateInsectList(List<InsectCollected> insectList)
    {
        // Replaces the whole list with the given one (no merge), so insects absent from the
        // response are dropped before the EXP conversion runs.
        actual_data.Insect = insectList;
        ((PlayerData)this).ConvertInsectsAndSkillLevelToTotalEXP();
    }

    /// <summary>
    /// Returns the first entry matching both area and difficulty, or null when none matches.
    /// </summary>
    public PersonalHighscore GetHighscoreForAreaAndDifficulty(int areaIx, DifficultyLevel difficulty)
    {
        PersonalHighscore result = null;
        for (int i = 0; i < actual_data.PersonalHighscores.Count; i++)
        {
            PersonalHighscore hs = actual_data.PersonalHighscores[i];
            if (hs.mapAreaIx == areaIx && hs.difficulty == (int)difficulty)
            {
                return hs;
            }
        }
        return result;
    }

    /// <summary>
    /// GetHighscores returns a list indexed according to the DifficultyLevel enum, so values[0] is for Easy difficulty, etc.
    /// </summary>
    public PersonalHighscore[] GetHighscores(int areaIx)
    {
        // Slots for difficulties with no record stay null; entries with an out-of-range difficulty
        // are skipped, and a later duplicate for the same difficulty overwrites an earlier one.
        PersonalHighscore[] result = new PersonalHighscore[Constants.difficultyLevels];
        for (int i = 0; i < actual_data.PersonalHighscores.Count; i++)
        {
            PersonalHighscore hs = actual_data.PersonalHighscores[i];
            if (hs.mapAreaIx == areaIx && hs.difficulty >= 0 && hs.difficulty < Constants.difficultyLevels)
            {
                result[hs.difficulty] = hs;
            }
        }
        return result;
    }

    /// <summary>
    /// Easy is unlocked whenever highscore data exists. Any higher difficulty needs every lower
    /// difficulty in the same area to reach starsToUnlockDifficulty stars. With a threshold of 3
    /// and stars [3, 1] for Easy and the next level, the level after those two stays locked.
    /// </summary>
    public bool IsDifficultyUnlocked(int areaIx, DifficultyLevel difficulty)
    {
        if (actual_data.PersonalHighscores == null)
        {
            return false;
        }
        if (difficulty == DifficultyLevel.Easy)
        {
            return true;
        }
        // Difficulties with no record keep 0 stars, which counts as not reaching the threshold.
        int[] stars = new int[Constants.difficultyLevels];
        for (int i = 0; i < actual_data.PersonalHighscores.Count; i++)
        {
            if (actual_data.PersonalHighscores[i].mapAreaIx == areaIx)
            {
                stars[actual_data.PersonalHighscores[i].difficulty] = actual_data.PersonalHighscores[i].stars;
            }
        }

        for (int i = 0; i < (int)difficulty; i++)
        {
            if (stars[i] < Constants.starsToUnlockDifficulty)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the first difficulty whose stars fall short of the threshold, which is the hardest
    /// one the player may attempt. With a threshold of 3 and stars [3, 2, 0, ...] it returns index
    /// 1. If every difficulty reaches the threshold it returns Hell.
    /// </summary>
    public DifficultyLevel GetMaxDifficultyUnlocked(int areaIx)
    {
        if (actual_data.PersonalHighscores == null)
        {
            return DifficultyLevel.Easy;
        }
        int[] stars = new int[Constants.difficultyLevels];
        for (int i = 0; i < actual_data.PersonalHighscores.Count; i++)
        {
            if (actual_data.PersonalHighscores[i].mapAreaIx == areaIx)
            {
                // Out-of-range difficulty values are logged and left out instead of being used as
                // an array index.
                if (actual_data.PersonalHighscores[i].difficulty < 0 || actual_data.PersonalHighscores[i].difficulty >= Constants.difficultyLevels)
                {
                    Debug.LogError("Bad data in personal highscores table. PersonalHighscores[" + i + "].difficulty = " + actual_data.PersonalHighscores[i].difficulty);
                }
                else
                {
                    stars[actual_data.PersonalHighscores[i].difficulty] = actual_data.PersonalHighscores[i].stars;
                }
            }
        }
        for (int i = 0; i < Constants.difficultyLevels; i++)
        {
            if (stars[i] < Constants.starsToUnlockDifficulty)
            {
                return (DifficultyLevel)i;
            }
        }
        return DifficultyLevel.Hell;
    }
    

    /// <summary>
    /// A continue ticket is enough on its own. Otherwise the player qualifies when premium currency
    /// covers the CONTINUE good's Currency2Cost, with a null cost counting as 0.
    /// OnPlayerUsedContinue spends in the same order.
    /// </summary>
    public bool CanUseContinue()
    {
        if (GetContinueTicketCount() > 0)
        {
            return true;
        }
        
            GS.ListVirtualGoodsResponse._VirtualGood goodItem = VirtualGoodDatabase.instance.GetVirtualGood("CONTINUE");
            if (goodItem != null)
            {
                if (actual_data.PremiumCurrency >= goodItem.Currency2Cost.GetValueOrDefault())
                {
                    return true;
                }
            }


        return false;
    }

    public void OnPlayerUsedContinue()
    {
        if (GetContinueTicketCount() > 0)
        {
            // Spends a ticket before any currency, matching the order CanUseContinue checks in.
            actual_data.Inventory["CONTINUE"]--;
        }
        else
        {
            GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood goodItem = VirtualGoodDatabase.instance.GetVirtualGood("CONTINUE");
            if (goodItem != null)
            {
                // The cost is cast to int before subtracting; if the good cannot be found, nothing
                // is charged.
                actual_data.PremiumCurrency -= (int)goodItem.Currency2Cost.GetValueOrDefault();
            }
        }
    }

    public void GrantTankSkin(TankSkinData item)
    {
    }

    public void UpdateNickName(string nick)
    {
        if (!string.IsNullOrEmpty(nick))
        {
            NickName = nick;
        }
    }

    /// <summary>
    /// Only positive amounts change the value; zero or negative input returns without touching
    /// stamina, and the coin and premium helpers below follow the same rule.
    /// </summary>
    public void SubtractStamina(int val)
    {
        if (val <= 0) return;

        Stamina -= val;
    }

    public void AddStamina(int val)
    {
        if (val <= 0) return;

        Stamina += val;
    }

    public void UpdateStamina()
    {
        UpdateSpecificEnergy(ref actual_data.Stamina, Constants.maxStamina, ref actual_data.staminaStartRestoringTime, Constants.staminaRestoreTime);
    }

    /// <summary>
    /// Adds one unit per full restore interval since the start time, up to the missing amount, and
    /// moves the start time forward by exactly the intervals used. Example: max 10, energy 7,
    /// interval 300, elapsed 950 gives floor(950/300)=3, clamped to 3 missing, so energy becomes 10
    /// and start advances 900. With only 2 missing the start advances 600. Returns true only when
    /// energy was added.
    /// </summary>
    bool UpdateSpecificEnergy(ref int specificEnergy,int maxSpecificEnergy,ref long specificEnergyStartRestoringTime,int timeToIncreaseEnergy)
    {
        if (specificEnergy < maxSpecificEnergy)
        {
            // The elapsed span is in the same units ToUnixTime returns, and it is compared
            // directly against timeToIncreaseEnergy.
            float energyRestoreTimeSpan = UnixTimeConverter.ToUnixTime(DateTime.UtcNow) - specificEnergyStartRestoringTime;
            if (energyRestoreTimeSpan >= timeToIncreaseEnergy)
            {
                int energyMissing = Mathf.Max(0, maxSpecificEnergy - specificEnergy);
                int energyToAdd = Mathf.Clamp(Mathf.FloorToInt(energyRestoreTimeSpan / timeToIncreaseEnergy), 0, energyMissing);
                // Advancing by whole intervals keeps the leftover time, so partial progress toward
                // the next unit is not lost between calls.
                specificEnergyStartRestoringTime = specificEnergyStartRestoringTime + energyToAdd * timeToIncreaseEnergy;
                specificEnergy = specificEnergy + energyToAdd;
                return true;
            }
        }
        return false;
    }

    public void SubtractCoins(int val)
    {
        if (val <= 0) return;

        Coins -= val;
    }

    public void AddCoins(int val)
    {
        if (val <= 0) return;

        Coins += val;
    }

    public void SubtractPremiumCurrency(int val)
    {
        if (val <= 0) return;

        PremiumCurrency -= val;
    }

    public void AddPremiumCurrency(int val)
    {
        if (val <= 0) return;

        PremiumCurrency += val;
    }

    public List<RuntimeItem> GetInbox()
    {
        return actual_data.Inbox;
    }

    /// <summary>
    /// Acts on the first inbox item with the given id and removes it once its amount falls to zero
    /// or below; an unknown id changes nothing.
    /// </summary>
    public void ReducePresentQuantity(int id, int quantity)
    {
        RuntimeItem gift = actual_data.Inbox.FirstOrDefault(present => (present.id == id));
        if (gift != null)
        {
            Debug.Log("ReducePresentQuantity " + gift.amount+", "+ quantity + ", " + gift.giftCode);
            gift.amount -= quantity;
            if (gift.amount <= 0)
            {
                actual_data.Inbox.Remove(gift);
            }
        }
    }

    /// <summary>
    /// Drops, in place on the caller's list, every present whose giftCode has no matching virtual
    /// good, then stores that same list as the inbox.
    /// </summary>
    public void SetInbox(List<RuntimeItem> updatedInbox)
    {
        //check inbox with VirtualGoodDatabase
        updatedInbox.RemoveAll((present => VirtualGoodDatabase.instance.GetVirtualGood(present.giftCode) == null));
        actual_data.Inbox = updatedInbox;
    }

    public Dictionary<string, long> GetInventory()
    {
        return actual_data.Inventory;
    }

    /// <summary>
    /// Replacing the struct returns every field to its default: null lists and dictionaries, zero
    /// numbers, and false flags. Only the cache and username keys are deleted from PlayerPrefs, and
    /// only the username field is cleared in memory.
    /// </summary>
    public virtual void ClearDataCache()
    {
        Debug.LogWarning("PlayerDataBase.ClearDataCache() called. Deleting all player data including credentials");
        actual_data = new PlayerDataStruct();
        PlayerPrefs.DeleteKey("cachedat");
        PlayerPrefs.DeleteKey("gamesparksUserName");
        _gamesparksUsername = string.Empty;
    }

    /// <summary>
    /// Resets player data and the cache key, then holds the new credentials in memory only; nothing
    /// here writes them to PlayerPrefs.
    /// </summary>
    public virtual void SetupNewGamesparksAccount(string gsUserName, string gsPassword, string nickname)
    {
        Debug.LogWarning("PlayerDataBase.SetupNewGamesparksAccount() called. Deleting all player data including credentials first");
        actual_data = new PlayerDataStruct(); 
        PlayerPrefs.DeleteKey("cachedat"); 
        _gamesparksUsername = gsUserName;
        _gamesparksPassword = gsPassword;
        _nickName = nickname;
    }

    /// <summary>
    /// Returns the propertyProgress array of the first mission result with this id, or null for an
    /// empty id, no results, or no match.
    /// </summary>
    public int[] GetMissionPropertyProgress(string id)
    {
        if (string.IsNullOrEmpty(id) || MissionResults == null)
        {
            return null;
        }
        for (int i = 0; i < MissionResults.Count; i++)
        {
            if (MissionResults[i].id == id)
            {
                return MissionResults[i].propertyProgress;
            }
        }
        return null;
    }

    public bool HaveCompletedMission(string missionID)
    {
        if (MissionResults == null || MissionResults.Count <= 0)
            return false;

        foreach (MissionResults mission in MissionResults)
        {
            // A result counts only when its id matches and isClear is set; an uncleared result
            // with the same id is passed over.
            if (mission.id == missionID && mission.isClear)
            {
                return true;
            }
        }
        return false;
    }

    public bool HaveCompletedMission(MissionConfigData mission)
    {
        return HaveCompletedMission(mission.id);
    }

    /// <summary>
    /// Finds the first mission chain, across all groups, that contains this mission, then walks
    /// that chain from its start. It returns true when it reaches the mission with every earlier
    /// mission completed, and false when an earlier one is incomplete or the mission is in no
    /// chain. For chain [A, B, C], asking about C needs A and B cleared.
    /// </summary>
    public bool HaveCompletedMissionPrereq(MissionConfigData mission)
    {
        bool group_found = false;
        MissionGroupingData group = null;
        int i = 0;
        for (int g = 0; g < MissionsDatabase.instance.groups.Length; g++)
        {
            // i is reset for each group and left pointing at the matching chain when the loops
            // break, so the check below reads group.missionChains[i].
            group = MissionsDatabase.instance.groups[g]; i = 0;
            for (; i < group.missionChains.Length; i++)
            {
                MissionGroupingData.MissionGroupChainData chain = group.missionChains[i];
                for (int j = 0; j < chain.mission.Length && !group_found; j++)
                {
                    if (chain.mission[j] == mission.id)
                    {
                        group_found = true;
                    }
                }
                if (group_found)
                {
                    break;
                }
            }

            if (group_found)
            {
                break;
            }
        }

        if (group_found)
        {
            for (int k = 0; k < group.missionChains[i].mission.Length; k++)
            {
                if (group.missionChains[i].mission[k] == mission.id)
                {
                    return true;
                }
                if (!HaveCompletedMission(group.missionChains[i].mission[k]))
                {
                    return false; // not completed prerequisite
                }
            }
        }
        return false;
    }

    public bool HaveCompletedAnyMissions()
    {
        if (MissionResults == null || MissionResults.Count <= 0)
            return false;

        foreach (MissionResults mission in MissionResults)
        {
            if (mission.isClear)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when the server date is a later calendar day than the stored login date and
    /// records the new date. The same day or an earlier day returns false. Without an account it
    /// returns true and stores nothing.
    /// </summary>
    public bool CheckNewDay(System.DateTime serverDateTime)
    {
        if (!HaveGamesparksAccount)
        {
            return true;
        }

        string lastDayLogin = actual_data.LastDayLogin;
        string _currentDateTime = serverDateTime.ToString("yyyy-MM-dd");

        // The first check ever stores today's date and counts as a new day.
        if (string.IsNullOrEmpty(lastDayLogin))
        {
            actual_data.LastDayLogin = _currentDateTime;
            return true;
        }

        //PARSE DateTime 
        string dateFormat = "yyyy-MM-dd";
        // Both sides are reduced to "yyyy-MM-dd" before comparing, so the time of day is ignored;
        // 2 a.m. on the next day already counts as new.
        DateTime lastLoginDate = DateTime.ParseExact(lastDayLogin, dateFormat, null);
        DateTime currentLoginDate = DateTime.ParseExact(_currentDateTime, dateFormat, null);

        if (DateTime.Compare(lastLoginDate, currentLoginDate) < 0) { 
            actual_data.LastDayLogin = _currentDateTime;
            return true;
        }
        return false;
    }
}
