/*
 * Toggles a popover through paired show and hide buttons and shows the player's score bonus as a
 * whole percent. Awake wires both buttons and calls Hide so the popover starts closed. Update
 * rebuilds the text only when Exp differs from the cached value, and the initial -1 forces the
 * first draw.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailPopover_BonusScore : MonoBehaviour
{
    [SerializeField]
    Button showBtn;

    [SerializeField]
    Button hideBtn;

    [SerializeField]
    GameObject popoverParent;

    [SerializeField]
    Text txt;

    int _lastseen = -1;

    void Awake()
    {
        showBtn.onClick.AddListener(Show);
        hideBtn.onClick.AddListener(Hide);
        Hide();
    }

    public void Show()
    {
        showBtn.gameObject.SetActive(false);
        hideBtn.gameObject.SetActive(true);
        popoverParent.gameObject.SetActive(true);
    }

    public void Hide()
    {
        showBtn.gameObject.SetActive(true);
        hideBtn.gameObject.SetActive(false);
        popoverParent.gameObject.SetActive(false);
    }

    void Update()
    {
        if (PlayerData.Instance == null)
        {
            if (txt != null)
            {
                txt.text = string.Empty;
            }
        }
        else
        {
            int e = PlayerData.Instance.Exp;
            if (e != _lastseen)
			{
                float bonus = Constants.GetScoreBonusFromExp(PlayerData.Instance.Exp);
                // Floors the fraction to a percent: a bonus of 0.155 gives 15.5, shown as 15.
                int percent = Mathf.FloorToInt(bonus * 100);
                txt.text = string.Format(
                    Language.Get("PlayerScoreBonus", LocalizationSheet.SelectStageUI),
                    percent
                );
                _lastseen = e;
            }
        }
    }

}
