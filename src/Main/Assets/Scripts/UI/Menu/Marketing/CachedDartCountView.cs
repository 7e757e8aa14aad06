/*
 * Shows the player's dart count in a text and rewrites it only when the count changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CachedDartCountView : MonoBehaviour
{
    [SerializeField]
    Text txt;

    [Header("Pick 1. Format:")]
    public string formatString;

    [Header("Or localized format:")]
    public string localizedFormatString;
    public LocalizationSheet localizationSheet;

    string _format;
    /// <summary>
    /// Starting at -1 makes the first Update write the text, unless the count itself is -1.
    /// </summary>
    long _lastseen = -1;
    
    /// <summary>
    /// The format comes from a localized key first, then the literal formatString, then x{0}. With
    /// the default, a count of 12 reads x12.
    /// </summary>
    void Start()
    {
        if (!string.IsNullOrEmpty(localizedFormatString))
        {
            _format = Language.Get (localizedFormatString, localizationSheet);
        }
        else if (!string.IsNullOrEmpty (formatString))
        {
            _format = formatString;
        }
        else
        {
            _format = "x{0}";
        }
    }

    // Update is called once per frame
    void Update()
    {
        long count = PlayerData.Instance.GetDartCount ();
        if (count != _lastseen)
        {
            txt.text = string.Format (_format, count);
            _lastseen = count;
        }
    }
}
