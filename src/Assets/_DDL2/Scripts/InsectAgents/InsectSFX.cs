// An insect's sounds.
public enum InsectSFX
{
	Death
}
