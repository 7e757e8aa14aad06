/*
 * Holds one collected insect's id, level and skill level for saving, plus EXP totals that are not
 * serialized. GetScoreBonus turns the level into a score modifier using the enemy data with the
 * same id, and GetClone copies all five fields, including the unserialized totals.
 */
using System;
using UnityEngine;

[System.Serializable]
public class InsectCollected
{
    public string id;
    public double level;
    public double skillLevel;
    [NonSerialized]
    public int EXPTotal;
    [NonSerialized]
    public int skillEXPTotal;

    public float GetScoreBonus()
    {
        // The double level is cut to a whole number, so 4.9 counts as 4; Mathf.Lerp clamps t, so
        // levels above the maximum give pScoreModMax.
        int level = (int)this.level;
        float t = ((float)level) / Constants.maxInsectLevel;

        EnemyData data = UnitSettingsDatabase.instance.GetEnemy(this.id);
        if (data != null)
        {
            // Keeps three decimals by flooring: a lerp result of 1.23456 becomes 1234.56, then
            // 1234, then 1.234.
            return Mathf.FloorToInt(Mathf.Lerp(data.pScoreMod1, data.pScoreModMax, t)*1000)/1000.0f;
        }

        return 0;
    }

    public InsectCollected GetClone()
    {
        return new InsectCollected() 
        { 
            id = this.id, 
            level = this.level, 
            skillLevel = this.skillLevel,
            EXPTotal = this.EXPTotal,
            skillEXPTotal = this.skillEXPTotal
        };
    }
}
