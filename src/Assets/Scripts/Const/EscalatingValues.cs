// Indexes of the values that an ad reward returns (CachedStaminaView reads the new stamina at 0).
public enum EscalatingValues
{
	Stamina
}
