/*
 * Lazily created singleton holding tanks, skill groups, skills and enemies, both as arrays and as
 * dictionaries keyed by id. Data comes from a JSON resource or a given string through JsonUtility,
 * or from four per-table arrays of JSON strings. Those arrays are also cached base64-encoded in
 * PlayerPrefs under DB-US-1 to DB-US-4, and the cache can be read back later. Each load path
 * rebuilds the dictionaries. The lookup methods read the dictionaries, which stay null until some
 * initialize call runs. IsInitialized checks only the tank dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class UnitSettingsDatabase
{
	public const string data_path = "DB/UnitSettingsDatabase";
	
	private static UnitSettingsDatabase _instance;
	public TankBasicData[] tanks;
	public SkillGroupData[] skillgroups;
	public SkillData[] skills;
	public EnemyData[] enemies;
	
	
	#region Init
	/// <summary>
	/// Private, so the instance property is the only way to create one.
	/// </summary>
	UnitSettingsDatabase()
	{
	}
	public static UnitSettingsDatabase instance 
	{
		get{
			if( _instance == null ){
				_instance = new UnitSettingsDatabase();
			}
			return _instance;
		}
	}
	
	// Section: Dictionaries
	public Dictionary<string, TankBasicData> tanks_dict { get; private set; }
	public Dictionary<string, SkillGroupData> skillgroups_dict { get; private set; }
	public Dictionary<string, SkillData> skills_dict { get; private set; }
	public Dictionary<string, EnemyData> enemies_dict { get; private set; }
	
	public bool IsInitialized()
	{
		return tanks_dict != null;
	}
	
	public bool InitializeFromCache()
	{
		string dat1 = PlayerPrefs.GetString("DB-US-1");
		// Only the tank entry decides whether a cache exists; a failure in any of the four decodes
		// logs all four strings and returns false.
		if(string.IsNullOrEmpty(dat1))
		{
			return false;
		}
		string dat2 = PlayerPrefs.GetString("DB-US-2");
		string dat3 = PlayerPrefs.GetString("DB-US-3");
		string dat4 = PlayerPrefs.GetString("DB-US-4");
		
		try{
			// Passing false avoids writing the cache back while reading it. Tables decoded before
			// a failing step remain replaced.
			InitializeFromGSJsons_Tanks(dat1.LoadFromBase64String<string[]>(), false);
			InitializeFromGSJsons_SkillGroups(dat2.LoadFromBase64String<string[]>(), false);
			InitializeFromGSJsons_Enemies(dat3.LoadFromBase64String<string[]>(), false);
			InitializeFromGSJsons_Skills(dat4.LoadFromBase64String<string[]>(), false);
		}catch{
			Debug.LogError("UnitSettingsDatabase ERROR, dat1: " + dat1 + ", dat2: " + dat2 + ", dat3: " + dat3 + ", dat4: " + dat4);
			return false;
		}
		
		PopulateAllDictionaries();
		return true;
	}
	
	public bool InitializeFromJson( string json = null)
	{
		if( json == null )
		{
			// With no argument, the TextAsset at data_path under Resources is used.
			json = Resources.Load<TextAsset>(data_path).text;
		}
		try{
			// Overwrites fields of this existing object by name, and fields absent from the JSON
			// keep their current values.
			JsonUtility.FromJsonOverwrite(json, this);
		}catch( System.Exception ex )
		{
			Debug.LogError( ex.Message );
			return false;
		}
		
		PopulateAllDictionaries();
		
		return true;
	}
	
	public void InitializeFromGSJsons_Tanks(string[] jsons, bool saveInCache = true)
	{
		if( saveInCache )
		{
			// The raw array is cached before parsing, so what is stored is exactly what was
			// received.
			PlayerPrefs.SetString( "DB-US-1", jsons.SaveToBase64String() );
			PlayerPrefs.Save();
		}
		
		tanks = jsons.Select( p => JsonUtility.FromJson<TankBasicData>(p) ).ToArray();
		
		PopulateTankDictionary();
	}
	
	public void InitializeFromGSJsons_Skills(string[] jsons, bool saveInCache = true)
	{
		if( saveInCache )
		{
			PlayerPrefs.SetString( "DB-US-4", jsons.SaveToBase64String() );
			PlayerPrefs.Save();
		}
		
		// Skill dictionary keys come from SkillData.id, meaning groupID plus level, not from a
		// stored id field.
		skills = jsons.Select( p => JsonUtility.FromJson<SkillData>(p) ).ToArray();
		
		PopulateSkillDictionary();
	}
	
	public void InitializeFromGSJsons_SkillGroups(string[] jsons, bool saveInCache = true)
	{
		if( saveInCache )
		{
			PlayerPrefs.SetString( "DB-US-2", jsons.SaveToBase64String() );
			PlayerPrefs.Save();
		}
		
		skillgroups = jsons.Select( p => JsonUtility.FromJson<SkillGroupData>(p) ).ToArray();
		
		PopulateSkillGroupDictionary();
	}
	
	public void InitializeFromGSJsons_Enemies(string[] jsons, bool saveInCache = true)
	{
		if( saveInCache )
		{
			PlayerPrefs.SetString( "DB-US-3", jsons.SaveToBase64String() );
			PlayerPrefs.Save();
		}
		
		enemies = jsons.Select( p => JsonUtility.FromJson<EnemyData>(p) ).ToArray();
		
		PopulateEnemyDictionary();
	}
	
	void PopulateAllDictionaries()
	{
		PopulateTankDictionary();
		PopulateSkillGroupDictionary();
		PopulateSkillDictionary();
		PopulateEnemyDictionary();
	}
	
	void PopulateTankDictionary()
	{
		// The dictionary object is reused when it exists, so references held elsewhere see the new
		// contents.
		if( tanks_dict != null )
		{
			tanks_dict.Clear();
		}else{
			tanks_dict = new Dictionary<string, TankBasicData>();
		}
		
		try{
			if( tanks != null )
			foreach( TankBasicData d in tanks )
			{
				// Indexer assignment lets a later duplicate id replace an earlier one. An
				// exception, such as from a null id, stops filling and keeps the entries added so
				// far.
				tanks_dict[d.id] = d;
			}
			
		}catch( System.Exception ex )
		{
			Debug.LogWarning("Initialization failed for tanks_dict in UnitSettingsDatabase. Check duplicate keys. " + ex.ToString() );
		}
	}
	void PopulateSkillGroupDictionary()
	{
		if( skillgroups_dict != null )
		{
			skillgroups_dict.Clear();
		}else{
			skillgroups_dict = new Dictionary<string, SkillGroupData>();
		}
		
		try{
			if( skillgroups != null )
			foreach( SkillGroupData d in skillgroups )
			{
				skillgroups_dict[d.id] = d;
			}
			
		}catch( System.Exception ex )
		{
			Debug.LogWarning("Initialization failed for skillgroups_dict in UnitSettingsDatabase. Check duplicate keys. " + ex.ToString() );
		}
	}
	void PopulateSkillDictionary()
	{
		if( skills_dict != null )
		{
			skills_dict.Clear();
		}else{
			skills_dict = new Dictionary<string, SkillData>();
		}
		
		try{
			if( skills != null )
			foreach( SkillData d in skills )
			{
				skills_dict[d.id] = d;
			}
			
		}catch( System.Exception ex )
		{
			Debug.LogWarning("Initialization failed for skills_dict in UnitSettingsDatabase. Check duplicate keys. " + ex.ToString() );
		}
	}
	void PopulateEnemyDictionary()
	{
		if( enemies_dict != null )
		{
			enemies_dict.Clear();
		}else{
			enemies_dict = new Dictionary<string, EnemyData>();
		}
		
		try{
			if( enemies != null )
			foreach( EnemyData d in enemies )
			{
				enemies_dict[d.id] = d;
			}
		}catch( System.Exception ex )
		{
			Debug.LogWarning("Initialization failed for enemies_dict in UnitSettingsDatabase. Check duplicate keys. " + ex.ToString() );
		}
	}
	
	
	#endregion
	
	
	#region Public Functions
	public TankBasicData GetTank( string id )
	{
		if( string.IsNullOrEmpty(id) ) return null;
				
		TankBasicData result = null;
		// TryGetValue leaves result null when the id is absent.
		tanks_dict.TryGetValue(id, out result);
		
		return result;
	}
	
	
	public SkillGroupData GetSkillGroup( string id )
	{
		if( string.IsNullOrEmpty(id) ) return null;
				
		SkillGroupData result = null;
		skillgroups_dict.TryGetValue(id, out result);
		
		return result;
	}
	
	
	public SkillData GetSkill( string id )
	{
		if( string.IsNullOrEmpty(id) ) return null;
				
		SkillData result = null;
		skills_dict.TryGetValue(id, out result);
		return result;
	}
	
	/// <summary>
	/// Gets the skill from grp
	/// </summary>
	/// <returns>The skill.</returns>
	/// <param name="groupId">Group identifier.</param>
	/// <param name="level">The human-readable level. Cannot be zero, will be an error.</param>
	public SkillData GetSkill( string groupId, int level)
	{
		// Level 0 only logs; the lookup still runs with the key suffix "-1".
		if( level <= 0 ) Debug.LogError("level must be a human-readable level (ie: starts from 1)"); 
		
		if( string.IsNullOrEmpty(groupId) ) return null;
				
		SkillData result = null;
		// Human-readable level 1 maps to key groupId + "0".
		skills_dict.TryGetValue(groupId + (level - 1), out result);
		
		
		return result;
	}
	

	/// <summary>
	/// 指定した虫に対応したスキルグループを検索する。
	/// exampleInsectID を insectID にもつスキルグループが複数検索にひっかかる可能性があることに注意。
	/// 成功すれば、最初に線見つけたものを返す。
	/// </summary>
	/// <returns>The skill group by insect I.</returns>
	/// <param name="insectID">Insect I.</param>
	public SkillGroupData GetSkillGroupByInsectID ( string insectID )
	{
		if( string.IsNullOrEmpty(insectID) ) return null;
		// Scans the array in order rather than using a dictionary and returns the first group with
		// that insect.
		for( int i=0; i<skillgroups.Length; i++ )
		{
			if( skillgroups[i].insectID == insectID ){
				return skillgroups[i];
			}
		}
		
		return null;
	}
	
	public SkillData[] GetSkillsByGroup( string groupid )
	{
		if( string.IsNullOrEmpty(groupid) ) return null;
		
		SkillGroupData group = GetSkillGroup(groupid);
		
		// The result has levelsCount slots filled in skills-array order, not sorted by level.
		// Slots stay null when fewer matching skills exist.
		SkillData[] result = new SkillData[group.levelsCount];
		
		for( int i=0, j=0 ; j< skills.Length && i < group.levelsCount; j++ )
		{
			if(skills[j].groupID == groupid)
			{
				result[i] = skills[j];
				i++;
			}
		}
		
		return result;
	}
	
	public EnemyData GetEnemy( string id )
	{
		if( string.IsNullOrEmpty(id) ) return null;
				
		EnemyData result = null;
		enemies_dict.TryGetValue(id, out result);
		return result;
	}
	
	public EnemyData[] GetEnemies( InsectType insectType )
	{
		// Unknown returns the stored array itself, disabled entries included, so changes to it
		// alter the database.
		if( insectType == InsectType.Unknown ) return enemies;
		
		// A first pass counts matches so that the second pass can fill an exactly sized array.
		int count = 0;
		for(int i=0; i<enemies.Length; i++)
		{
			if( enemies[i].insectType == insectType && enemies[i].enabled )
			{
				count++;
			}
		}
		
		EnemyData[] result = new EnemyData[count];
		
		int count2 = 0;
		for(int i=0; i<enemies.Length; i++)
		{
			if( enemies[i].insectType == insectType && enemies[i].enabled )
			{
				result[count2] = enemies[i];
				count2++;
			}
		}
		
		return result;
	}
	
	#endregion
}
