/*
 * Marks an object with one CHEATS_ENUM value, kept in a public inspector-serialized field.
 */
using UnityEngine;
using UnityEngine.UI;

public class CHEAT_ENABLER : MonoBehaviour
{
	public CHEATS_ENUM cheat_to_enable;
}
