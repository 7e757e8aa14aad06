/// <summary>
/// Tank stats record with separate values for graph display, plus a name and description looked up
/// in the MenuUnity sheet by id with "_name" and "_desc".
/// </summary>
[System.Serializable]
public class TankBasicData
{
	public string id;
	
	public string unitName;
	public string prefabName;
	
	public int hp;
	public float weight;
	public float speed;
	public float rotationSpeed;
	public float power;
	
	// to draw in graph
	public float hp_graph;
	public float weight_graph;
	public float speed_graph;
	public float power_graph;
	
	public TankBasicData ()
	{
		
	}

	public override string ToString ()
	{
		return "ID: " + id + " (unitName: " + unitName + ")";
	}
	
	public string GetLocalizedName()
	{
		return Language.Get(id + "_name", LocalizationSheet.MenuUnity );
	}

	public string GetLocalizedDescription()
	{
		return Language.Get(id + "_desc", LocalizationSheet.MenuUnity );
	}
}
