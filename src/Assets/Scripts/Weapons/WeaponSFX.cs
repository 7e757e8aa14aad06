// The sounds a weapon fires with.
public enum WeaponSFX
{
	AttackFire,
	AttackIce,
	AttackLightning,
	AttackMelee,
	AttackProjectile,
	TankMissle,
	TankDart,
	Laser
}
