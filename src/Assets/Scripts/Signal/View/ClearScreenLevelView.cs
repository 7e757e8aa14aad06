/*
 * Fills one row of the stage-clear screen, either blank or with a skill's icon, its score bonus,
 * its EXP gained and an animated level slider. The slider animation is handed to a coroutine on
 * the stage-clear window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearScreenLevelView : MonoBehaviour {

    public Text Score;
    public Text XPAdded;
    public Text Bonus;

    public Slider ScoreLevel;

    [Header("possible icon references")]
    public RawImage skillIcon;

    public GameObject waitIcon;

    public void ConfigureBlankDisplay() {
        waitIcon.SetActive(false);
        skillIcon.gameObject.SetActive(false);
        ScoreLevel.gameObject.SetActive(false);
        Score.text = string.Empty;
        XPAdded.text = string.Empty;
        Bonus.text = string.Empty;
    }

    public void ConfigureSkillDisplay(SkillData skill, InsectCollected oldInsectData, InsectCollected newInsectData, float oldScoreBonus)
    {
        waitIcon.SetActive(false);
        skillIcon.gameObject.SetActive(true);
        ScoreLevel.gameObject.SetActive(true);
        // EXP gained this stage, taken as the difference between the totals before and after.
        int diffEXP = newInsectData.EXPTotal - oldInsectData.EXPTotal;
        skillIcon.texture = Resources.Load<Texture2D>("skill_icons/" + skill.group.id);
        Bonus.text = string.Format(Language.Get("StageClearScoreBonus", LocalizationSheet.InGameGUI), 
            string.Format("{0:P1}",oldScoreBonus));
        XPAdded.text = string.Format(Language.Get("StageClearSkillBonus", LocalizationSheet.InGameGUI),
            diffEXP);
        StartCoroutine(GameUIWindow_StageClear.AnimateSlider(ScoreLevel,
            Score,
            Language.Get("StageClearScoreBonusLevel", LocalizationSheet.InGameGUI),
            (float)(oldInsectData.level - (int)oldInsectData.level),
            (float)(newInsectData.level - (int)newInsectData.level),
            1,
            (int)oldInsectData.level,
            (int)newInsectData.level
            ));
    }
}
