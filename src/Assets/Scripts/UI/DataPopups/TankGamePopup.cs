/*
 * Base popup: a protected static id counter for subclasses and a default dialog id of -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TankGamePopup : MonoBehaviour
{
    protected static int lastIDGiven = 0;

    public virtual int GetDialogID()
    {
        return -1;
    }
}
