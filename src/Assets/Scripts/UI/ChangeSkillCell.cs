/*
 * Shows one skill group as a selectable cell: UpdateDisplay sets the icons, level and name text
 * and the selection marker from player data, and wires the tap callback. When the insect's level
 * is zero the cell shows a placeholder and ignores taps, but the given callback is kept so
 * RefreshDispaly can redraw with it later, for example after the selection changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class ChangeSkillCell : MonoBehaviour
{
    [SerializeField] Button btn;
    [SerializeField] Image selectedIndicator;
    [SerializeField] Text levelTxt;
    [SerializeField] Text nameTxt;
    [SerializeField] RawImage insectIcon;
    [SerializeField] RawImage skillIcon;

    [NonSerialized]
    public SkillGroupData skillGroup;
    /// <summary>
    /// Callback actually run on tap; null while the insect level is zero, so taps do nothing.
    /// </summary>
    Action<ChangeSkillCell> _onBtnTap = null;
    Action<ChangeSkillCell> _givenOnBtnTap = null; // kept for a refresh while _onBtnTap is off for a locked insect

    public Texture2D GetInsectThumbnail() {
        return (Texture2D)insectIcon.texture;
    }

    public Texture2D GetSkillhumbnail() {
        return (Texture2D)skillIcon.texture;
    }

    void Awake ()
    {
        // The serialized reference is replaced by the Button on this same object, so that is the
        // button whose clicks reach OnButtonTapped.
        btn = GetComponent<Button> ();
        btn.onClick.AddListener (OnButtonTapped);
    }

    void OnButtonTapped ()
    {
        if (_onBtnTap != null) {
            _onBtnTap (this);
        }
    }
    
    public void HideSelectionIndicator ()
    {
        selectedIndicator.gameObject.SetActive (false);
    }

    public void ShowSelectionIndicator ()
    {
        selectedIndicator.gameObject.SetActive (true);
    }

    public void UpdateDisplay (SkillGroupData skillGroup, Action<ChangeSkillCell> onBtnTap, bool isSelected = false)
    {
        if (!isSelected) {
            HideSelectionIndicator ();
        } else {
            ShowSelectionIndicator ();
        }
        this.skillGroup = skillGroup;
        _givenOnBtnTap = onBtnTap;
        int insectLevel = (int)PlayerData.Instance.GetInsectLevel (skillGroup.insectID);
        var skillData = PlayerData.Instance.GetRightSkillLevel(skillGroup);
        // A level of 0 selects the locked look: placeholder skill icon, hidden insect icon, empty
        // texts and no tap handling.
        if (insectLevel == 0) {
            insectIcon.color = Color.white;
            skillIcon.color = Color.white;
            skillIcon.texture = Resources.Load<Texture2D> ("Museum/no_insect");
            insectIcon.gameObject.SetActive (false);
            if (levelTxt != null) {
                levelTxt.text = string.Empty;
            }
            if (nameTxt != null) {
                nameTxt.text = string.Empty;
            }
            _onBtnTap = null;
        } else {
            skillIcon.texture = Resources.Load<Texture2D> ("skill_icons/" + skillGroup.id);
            // A missing skill icon is only logged, so the cell still shows, just without that
            // texture.
            if (skillIcon.texture == null) {
                Debug.LogError ("couldnt find icon for " + skillGroup.id);
            }
            insectIcon.texture = Resources.Load<Texture2D> ("Museum/" + skillGroup.insectID);
            if (insectIcon.texture == null) {
                Debug.LogError ("couldnt find museum icon for insect " + skillGroup.insectID);
            }
            insectIcon.gameObject.SetActive (true);
            _onBtnTap = onBtnTap;
            insectIcon.color = Color.white;
            skillIcon.color = Color.white;
            if (levelTxt != null) {
                // E.g. readable skill level 2 of a 5-level group and insect level 3 give "Skill:
                // 2/5" on one line and "Insect: 3/" plus the max insect level on the next.
                levelTxt.text = "Skill: " + skillData.GetHumanReadableLevel() + "/" + skillData.group.levelsCount + 
                    "\nInsect: " + insectLevel + "/" + Constants.maxInsectLevel;
            }
            if (nameTxt != null) {
                nameTxt.text = skillGroup.LocalizedName;
            }
        }
    }

    /// <summary>
    /// Redraws from the stored group and original callback, changing only the selection state; it
    /// needs an earlier UpdateDisplay call, since skillGroup starts null.
    /// </summary>
    public void RefreshDispaly(bool isSelected) {
        UpdateDisplay(skillGroup, _givenOnBtnTap, isSelected);
    }
}
