/*
 * Shows a popup grid of insect skill groups so the player can either pick a skill or choose which
 * insect or skill to level up. A mode chosen through SwitchProcessMode decides the title, which
 * action button is visible and which groups pass the filter in GetSkillsToShow. NavigateToSelf
 * rebuilds the grid from pooled cells, sorts the groups and reselects the player's current skill.
 * Tapping a cell fills the detail panel, and the action buttons hand the chosen group's SkillData
 * to the OnOKButtonTapped callback. Update animates the two progress sliders toward targets stored
 * by UpdateSelectedSkillData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChangeSkillController : NavigationPage
{
    public enum SkillProcessModeEnum
    {
        CHANGE_SKILL,
        INCREASE_SKILL_LEVEL,
        INCREASE_INSECT_EXP
    }

    /// <summary>
    /// Only set through SwitchProcessMode. OnDisable puts it back to CHANGE_SKILL, so any other
    /// mode must be set again before NavigateToSelf runs the next time.
    /// </summary>
    private SkillProcessModeEnum skillProcessMode;

    [SerializeField]
    [Header("Buttons")]
    private Button closeBtn;
    [SerializeField]
    private Button selectThisSkillBtn;
    [SerializeField]
    private Button increaseThisSkillEXPBtn;

    [SerializeField]
    [Header("Details")]
    private Text titleText;
    [SerializeField]
    private Text currentInsectName;
    [SerializeField]
    private Text currentInsectSkill;
    [SerializeField]
    private RawImage currentInsectIcon;
    [SerializeField]
    private RawImage currentSkillIcon;
    [SerializeField]
    private Slider insectLvlSlider; // MUST BE IN RANGE 0..1 AND WHOLE = FALSE
    /// <summary>
    /// Fractional part of the insect level that Update moves insectLvlSlider toward.
    /// </summary>
    private float targetInsectLevelSlider;
    [SerializeField]
    private Text insectLvl;
    [SerializeField]
    private Text insectLvlPercent;
    [SerializeField]
    private Slider skillLvlSlider; // MUST BE IN RANGE 0..1 AND WHOLE = FALSE
    /// <summary>
    /// Fractional part of the skill level that Update moves skillLvlSlider toward.
    /// </summary>
    private float targetSkillLevelSlider;
    [SerializeField]
    private Text skillLvl;
    [SerializeField]
    private Text skillLvlPercent;


    [SerializeField]
    [Header("List View")]
    private GridLayoutGroup grid;
    [SerializeField]
    private Transform retiredCellsParent;
    [SerializeField]
    private GameObject cellPrefab;

    /// <summary>
    /// NavigateToSelf overwrites this each time it runs, so a value set from outside does not last.
    /// </summary>
    public bool isShowingAllCategories = false;
    public SkillCategoryType skillCategory;
    public System.Action<SkillData> OnOKButtonTapped;

    private ListReusabeObjects<ChangeSkillCell> cellPool = null;
    private ChangeSkillCell _lastTappedCell;

    protected override void Awake()
    {
        base.Awake();
        // Deactivating the page triggers OnDisable, which resets the mode.
        closeBtn.onClick.AddListener(() => { gameObject.SetActive(false); });
        selectThisSkillBtn.onClick.AddListener(OnSelectThisSkillBtnTap);
        increaseThisSkillEXPBtn.onClick.AddListener(OnIncreaseThisSkillEXPBtnTap);

        // The sliders show only the fractional progress within a level, so they must span 0..1
        // without snapping to whole numbers.
        insectLvlSlider.minValue = 0;
        insectLvlSlider.maxValue = 1f;
        insectLvlSlider.wholeNumbers = false;

        skillLvlSlider.minValue = 0;
        skillLvlSlider.maxValue = 1f;
        skillLvlSlider.wholeNumbers = false;
        if (cellPool == null)
        {
            // The pool is built once, with a size taken from the enemy count and with CreateCell
            // and RetireCell as its callbacks.
            cellPool = new ListReusabeObjects<ChangeSkillCell>(UnitSettingsDatabase.instance.enemies.Length, CreateCell, RetireCell);
        }
    }

    protected override void NavigateToSelf()
    {
        MenusManager.instance.DisplayPopupPage(gameObject);
        cellPool.RetireAllObjects();
        // Both level-up modes list groups from every category, and only CHANGE_SKILL is limited to
        // skillCategory.
        isShowingAllCategories = (skillProcessMode != SkillProcessModeEnum.CHANGE_SKILL);

        List<SkillGroupData> skillsToShow = GetSkillsToShow();
        skillsToShow.Sort(delegate (SkillGroupData a, SkillGroupData b)
        {
            // The sort key is insect type times 100 plus dispIx, so type 1 with dispIx 7 (key 107)
            // comes before type 2 with dispIx 0 (key 200).
            return ((int)(a.InsectDataReference.insectType) * 100 + a.InsectDataReference.dispIx).CompareTo((int)(b.InsectDataReference.insectType) * 100 + b.InsectDataReference.dispIx);
        });

        UpdateAllCell(skillsToShow);
    }

    /// <summary>
    /// Keeps groups that are in the category (or in any category when all are shown) and that have
    /// an enabled insect. In CHANGE_SKILL every such group passes, while the other modes keep only
    /// insects that PlayerData says can still level up.
    /// </summary>
    private List<SkillGroupData> GetSkillsToShow()
    {
        SkillGroupData[] allSkillDat = UnitSettingsDatabase.instance.skillgroups;
        List<SkillGroupData> skillsToShow = new List<SkillGroupData>();
        for (int i = 0; i < allSkillDat.Length; ++i)
        {
            if (allSkillDat[i].skillCategory == skillCategory || isShowingAllCategories)
            {
                if (allSkillDat[i].InsectDataReference != null && allSkillDat[i].InsectDataReference.enabled)
                {
                    bool isValidData = (skillProcessMode == SkillProcessModeEnum.CHANGE_SKILL);
                    if (skillProcessMode == SkillProcessModeEnum.INCREASE_SKILL_LEVEL)
                    {
                        isValidData = PlayerData.Instance.CanInsectSkillLevelUp(allSkillDat[i].insectID);
                    }
                    else if (skillProcessMode == SkillProcessModeEnum.INCREASE_INSECT_EXP)
                    {
                        isValidData = PlayerData.Instance.CanInsectLevelUp(allSkillDat[i].insectID);
                    }

                    // Add this to the list
                    if (isValidData)
                    {
                        skillsToShow.Add(allSkillDat[i]);
                    }
                }
            }
        }
        
        return skillsToShow;
    }

    private void UpdateAllCell(List<SkillGroupData> skillsToShow)
    {
        // Cleared before rebuilding, so the match test below can tell whether a cell has already
        // been selected during this pass.
        _lastTappedCell = null; // remove last cell

        // Get the last selected skill
        SkillData previouslySelectedSkill = null;
        // Other category values leave this null, so no cell is preselected.
        if (skillCategory == SkillCategoryType.offensive)
        {
            previouslySelectedSkill = PlayerData.Instance.GetAttackSkill();
        }
        else if (skillCategory == SkillCategoryType.defensive)
        {
            previouslySelectedSkill = PlayerData.Instance.GetDefenseSkill();
        }
        else if (skillCategory == SkillCategoryType.utility)
        {
            previouslySelectedSkill = PlayerData.Instance.GetUtilitySkill();
        }

        // Add cell for all skill groups
        for (int a = 0; a < skillsToShow.Count; a++)
        {
            ChangeSkillCell newCell = AddCell(skillsToShow[a], grid);

            // Update the previously selected cell
            if (_lastTappedCell == null && previouslySelectedSkill != null && skillsToShow[a].id == previouslySelectedSkill.groupID)
            {
                OnListCellTap(newCell);
            }
        }

        // If no previously selected skill, then hide the details
        if (_lastTappedCell == null)
        {
            // Passing null clears the detail panel when nothing matched or the list is empty.
            OnListCellTap(null);
        }
    }

    private ChangeSkillCell CreateCell()
    {
        return GameObject.Instantiate(cellPrefab, grid.transform).GetComponent<ChangeSkillCell>();
    }

    /// <summary>
    /// Hides the indicator so a reused cell does not come back already looking selected.
    /// </summary>
    private void RetireCell(ChangeSkillCell cell)
    {
        cell.HideSelectionIndicator();

        cell.transform.SetParent(retiredCellsParent, false);
        cell.gameObject.SetActive(false);
    }

    private void OnSelectThisSkillBtnTap()
    {
        if (_lastTappedCell == null)
        {
            return;
        }

        if (OnOKButtonTapped != null)
        {
            // Sends the SkillData for the level the player has in this group, not the group
            // itself.
            OnOKButtonTapped(PlayerData.Instance.GetRightSkillLevel(_lastTappedCell.skillGroup) );
        }

        MenusManager.instance.DisplayPopupPage(null);
    }

    private void OnIncreaseThisSkillEXPBtnTap()
    {
        if (_lastTappedCell == null)
        {
            return;
        }

        // In CHANGE_SKILL neither case matches, so the callback below fires without a limit check.
        switch (skillProcessMode)
        {
            case SkillProcessModeEnum.INCREASE_SKILL_LEVEL:
                // Checked again at tap time because the insect may have reached its cap since the
                // list was built, and a dialog is shown instead of calling back.
                if (!PlayerData.Instance.CanInsectSkillLevelUp(_lastTappedCell.skillGroup.insectID))
                {
                    DialogPopup.Create(Language.Get("InsectSkillMaxLevel", LocalizationSheet.MenuUnity));
                    return;
                }
                break;

            case SkillProcessModeEnum.INCREASE_INSECT_EXP:
                if (!PlayerData.Instance.CanInsectLevelUp(_lastTappedCell.skillGroup.insectID))
                {
                    DialogPopup.Create(Language.Get("InsectMaxLevel", LocalizationSheet.MenuUnity));
                    return;
                }
                break;
        }

        // The page stays open after this, so RefeshSelectedSkillData can animate the new progress.
        if (OnOKButtonTapped != null)
        {
            OnOKButtonTapped(PlayerData.Instance.GetRightSkillLevel(_lastTappedCell.skillGroup));
        }
    }

    private ChangeSkillCell AddCell(SkillGroupData skillGroup, GridLayoutGroup grid)
    {
        ChangeSkillCell newCell = cellPool.NewReusableObject();
        // The cell gets OnListCellTap as its tap handler, so taps on it route back into this
        // page's selection logic.
        newCell.UpdateDisplay(skillGroup, OnListCellTap);

        newCell.transform.SetParent(grid.transform, false);
        newCell.gameObject.SetActive(true);

        return newCell;
    }

    /// <summary>
    /// Passing null hides every detail widget and shows the placeholder skill icon. Otherwise the
    /// selection moves to the given cell.
    /// </summary>
    private void OnListCellTap(ChangeSkillCell cell)
    {
        // Hide last tapped indicator
        if (_lastTappedCell != null)
        {
            _lastTappedCell.HideSelectionIndicator();
        }

        // if cell is null, we hide data
        _lastTappedCell = cell;
        if (cell == null)
        {
            currentInsectName.text = string.Empty;
            currentInsectIcon.gameObject.SetActive(false);
            currentSkillIcon.texture = Resources.Load<Texture2D>("Museum/no_insect");
            if (currentInsectSkill != null)
            {
                currentInsectSkill.text = string.Empty;
            }

            insectLvl.gameObject.SetActive(false);
            insectLvlPercent.gameObject.SetActive(false);
            insectLvlSlider.gameObject.SetActive(false);

            skillLvl.gameObject.SetActive(false);
            skillLvlPercent.gameObject.SetActive(false);
            skillLvlSlider.gameObject.SetActive(false);
        }
        else
        {
            UpdateSelectedSkillData(cell);
        }
    }

    /// <summary>
    /// The integer part of each level is shown as text and the fractional part as percent and
    /// slider progress. For example, an insect level of 3.75 gives level 3, 75% and a slider target
    /// of 0.75. With gradual set, the slider values are left alone and only the targets change, so
    /// Update animates them.
    /// </summary>
    private void UpdateSelectedSkillData(ChangeSkillCell cell, bool shouldChangeSliderValueGradually = false)
    {
        // show selected insect data on the view
        currentInsectIcon.gameObject.SetActive(true);

        insectLvl.gameObject.SetActive(true);
        insectLvlPercent.gameObject.SetActive(true);
        insectLvlSlider.gameObject.SetActive(true);

        skillLvl.gameObject.SetActive(true);
        skillLvlPercent.gameObject.SetActive(true);
        skillLvlSlider.gameObject.SetActive(true);

        EnemyData insectData = UnitSettingsDatabase.instance.GetEnemy(cell.skillGroup.insectID);
        double increasingInsectLvl = PlayerData.Instance.GetInsectLevel(cell.skillGroup.insectID);

        SkillData skillLvlToShow = PlayerData.Instance.GetRightSkillLevel(cell.skillGroup);
        double increasingSkillLvl = PlayerData.Instance.GetSkillLevelByGroupID(cell.skillGroup.id);

        cell.ShowSelectionIndicator();

        currentInsectName.text = insectData.LocalizedName;
        currentInsectIcon.texture = cell.GetInsectThumbnail();
        currentSkillIcon.texture = cell.GetSkillhumbnail();

        if (currentInsectSkill != null)
        {
            currentInsectSkill.text = skillLvlToShow.GetLocalizedSkillDetail();
        }

        // The insect level is truncated to an int, so 3.99 displays as 3.
        insectLvl.text = string.Format(Language.Get("InsectLevelFormat", LocalizationSheet.MenuUnity), (int)increasingInsectLvl, Constants.maxInsectLevel);
        skillLvl.text = string.Format(Language.Get("SkillLevelFormat", LocalizationSheet.MenuUnity), skillLvlToShow.GetHumanReadableLevel(), skillLvlToShow.group.levelsCount);

        if (!shouldChangeSliderValueGradually)
        {
            insectLvlPercent.text = (((increasingInsectLvl - (int)increasingInsectLvl) * 100)).ToString("0") + "%";
            skillLvlPercent.text = (((increasingSkillLvl - (int)increasingSkillLvl) * 100)).ToString("0") + "%";

            insectLvlSlider.value = (float)(increasingInsectLvl - (int)increasingInsectLvl);
            skillLvlSlider.value = (float)(increasingSkillLvl - (int)increasingSkillLvl);
        }

        // The targets are set in both modes, so in instant mode Update sees value equal to target
        // and does nothing.
        targetInsectLevelSlider = (float)(increasingInsectLvl - (int)increasingInsectLvl);
        targetSkillLevelSlider = (float)(increasingSkillLvl - (int)increasingSkillLvl);
    }

    /// <summary>
    /// Expects a selected cell, since it passes _lastTappedCell straight into
    /// UpdateSelectedSkillData, which reads its skillGroup.
    /// </summary>
    public void RefeshSelectedSkillData()
    {
        UpdateSelectedSkillData(_lastTappedCell, true);
        _lastTappedCell.RefreshDispaly(true);
    }

    private void Update()
    {
        UpdateSlider(insectLvlSlider, insectLvlPercent, targetInsectLevelSlider);
        UpdateSlider(skillLvlSlider, skillLvlPercent, targetSkillLevelSlider);
    }

    /// <summary>
    /// Below the target, the slider rises at 2 units per second, so an empty-to-full bar takes half
    /// a second. Above the target, it means a level was crossed: the bar runs up to max, jumps to
    /// min, and then climbs to the target on later frames. For example, going from 0.9 to 0.2
    /// passes through 1, then 0, then 0.2.
    /// </summary>
    private void UpdateSlider(Slider sliderToProcess, Text sliderPercentText, float targetSliderValue)
    {
        // Inactive sliders are skipped, so a hidden detail panel does not animate.
        if (sliderToProcess.gameObject.activeSelf && sliderToProcess.value != targetSliderValue)
        {
            if (sliderToProcess.value < targetSliderValue)
            {
                sliderToProcess.value = Mathf.MoveTowards(sliderToProcess.value, targetSliderValue, 2 * Time.deltaTime);
            }
            else
            {
                sliderToProcess.value = Mathf.MoveTowards(sliderToProcess.value, sliderToProcess.maxValue, 2 * Time.deltaTime);
                if (sliderToProcess.value == sliderToProcess.maxValue)
                {
                    sliderToProcess.value = sliderToProcess.minValue;
                }
            }

            // The percent text follows the animated value rather than the target, so it counts up
            // along with the bar.
            sliderPercentText.text = (sliderToProcess.value * 100).ToString("0") + "%";
        }
    }

    private void OnDisable()
    {
        SwitchProcessMode(SkillProcessModeEnum.CHANGE_SKILL);
    }

    /// <summary>
    /// Sets the title and shows either the select button or the increase button, never both.
    /// </summary>
    public void SwitchProcessMode(SkillProcessModeEnum newMode)
    {
        skillProcessMode = newMode;
        switch (newMode)
        {
            case SkillProcessModeEnum.CHANGE_SKILL:
                titleText.text = Language.Get("SkillSelect", LocalizationSheet.MenuUnity);
                selectThisSkillBtn.gameObject.SetActive(true);
                increaseThisSkillEXPBtn.gameObject.SetActive(false);
                break;
            case SkillProcessModeEnum.INCREASE_SKILL_LEVEL:
                titleText.text = Language.Get("SkillIncreaseLevel", LocalizationSheet.MenuUnity);
                selectThisSkillBtn.gameObject.SetActive(false);
                increaseThisSkillEXPBtn.gameObject.SetActive(true);
                break;
            case SkillProcessModeEnum.INCREASE_INSECT_EXP:
                titleText.text = Language.Get("SkillIncreaseEXP", LocalizationSheet.MenuUnity);
                selectThisSkillBtn.gameObject.SetActive(false);
                increaseThisSkillEXPBtn.gameObject.SetActive(true);
                break;
        }
    }
}
