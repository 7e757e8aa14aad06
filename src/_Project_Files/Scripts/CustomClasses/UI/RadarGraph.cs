using UnityEngine;

// The garage's radar chart of a tank's power, weight, speed and HP, one value a category.
public class RadarGraph : MonoBehaviour
{
	public float[] categoryValues = new float[4];
}
