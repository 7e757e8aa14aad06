/*
 * Pairs a CHEATS_ENUM value with a label format string; both are public inspector-serialized
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class CHEAT_SLIDER : MonoBehaviour {

public CHEATS_ENUM cheat_to_change;
public string     txt_lbl_format;

}
