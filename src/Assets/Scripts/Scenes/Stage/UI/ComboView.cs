/*
 * Polls the current stage's player kill combo every frame and shows the number and the localized
 * combo word only from five upward. The number grows at each multiple of ten, and everything is
 * hidden and reset once the combo drops below five.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboView : MonoBehaviour
{
    [SerializeField]
    private Text killComboNum;
    [SerializeField]
    private Text theWordCombo;

    /// <summary>
    /// Last combo value drawn. Frames where the value has not changed are skipped, and it is
    /// compared against five to detect crossing the show or hide threshold.
    /// </summary>
    private int _lastseen;


    void Update()
    {
        if (Stage.instance == null)
        {
            if (killComboNum.text != string.Empty)
            {
                killComboNum.text = string.Empty;
            }
            return;
        }

        int val = Stage.instance.GetPlayerKillCombo();

        if (val == _lastseen)
            return;

        if (val >= 5)
        {
            if(_lastseen < 5)
            {
                killComboNum.gameObject.SetActive(true);
                theWordCombo.gameObject.SetActive(true);
            }
            killComboNum.text = val.ToString();
            // Font grows only while under 120, so from 38 it reaches 48, 58, … 118, then 128,
            // after which it stays at 128.
            if (val % 10 == 0) // grow text & animate
            {
                if (killComboNum.fontSize < 120)
                {
                    killComboNum.fontSize += 10;
                }
                AnimateText();
            }
        }

        if (val < 5 && _lastseen >= 5)
        {
            killComboNum.gameObject.SetActive(false);
            theWordCombo.gameObject.SetActive(false);
            // Restores the base size so the next combo starts small again.
            killComboNum.fontSize = 38;
        }

        _lastseen = val;
    }

    private void AnimateText()
    {

    }

    private void Awake()
    {
        theWordCombo.text = string.Format(Language.Get("Combo", LocalizationSheet.InGameGUI));
    }
}
