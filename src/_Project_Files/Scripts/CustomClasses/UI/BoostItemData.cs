using System;

// One boost the player selected for a stage.
[Serializable]
public class BoostItemData
{
	public BoostType boostType;
	public float boostVal;
	public string shortCode;
}
