// What kind of unit an agent is.
public enum AgentType
{
	Unknown,
	Tank,
	Insect
}
