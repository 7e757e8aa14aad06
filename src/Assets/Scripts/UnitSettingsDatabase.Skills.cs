/*
 * One level of a skill, with duration, cooldown and level-up cost. Its id is groupID followed by
 * the zero-based level, which is the key the database dictionary and SkillGroupData use to find
 * it. The owning group is fetched lazily from UnitSettingsDatabase and cached.
 */
using UnityEngine;

[System.Serializable]
public class SkillData
{
	[System.NonSerialized]
	private string _id;
	public string groupID;
	public int level;
	private SkillGroupData _group;
	
	[Tooltip("After use, how many seconds does the effect last?")]
	public float duration;
	
	[Tooltip("After use, how many seconds until this skill can be used again? This value should be greater than duration.")]
	public float cooldown;
	
	[Tooltip("how many insects do you have to get before unlocking the next level?")]
	public int costForNextLevel;
	
	public SkillData()
	{
	}
	
	public string id
	{
		get{
			if(_id == null)
			{
				// For example, groupID "g" at level 2 gives "g2"; the result is cached, so later
				// edits to groupID or level are not reflected.
				_id = groupID + level;
			}
			return _id;
		}
	}

	public int GetHumanReadableLevel()
	{
		return level + 1;
	}
	
	public SkillGroupData group
	{
		get{
			if(_group == null)
			{
				_group = UnitSettingsDatabase.instance.GetSkillGroup(groupID);
			}
			return _group;
		}
	}
	
	public string effectPrefab
	{
		get{
			return id;
		}
	}
	
	public override string ToString ()
	{
		return "ID: " + id;
	}
	
	public string GetLocalizedSkillDetail()
	{
		string fmtString = Language.Get("SkillDetailFormat", LocalizationSheet.MenuUnity);
		// The format string receives the group name, cooldown, duration and description in that
		// order.
		return string.Format( fmtString, group.LocalizedName, cooldown, duration, group.LocalizedDescription );
	}
}
