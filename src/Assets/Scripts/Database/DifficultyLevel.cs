// Easy..Hell are 0..4: high scores and stars are arrays indexed by (int)DifficultyLevel.
public enum DifficultyLevel
{
	Easy = 0,
	Normal = 1,
	Hard = 2,
	Cruel = 3,
	Hell = 4,
	Undefined
}
