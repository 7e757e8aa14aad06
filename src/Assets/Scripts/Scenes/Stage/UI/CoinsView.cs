/*
 * Shows the stage's coin count, or empty text while no Stage exists; _lastseen starts at -1 to
 * force the first write, then limits text updates to changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsView : MonoBehaviour
{
    [SerializeField]
    private Text txt;

    private int _lastseen = -1;


    void Update()
    {
        if (Stage.instance == null)
        {
            if (txt.text != string.Empty)
            {
                txt.text = string.Empty;
            }
            return;
        }

        int val = Stage.instance.GetCoins();

        if (val == _lastseen)
            return;

        txt.text = val.ToString();
        _lastseen = val;
    }
}
