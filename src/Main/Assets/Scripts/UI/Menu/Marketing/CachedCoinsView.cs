/*
 * Shows the player's coin count, rewriting the text only when the value changes, and opens the
 * coin purchase popup from the plus button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CachedCoinsView : MonoBehaviour
{
    [SerializeField]
    Text txt;

    [SerializeField]
    private Button plusButton;

    /// <summary>
    /// The value last written to the text. -1 is set whenever PlayerData is missing, which forces a
    /// rewrite once data returns.
    /// </summary>
    int _lastseen = -1;
    // Use this for initialization
    void Start()
    {
        if (plusButton != null)
        {
            plusButton.onClick.AddListener(OnPlusBtnTap);
        }
    }

    void OnPlusBtnTap()
    {
        PremiumToCoinPopup.Create(null, true);

        if (GameObject.FindObjectOfType<UISound>() != null)
        {
            // The UISound lookup is done twice, once for the null test and once for the call.
            GameObject.FindObjectOfType<UISound>().PlaySound (UISFX.ScreenChange);
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerData.Instance == null)
        {
            // The text is only cleared when it isn't already empty, which avoids assigning it on
            // every frame.
            if (txt.text != string.Empty)
            {
                txt.text = string.Empty;
            }
            _lastseen = -1;
            return;
        }

        int nowcoins = PlayerData.Instance.Coins;
        if (nowcoins != _lastseen)
        {
            txt.text = nowcoins.ToString();
            _lastseen = nowcoins;
        }
    }
}
