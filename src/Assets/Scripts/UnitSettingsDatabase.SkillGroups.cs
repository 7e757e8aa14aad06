/*
 * One skill group: a sequence of levels whose SkillData entries are found by the group id followed
 * by the zero-based index. Each level's costForNextLevel is the XP needed to pass it, and running
 * sums of these costs give the level boundaries used by the XP methods. The skill and insect
 * references are looked up lazily in UnitSettingsDatabase and then cached without serialization.
 * The database must therefore be initialized before first access, and the cache is not refreshed
 * afterwards.
 */
using UnityEngine;

[System.Serializable]
public class SkillGroupData
{
	public string id;
	[Tooltip("Which insect gives this skill group when captured?")]
	public string insectID;
	public SkillCategoryType skillCategory; 
	public int levelsCount;
	/// <summary>
	/// Cache filled on first read of SkillsReference; NonSerialized keeps it out of JSON and the
	/// inspector.
	/// </summary>
	[System.NonSerialized]
	private SkillData[] _skillsReference;
	
	[System.NonSerialized]
	private EnemyData _insectDataReference;

	public SkillGroupData()
	{
		
	}
	
	/// <summary>
	/// Get Human Readable level from XP passed in
	/// </summary>
	/// <returns>The skill level from XP.</returns>
	public int GetSkillLevelFromEXP( int skillXp )
	{
		// Note that levels are human readable: start at 1
		int levelStartXp = 1;
		// With costs 10, 20 and 30, XP 0 returns 0, XP 1 to 10 returns 1, XP 11 to 30 returns 2,
		// and XP 31 to 60 returns 3. Any higher XP returns levelsCount.
		for( int i=0; i<levelsCount; i++ )
		{
			if( skillXp < levelStartXp ) return i;
			// A missing skill adds no cost, so that level's range collapses into the next one.
			if( SkillsReference[i] == null ) {
				continue; // ignore for now
			}
			levelStartXp += SkillsReference[i].costForNextLevel;
		}
		return levelsCount;
	}
	
	
	public int GetTotalSkillExpStartOfLevel( int level )
	{
		if( level <= 0 ) 
		{
			Debug.LogError("Expected input is human-readable value of 1 or more");
			return 0;
		} else if( level == 1 ) 
		{
			return 0;
		}
		int result = 0;
		// Sums the costs of the levels before this one; with costs 10 and 20, level 2 starts at 10
		// and level 3 at 30.
		for( int i=0; i<levelsCount && i < level-1; i++ )
		{
			if( SkillsReference[i] == null ) {
				continue; // ignore for now
			}
			result += SkillsReference[i].costForNextLevel;
		}
		return result;
	}
	
	public int GetTotalSkillExpEndOfLevel( int level )
	{
		if( level <= 0 ) 
		{
			Debug.LogError("Expected input is human-readable value of 1.0 or more");
			return 0;
		} 
		int result = 0;
		// Includes this level's own cost; with costs 10 and 20, level 1 ends at 10 and level 2 at
		// 30.
		for( int i=0; i<levelsCount && i < level; i++ )
		{
			if( SkillsReference[i] == null ) {
				continue; // ignore for now
			}
			result += SkillsReference[i].costForNextLevel;
		}
		return result;
	}
	
	/// <summary>
	/// Gets the skill percent progress to next level, as a value from 0.0 to 1.0.
	/// </summary>
	/// <returns>The skill progress.</returns>
	/// <param name="totalXp">Total xp.</param>
	public double GetSkillPercentProgressToNextLevel( int totalXp )
	{
		int level = GetSkillLevelFromEXP(totalXp);
		double beginLevel = GetTotalSkillExpStartOfLevel(level);
		double endOfLevel = GetTotalSkillExpEndOfLevel(level);
		// With costs 10 and 20, XP 20 is level 2 spanning 10 to 30, so the rate is (20-10)/(30-10)
		// = 0.5.
		double normalizedRate =  (totalXp - beginLevel)/(endOfLevel-beginLevel);
		return normalizedRate;
	}
	

	public SkillData[] SkillsReference
	{
		get{
			if( _skillsReference == null ){
				// The array length is fixed at levelsCount from the first read.
				_skillsReference = new SkillData[levelsCount];
				for( int i=0; i<levelsCount; i++)
				{
					// Ids are built as the group id plus 0, 1, 2 and so on, matching SkillData.id.
					_skillsReference[i] = UnitSettingsDatabase.instance.GetSkill(id + i.ToString());
				}
			}
			return _skillsReference;
		}
	}
	
	public EnemyData InsectDataReference
	{
		get{
			if( _insectDataReference == null ){
				_insectDataReference = UnitSettingsDatabase.instance.GetEnemy(insectID);
			}
			return _insectDataReference;
		}
	}
	
	public string LocalizedName
	{
		get
		{
			return Language.Get(id + "_name", LocalizationSheet.Skills );
		}
	}
	public string LocalizedDescription
	{
		get
		{
			return Language.Get(id + "_desc", LocalizationSheet.Skills );
		}
	}
	
	public override string ToString ()
	{
		return "ID: " + id + " Type: " + skillCategory.ToString() + " Lvls: " + levelsCount;
	}
}
