// The names equal the "boostType" strings of the boost items' property sets (BoostItemDisplay.StringToBoostType).
public enum BoostType
{
	Unknown,
	PointsFlatBoost,
	PointsPercentBoost,
	EXPFlatBoost,
	EXPPercentBoost,
	CoinsFlatBoost,
	CoinsPercentBoost,
	DamageFlatBoost,
	DamagePercentBoost,
	HPFlatBoost,
	HPPercentBoost
}
