/*
 * Keeps a hidden flag that SetHidden writes and IsHidden reads.
 */
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    public void OnClickOpen()
    {
    }

    private bool _hidden;

    public void SetColor (Color c)
    {
    }

    public bool IsHidden ()
    {
        return _hidden;
    }

    public void SetHidden (bool val)
    {
        this._hidden = val;
    }
}
