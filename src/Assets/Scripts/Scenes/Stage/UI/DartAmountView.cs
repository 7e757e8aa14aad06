/*
 * Shows how many darts remain in the current non-tutorial stage, from owned darts minus darts
 * consumed in the final player record. The text is turned red at zero or below.
 */
using UnityEngine;
using UnityEngine.UI;

public class DartAmountView : MonoBehaviour
{
    [SerializeField]
    private Text txt;

	[Header("Pick 1. Format:")]
	public string formatString;
	[Header("Or localized format:")]
	public string localizedFormatString;
	public LocalizationSheet localizationSheet;

    private string _format;

    public Color normalColor = Color.white;
    public Color zeroColor = Color.red;

    /// <summary>
    /// Starts at -1 so the first frame always draws, even when nothing has been consumed.
    /// </summary>
    private long _lastseen = -1;


	void Start()
	{
		// The localized key wins over the raw format, and "x{0}" is the fallback when both are
		// empty.
		if (!string.IsNullOrEmpty (localizedFormatString)) {
			_format = Language.Get (localizedFormatString, localizationSheet);
		} else if (!string.IsNullOrEmpty (formatString)) {
			_format = formatString;
		} else {
			_format = "x{0}";
		}
	}

    void Update()
    {
        if (Stage.instance == null || Stage.instance.isTutorial
            ||Stage.instance.FinalPlayerRecord == null)
        {
            if (txt.text != string.Empty)
            {
                txt.text = string.Empty;
            }
            return;
        }

        long val = 0;
        // A missing key leaves val at 0.
        Stage.instance.FinalPlayerRecord.consumedItems.TryGetValue("DART", out val);

        if (val == _lastseen)
            return;

        // Redrawn only when the consumed count changes; for example, 10 owned and 10 consumed
        // gives 0 in red.
        var remainder = PlayerData.Instance.GetDartCount() - val;

        if (remainder <= 0)
        {
            txt.color = zeroColor;
        }
        else
        {
            txt.color = normalColor;
        }

        txt.text = string.Format(_format, remainder);
        _lastseen = val;
    }
}
