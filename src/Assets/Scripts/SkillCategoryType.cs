/// <summary>
/// The three categories a skill falls in, numbered 0 to 2.
/// </summary>
public enum SkillCategoryType
{
	offensive,
	defensive,
	utility
}
