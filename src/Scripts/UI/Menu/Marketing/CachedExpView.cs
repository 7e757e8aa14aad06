/*
 * Shows the player's level, progress to the next level and a progress slider, all worked out from
 * total Exp by Constants. The display is refreshed only when Exp changes, and every widget is
 * optional.
 */
using UnityEngine;
using UnityEngine.UI;

public class CachedExpView : MonoBehaviour
{
    [SerializeField]
    Text expTxt;
    [SerializeField]
    Text levelTxt;
    [SerializeField]
    Slider slider;

    /// <summary>
    /// The Exp value last shown. -1 set while PlayerData is missing forces a full refresh once data
    /// returns.
    /// </summary>
    int _lastseen = -1;

    // Update is called once per frame
    void Update()
    {
        if (PlayerData.Instance == null)
        {
            // Each widget is null-checked, so the view works with any subset of them assigned.
            if (expTxt != null)
			    expTxt.text = string.Empty;

            if (levelTxt != null)
			    levelTxt.text = string.Empty;

            if (slider != null)
                slider.value = 0;
            _lastseen = -1;
            return;
        }
        int nowexp = PlayerData.Instance.Exp;
        if (nowexp != _lastseen)
        {
            if (expTxt != null)
                expTxt.text = Constants.GetExpProgressToNextLevel(nowexp).ToString();

            if (levelTxt != null)
			    levelTxt.text = Constants.GetLevelFromExp(nowexp).ToString();

            if (slider != null)
                slider.value = (float) Constants.GetPercentProgressToNextLevel(nowexp);

            _lastseen = nowexp;
        }
    }
}
