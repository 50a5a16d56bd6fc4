/*
 * Lists skills from SkillTree in one of two views, learnable moves or basic moves, pauses time
 * while open, and lets the player learn a skill by spending money and skill points. Open resets to
 * the learnable view and builds the list. PopulateMoves rebuilds the ItemUI buttons,
 * UpdateAllViews refreshes their cost and color state, and OnButtonSelect fills the right column
 * for the highlighted skill. Submitting an affordable, unlearned skill hides the right column and
 * opens a confirm submenu. OnLearnConfirm or OnLearnCancel then restores the column and reselects
 * the button at _itemSelected, and Close resumes time.
 */
using System.Collections.Generic;
using System.Linq;
using Zalvavia.Input;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Serialization;
using Audio;

public class MasteryMenu : UIMenu
{
    [SerializeField, FormerlySerializedAs("learnString")] LocalizedString learnConfirmString;
    [SerializeField] LocalizedString learnableMovesString;
    [SerializeField] LocalizedString basicMovesString;
    [SerializeField] TMP_Text toggleViewModeField;

    /// <summary>
    /// Buttons in the same order they are parented under itemsUIContainer, so an index here matches
    /// a child's sibling index.
    /// </summary>
    readonly List<ItemUI> _itemButtons = new List<ItemUI>();
    [SerializeField] Transform itemsUIContainer;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] ItemUI itemUIPrefab;
    /// <summary>
    /// Sibling index of the last selected button, used to index both _itemButtons and the
    /// container's children; PopulateMoves resets it to 0.
    /// </summary>
    int _itemSelected;

    [SerializeField] RectTransform rightColumn;
    [SerializeField] TMP_Text titleField;

    [SerializeField] TMP_Text descriptionField;
    [SerializeField] TMP_Text learnField;

    [SerializeField] TMP_Text priceMoneyField;
    [SerializeField] TMP_Text priceSkillPointField; 
    [SerializeField] GameObject costGameObject; 
    [SerializeField] GameObject skillPointCostRoot; 
    [SerializeField] GameObject moneyCostRoot; 

    [SerializeField] VideoPlayer videoPlayer;

    [SerializeField] GameObject separator;
    [SerializeField] GameObject axesRoot;
    [SerializeField] VirtualAxisView axis1;
    [SerializeField] GameObject plusSign;
    [SerializeField] VirtualAxisView axis2;
    [SerializeField] TMP_Text conditionField;

    [SerializeField] GameObject learnPromptText;
    [SerializeField] GameObject learnPromptButtonImg;
    [SerializeField] EffectBase learnFX;
    [SerializeField] AudioEffect cantLearnSound;
    [SerializeField] AudioEffect learnSound;

    [SerializeField] UIMenu learnConfirmMenu;
    [SerializeField] MenuButton confirmMenuButtonToSelect;

    [SerializeField] TMP_Text learnConfirmText;

    /// <summary>
    /// Tint for cost and name text when the player lacks the money or the skill points.
    /// </summary>
    [SerializeField] Color cantBuyColor;

    /// <summary>
    /// True lists skills learnable at a checkpoint with prerequisites met; false lists viewable
    /// basic moves.
    /// </summary>
    bool _viewModeTrainableMoves;

    public override void Open()
    {
        base.Open();

        if(!videoPlayer.isPrepared) videoPlayer.Prepare();

        _viewModeTrainableMoves = true;
        // The toggle label names the other view, the one the toggle input switches to.
        toggleViewModeField.text = basicMovesString.GetLocalizedString();

        rightColumn.gameObject.SetActive(true);
        learnConfirmMenu.gameObject.SetActive(false);

        // Paired with ResumeTime in Close, so every Open needs a matching Close.
        TimeManager.PauseTime();

        PopulateMoves();
        UpdateAllViews();
    }
    void PopulateMoves()
    {
        _itemSelected = 0;
        // Destroy only takes effect at the end of the frame, so DetachChildren is needed to pull
        // the old buttons out now; otherwise GetSiblingIndex and GetChild(_itemSelected) would
        // still count them.
        foreach (Transform child in itemsUIContainer.GetAllDirectChildren())
        {
            Destroy(child.gameObject);
        }

        itemsUIContainer.DetachChildren();
        _itemButtons.Clear();

        // Highest SortPriority first, filtered by the current view.
        foreach (Skill skill in SkillTree.Skills.OrderByDescending(a => a.SortPriority).ToList())
        {
            if (_viewModeTrainableMoves)
            {
                if (!skill.CanLearnAtCheckpointAndPrereqsMet) continue;
            }
            else
            {
                if (!skill.ViewableBasicMove) continue;
            }

            ItemUI itemUI = Instantiate(itemUIPrefab, itemsUIContainer);
            itemUI.name = skill.name;
            itemUI.Init(new ItemUIData(skill));

            if (_viewModeTrainableMoves)
            {
                // A cost shows only for an unlearned skill with a nonzero price, tinted white when
                // that currency suffices.
                itemUI.SetMoneyCostShown(!skill.Allocated && skill.Price > 0, EnoughMoneyFor(skill) ? Color.white : cantBuyColor);
                itemUI.SetSkillPointCostShown(!skill.Allocated && skill.PriceSkillPoints > 0, EnoughSkillPointsFor(skill) ? Color.white : cantBuyColor);
                // Learned skills are white at 65% alpha; unlearned ones are white only when both
                // money and skill points suffice, otherwise cantBuyColor.
                itemUI.SetTextColor(skill.Allocated
                    ? new Color(1, 1, 1, .65f)
                    : EnoughMoneyFor(skill) && EnoughSkillPointsFor(skill)
                        ? Color.white
                        : cantBuyColor);
            }

            //Gradient background is always active for basic moves menu view
            itemUI.SetGradientActive(!_viewModeTrainableMoves || skill.Allocated);
            itemUI.UpdateCollectedStatus(_viewModeTrainableMoves && skill.Allocated);

            //Finally, if the view mode is basic moves or it's already learned, hide the cost
            if (!_viewModeTrainableMoves || skill.Allocated) itemUI.SetMoneyCostShown(false, default);

            // Marks items PlayerProfile reports as newly acquired by name; OnButtonSelect clears
            // the mark.
            itemUI.SetExclaim(PlayerProfile.IsItemNewlyAcquired(itemUI.name));
            _itemButtons.Add(itemUI);
        }
        // An empty view leaves no button selected.
        if (_itemButtons.Count > 0) _itemButtons[0].Select();

        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)rightColumn);
    }

    /// <summary>
    /// Looks up each button's skill again by Data.ID and reapplies cost visibility, tint, gradient
    /// and collected state. OnLearnConfirm calls it after spending, since a lower balance can turn
    /// other entries unaffordable.
    /// </summary>
    void UpdateAllViews()
    {
        foreach(ItemUI itemUI in _itemButtons)
        {
            Skill skill = SkillTree.GetSkill(itemUI.Data.ID);
            itemUI.SetMoneyCostShown(!skill.Allocated && skill.Price > 0, EnoughMoneyFor(skill) ? Color.white : cantBuyColor);
            itemUI.SetSkillPointCostShown(!skill.Allocated && skill.PriceSkillPoints > 0, EnoughSkillPointsFor(skill) ? Color.white : cantBuyColor);
            if (_viewModeTrainableMoves)
            {
                itemUI.SetTextColor(skill.Allocated
                    ? new Color(1,1,1,.65f)
                    : EnoughMoneyFor(skill) && EnoughSkillPointsFor(skill)
                        ? Color.white
                        : cantBuyColor);
            }

            itemUI.SetGradientActive(skill.Allocated);
            itemUI.UpdateCollectedStatus(_viewModeTrainableMoves &&  skill.Allocated);
        }
    }

    public override void Close()
    {
        // Clears the UI selection before the base close runs.
        EventSystem.current.SetSelectedGameObject(null);
        base.Close();

        TimeManager.ResumeTime();
    }
    /// <summary>
    /// Finds the skill by the button's name, which PopulateMoves set to the skill name, and returns
    /// early if none matches. It then fills the title, description, video, input axes, condition
    /// text and cost fields.
    /// </summary>
    public override void OnButtonSelect(MenuButton target)
    {
        Skill selection = SkillTree.GetSkill(target.name);
        if (!selection) return;
        
        // Valid as an index into _itemButtons because both lists are built in the same order.
        _itemSelected = target.transform.GetSiblingIndex();

        titleField.text = selection.DisplayName;
        descriptionField.text = selection.Description;

        videoPlayer.source = VideoSource.Url;
        // The clip is loaded from the streaming-assets path; a skill without a demonstration video
        // hides the player.
        if(selection.DemonstrationVideo)
        {
            videoPlayer.url = CanvasUtility.GetStreamingAssetPath(selection.DemonstrationVideo);
            videoPlayer.gameObject.SetActive(true);
        }
        else
        {
            videoPlayer.gameObject.SetActive(false);
        }

        // Separator and axes are shown only when Axis1 is set, and the plus sign and second axis
        // only when Axis2 is set too.
        separator.gameObject.SetActive(selection.Axis1);
        axesRoot.gameObject.SetActive(selection.Axis1);
        axis1.Axis = selection.Axis1;
        axis1.Hold = selection.Axis1Hold;
        axis1.PositiveValue = selection.Axis1Positive;
        axis1.gameObject.SetActive(selection.Axis1);

        plusSign.gameObject.SetActive(selection.Axis2);
        axis2.Axis = selection.Axis2;
        axis2.Hold = selection.Axis2Hold;
        axis2.PositiveValue = selection.Axis2Positive;
        axis2.gameObject.SetActive(selection.Axis2);

        conditionField.text = selection.Condition;

        _itemButtons[_itemSelected].SetExclaim(false);

        // The learn prompt shows only when both currencies suffice. A short cost is wrapped in a
        // red TMP rich-text color tag, and each cost row shows only for a price above 0.
        if (!selection.Allocated)
        {
            learnPromptText.SetActive(EnoughMoneyFor(selection) && EnoughSkillPointsFor(selection));
            learnPromptButtonImg.SetActive(EnoughMoneyFor(selection) && EnoughSkillPointsFor(selection));
            string moneyCost = selection.Price.ToString();
            string skillPointCost = selection.PriceSkillPoints.ToString();

            moneyCostRoot.SetActive(selection.Price > 0);
            priceMoneyField.text = EnoughMoneyFor(selection) ? moneyCost : "<color=\"red\">" + moneyCost + "</color>";
            skillPointCostRoot.SetActive(selection.PriceSkillPoints > 0);
            priceSkillPointField.text = EnoughSkillPointsFor(selection) ? skillPointCost : "<color=\"red\">" + skillPointCost + "</color>";
        }
        else
        {
            learnPromptText.SetActive(false);
            learnPromptButtonImg.SetActive(false);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)rightColumn);
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)rightColumn);
    }

    /// <summary>
    /// Equal counts as enough: 50 currency against a price of 50 passes.
    /// </summary>
    bool EnoughMoneyFor(Skill s) => PlayerProfile.Current.currency >= s.Price;
    bool EnoughSkillPointsFor(Skill s) => PlayerProfile.Current.skillPoints >= s.PriceSkillPoints;

    public override void OnInputUpdated(InputProvider inputProvider)
    {
        base.OnInputUpdated(inputProvider);

        // Switches views, relabels the toggle, rebuilds the list and forces the scroll rect to
        // rebuild.
        if(InputProvider.ModifierSecondaryWeapon.ConsumePressedTrigger())
        {
            _viewModeTrainableMoves = !_viewModeTrainableMoves;
            toggleViewModeField.text = _viewModeTrainableMoves ? basicMovesString.GetLocalizedString() : learnableMovesString.GetLocalizedString();
            PopulateMoves();
            scrollRect.GetComponent<AutoScrollRect>().ForceRebuild(true);
        }
    }

    /// <summary>
    /// Plays cantLearnSound if the skill is already learned or unaffordable. Otherwise it hides the
    /// video and right column, writes the confirm text and opens the confirm menu with its button
    /// selected.
    /// </summary>
    protected override void OnButtonSubmit(MenuButton target)
    {
        Skill selection = SkillTree.GetSkill(target.name);

        if (selection.Allocated || !EnoughMoneyFor(selection) || !EnoughSkillPointsFor(selection))
        {
            cantLearnSound.Play();
            return;
        }

        videoPlayer.gameObject.SetActive(false);
        rightColumn.gameObject.SetActive(false);
        
        // The confirm prompt, a blank line, then the skill's display name.
        learnConfirmText.text = learnConfirmString.GetLocalizedString() + "\n\n" + selection.DisplayName;
        learnConfirmMenu.Open();
        confirmMenuButtonToSelect.Select();
    }

    /// <summary>
    /// UsedImplicitly marks it as reached without a code reference. It closes the confirm menu,
    /// restores the column and video, and instantly reselects the button at _itemSelected.
    /// </summary>
    [UsedImplicitly]
    public void OnLearnCancel()
    {
        learnConfirmMenu.Close();
        rightColumn.gameObject.SetActive(true);
        videoPlayer.gameObject.SetActive(true);
        SelectionUIMarker.MakeNextSelectionInstant();
        itemsUIContainer.GetChild(_itemSelected).GetComponent<ItemUI>().Select();
    }
    /// <summary>
    /// Learns the skill by button name, spends the price stored in the button's ItemUIData, and
    /// shows the button as learned. It then reselects the button and plays the sound and effect,
    /// refreshes every button, and finally raises MasteryAllocatedEvent.
    /// </summary>
    [UsedImplicitly]
    public void OnLearnConfirm()
    {
        learnConfirmMenu.Close();
        ItemUI itemUI = itemsUIContainer.GetChild(_itemSelected).GetComponent<ItemUI>();
        SkillTree.Learn(itemUI.name);

        Inventory.Spend(itemUI.Data.Price);
        Inventory.SpendSkillPoints(itemUI.Data.PriceSkillPoints);
        rightColumn.gameObject.SetActive(true);
        videoPlayer.gameObject.SetActive(true);

        itemUI.SetMoneyCostShown(false, default);
        itemUI.SetSkillPointCostShown(false, default);
        itemUI.SetGradientActive(true);
        
        SelectionUIMarker.MakeNextSelectionInstant();
        itemUI.Select();
        learnSound.Play();
        learnFX.Play();
        
        UpdateAllViews();
        EventCenter.Invoke(new MasteryAllocatedEvent());
    }
}
