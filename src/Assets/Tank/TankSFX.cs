// The tank's own sounds.
public enum TankSFX
{
	Turn180
}
