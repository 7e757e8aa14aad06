// EnemyData.rarity is cast to this, so the numbers are the rarity values in the data.
public enum InsectRarity
{
	Common,
	Normal,
	Rare,
	SuperRare,
	Ultimate
}
