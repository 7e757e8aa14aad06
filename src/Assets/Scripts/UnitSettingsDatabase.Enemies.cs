/// <summary>
/// Per-insect settings record. It holds coin rewards per size and score-bonus percentages for the
/// insect's skill at level 1 and at max level. It also provides names and descriptions looked up in
/// the Insects sheet by id. Coin values come from the three size fields, while point values come
/// from a fixed table indexed by rarity and size.
/// </summary>
[System.Serializable]
public class EnemyData
{
	public string id;
	public InsectType insectType;
	public int dispIx;
	public int	rarity;
	/// <summary>
	/// GetEnemies with a specific insect type returns only enabled entries; asking for Unknown
	/// returns disabled ones too.
	/// </summary>
	public bool enabled;
	
	public int smallCoinVal;
	public int normalCoinVal;
	public int largeCoinVal;

	[UnityEngine.Tooltip("What bonus score % should this insect give the player when its skill is equipped? (level 1)")]
	public float pScoreMod1;

	[UnityEngine.Tooltip("What bonus score % should this insect give the player when its skill is equipped? (at MAX level)")]
	public float pScoreModMax;
	
	
	public EnemyData()
	{
		
	}
	
	
	public int GetPlayerKillCoinValue(InsectSizes size)
	{
		switch(size)
		{
		case InsectSizes.Small: {
			return smallCoinVal;
		}
		case InsectSizes.Normal: {
			return normalCoinVal;
		}
		case InsectSizes.Large: {
			return largeCoinVal;
		}
		// Any size other than Small, Normal or Large earns the normal coin value.
		default:
			{
				return normalCoinVal;
			}
		}
	}
	

	public float GetPlayerKillPointValue(InsectSizes size)
	{
		// The stored integer is cast to InsectRarity, and a value matching no case gives 0 points.
		// Within each rarity, any size that is not Small or Normal takes the largest value; for
		// example, Rare with Large gives 2000.
		switch((InsectRarity)rarity)
		{
		    case InsectRarity.Common: 
		    {
                 if( size == InsectSizes.Small ) return 25;
                 else if( size == InsectSizes.Normal ) return 50;
                 else return 100;
		    }
		    case InsectRarity.Normal:
		    {
                 if( size == InsectSizes.Small ) return 75;
                 else if( size == InsectSizes.Normal ) return 150;
                 else return 300;
		    }
		    case InsectRarity.Rare:
		    {
                 if( size == InsectSizes.Small ) return 500;
                 else if( size == InsectSizes.Normal ) return 1000;
                 else return 2000;
		    }
		    case InsectRarity.SuperRare:
		    {
                 if( size == InsectSizes.Small ) return 1500;
                 else if( size == InsectSizes.Normal ) return 3000;
                 else return 6000;
		    }
		    case InsectRarity.Ultimate:
		    {
                 if( size == InsectSizes.Small ) return 3000;
                 else if( size == InsectSizes.Normal ) return 6000;
                 else return 9000;
		    }
            default: return 0;
		}
	}
	


	public string InsectTypeLocalized
	{
		get
		{
			return Language.Get( insectType.ToString(), LocalizationSheet.Insects );
		}
	}

	public string LocalizedName
	{
		get
		{
			// Keys are the id with a fixed suffix, so renaming an id also requires new rows in the
			// localization sheet.
			return Language.Get( id + "_name", LocalizationSheet.Insects );
		}
	}
	public string LocalizedDescription
	{
		get
		{
			return Language.Get( id + "_description", LocalizationSheet.Insects );
		}
	}

	public override string ToString ()
	{
		// Disabled entries carry a leading marker so they stand out in logs.
		return (enabled ? string.Empty : "--DISABLED--" ) + "ID: " + id + " type: " +  insectType.ToString() ;
	}		
}
