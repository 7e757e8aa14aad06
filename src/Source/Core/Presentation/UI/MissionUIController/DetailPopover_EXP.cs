/*
 * Toggles a popover through paired show and hide buttons and shows experience gained within the
 * current level against that level's full span. Awake wires both buttons and hides the popover.
 * Update redraws only when Exp changes, starting from -1 so the first frame draws.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailPopover_EXP : MonoBehaviour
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
                int levelExpStart = Constants.GetTotalExpStartOfLevel(PlayerData.Instance.Level);
                int levelExpEnd = Constants.GetTotalExpEndOfLevel(PlayerData.Instance.Level);
                // Width of the current level in total experience: a level spanning 100 to 250
                // gives 150.
                int expLevelRange = levelExpEnd - levelExpStart;
                txt.text = string.Format(
                    Language.Get("PlayerExpDetailProgress", LocalizationSheet.SelectStageUI),
                    Constants.GetExpProgressToNextLevel(PlayerData.Instance.Exp),
                    expLevelRange
                );
                _lastseen = e;
            }
        }
    }
}
