/*
 * Fills the collection detail panel for one enemy. It keeps the enemy data, shows the given
 * thumbnail, looks up the localized name and description under keys built from the enemy id (an id
 * of "ant" gives "ant_name" and "ant_description"), and shows the skill group's localized
 * description.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionDetailView : MonoBehaviour
{
    [SerializeField]
    private Text insectName;
    [SerializeField]
    private Text insectSkillDetail;
    [SerializeField]
    private Text insectOtherDetail;
    [SerializeField]
    private Image insectIcon;

    [System.NonSerialized]
    public EnemyData enemyData;

    public void UpdateDisplay(EnemyData enemyData, Sprite insectThumbnail)
    {
        this.enemyData = enemyData;

        // Thumbnail.
        insectIcon.sprite = insectThumbnail;

        // Data.
        insectName.text = Language.Get(enemyData.id + "_name", LocalizationSheet.Insects);
        insectOtherDetail.text = Language.Get(enemyData.id + "_description", LocalizationSheet.Insects);

        SkillGroupData skillGroup = UnitSettingsDatabase.instance.GetSkillGroupByInsectID(enemyData.id);
        if (skillGroup != null)
        {
            insectSkillDetail.text = skillGroup.LocalizedDescription;
        }
        else
        {
            // An enemy with no skill group shows the literal N/A in place of a skill text.
            insectSkillDetail.text = "N/A";
        }
    }
}
