/*
 * Holds text labels for name, weight, speed, power and armor.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageStatusView : MonoBehaviour
{
	public Text name;
	public Text weight;
	public Text speed;
	public Text power;
	public Text armor;
}
