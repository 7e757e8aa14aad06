// What kind of target a targettable is; Unknown asks for every kind.
public enum TargettableType
{
	Unknown,
	Tank,
	NPCHostile,
	NPCPassive,
	Structure
}
