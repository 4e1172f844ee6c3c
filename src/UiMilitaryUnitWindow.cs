/*
 * Shows one army unit's definition in a window: name, icon, count, costs, recruitment time,
 * upkeep, description and type, plus a row of attack bonuses against other unit kinds and a
 * modifier bar. Callers set CurrUnit and then call ShowWindow with buy and discard callbacks.
 * OnGuiUpdate rereads everything from CurrUnit whenever it runs, so the labels follow changes to
 * the unit while the window is open. The buy button is greyed when the army's power limit is
 * reached and is hidden in favour of a required-project panel while the unit is locked. Each
 * button runs its stored callback and then closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Class for showing the military unit and his details
/// </summary>
public class UiMilitaryUnitWindow : UiBaseWindow
{
    public Text unitName;
    public Image icon;
    public Text unitNumber;
    public Text moneyCost;
    public Text apCost;
    public Text timeToImpl;
    public Text moneyMaintence;
    public Text resourcesCost;
    public Text unitDescription;
    public Text unitType;
    public string buyButtonTooltipKey = "Army Limit";

    [Space]
    public GameObject atackModsRoot;
    public GameObject transportUnitDescription;
    public UiMilitaryUnitAttackMod unitModPrefab;

    [Space]
    public GameObject requiredProjectRoot;
    public UiProjectSelector requiredProject;

    [Space]
    public Button buyButton;
    public UiEffectIcon buyButtonTooltip;
    public Button discardButton;

    [Space]
    public UiParameterIconBar modifierIconBar;

    /// <summary>
    /// Pool of attack-bonus widgets reused by index across updates; entries are added but never
    /// removed here, and slots without a bonus to show are hidden.
    /// </summary>
    List<UiMilitaryUnitAttackMod> unitsMods = new List<UiMilitaryUnitAttackMod>();

    /// <summary>
    /// Stored by ShowWindow; either may be null, and both stay set after the window hides until the
    /// next ShowWindow replaces them.
    /// </summary>
    System.Action actionOnBuy;
    System.Action actionOnDiscard;

    ArmyUnit currUnit;

    string projectText = string.Empty;

    public ArmyUnit CurrUnit
    {
        set
        {
            currUnit = value;
        }
        get
        {
            return currUnit;
        }
    }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.MilitaryUnitWindow = this;
        // Registers this instance as the military unit window on UnityUiRoot, and localizes the
        // buy tooltip's title from buyButtonTooltipKey.
        buyButtonTooltip.NameText = LanguageManager.Instance.GetValue(buyButtonTooltipKey);
    }

    public void ClickBuy()
    {
        if (actionOnBuy != null)
        {
            actionOnBuy();
        }
        HideWindow();
    }
     
    public void ClickDiscard()
    {
        if (actionOnDiscard != null)
        {
            actionOnDiscard();
        }
        HideWindow();
    }

    public void ShowWindow(System.Action onPressBuyAction, System.Action onPressDiscardAction)
    {
        actionOnBuy = onPressBuyAction;
        actionOnDiscard = onPressDiscardAction;
        Show();
    }

    protected override void OnGuiUpdate()
    {
        // Nothing is redrawn until CurrUnit is set; the labels keep whatever they showed before.
        if (CurrUnit == null)
        {
            return;
        }

        MilitaryUnit currDescription = CurrUnit.UnitDeff;
        unitName.text = CurrUnit.UnitDeff.interialName;
        icon.sprite = currDescription.UnitSprite;

        unitNumber.text = CurrUnit.Number.ToString();
        
        CheckAndSetLabel(moneyCost, currDescription.GetRecruitmentCost(GlobalManager.Instance.Player));
        CheckAndSetLabel(resourcesCost, currDescription.resourcesCost);
        CheckAndSetLabel(apCost, currDescription.recruitmentAPPrice);
        CheckAndSetLabel(timeToImpl, CurrUnit.Army.GetUnitRecruitmentTime(currDescription));
        // Upkeep is a float rounded to an integer for display, so 12.6 shows as 13.
        CheckAndSetLabel(moneyMaintence, Mathf.RoundToInt(currDescription.maintainPrice));

        unitDescription.text = currDescription.description;
        unitType.text = currDescription.UnitTypeName;

        // The limit check runs first, but the lock check may then hide the buy button entirely, so
        // a locked unit shows the project panel whatever the limit says.
        HandleLimitUnit();
        HandleLockedUnit(currDescription);

        int unitModIndex = 0;
        SetObjectActive(transportUnitDescription, CurrUnit.UnitDeff.isTransportUnit);

        // Transport units show their own description panel and hide both the attack-bonus row and
        // the modifier bar.
        if (CurrUnit.UnitDeff.isTransportUnit)
        {
            modifierIconBar.ShowOnlyModifierInThisType = CurrUnit.UnitDeff.id;
            SetObjectActive(atackModsRoot, false);
            SetObjectActive(modifierIconBar.gameObject, false);
        }
        else
        {
            SetObjectActive(atackModsRoot, true);
            SetObjectActive(modifierIconBar.gameObject, true);
            // One widget slot per unit definition in game data, in the same order, so slot i
            // belongs to units[i]; unitModIndex advances in step with unitId.
            for (int unitId = 0; unitId < GlobalManager.Instance.Data.units.Count; unitId++)
            {
                UiMilitaryUnitAttackMod currMod = null;
                if (unitsMods.Count < unitModIndex + 1)
                {
                    currMod = AddUnitModIcon();
                }
                else
                {
                    currMod = unitsMods[unitModIndex];
                }

                // Finds this unit's bonus against units[unitId]; with no entry, fromEffects stays
                // 0 and the slot is hidden below.
                ArmyUnit.UnitVsUnitAtackModificator currModificator = CurrUnit.AttackModificators.Find(unit => unit.against == GlobalManager.Instance.Data.units[unitId]);
                int fromEffects = 0;
                if (currModificator != null)
                {
                    fromEffects = (int)currModificator.modificator;
                }

                // The shown value is the unit's overall attack mod plus the per-target one,
                // floored at 0; the per-target float is truncated first. TotalAttackMod 2 with -5
                // gives -3 and shows 0, with 3.7 gives 5.
                int TotalAttackMod = Mathf.Max(0, currUnit.TotalAttackMod + fromEffects);
                // Only targets that have an entry and are not transport units get a visible slot.
                if (currModificator != null && currModificator.against != null && !currModificator.against.isTransportUnit)
                {
                    currMod.gameObject.SetActive(true);
                    currMod.icon.sprite = GlobalManager.Instance.Data.units[unitId].UnitSprite;
                    currMod.attackBonus.text = TotalAttackMod.ToString();
                }
                else
                {
                    currMod.gameObject.SetActive(false);
                }
                unitModIndex++;
            }
        }


        // The modifier bar then shows dynamic modifiers targeting this unit definition's id, plus
        // attack-mod effects.
        modifierIconBar.ShowOnlyModifierInThisType = CurrUnit.UnitDeff.id;
    }

    /// <summary>
    /// Calls SetActive only when the state actually changes.
    /// </summary>
    private void SetObjectActive(GameObject currentObject, bool isActive)
    {
        if (currentObject.activeSelf != isActive)
        {
            currentObject.SetActive(isActive);
        }
    }

    private void HandleLimitUnit()
    {
        PlayerArmyPower limit = CurrUnit.Army.ArmyPower;
        int currNumberOfUnitInBuild = CurrUnit.Army.GetUnitNumberInBuild();

        // Units still in build count against the limit: with TotalPowerLimit 10 and ParameterValue
        // 8, two in build gives 10 >= 10 and disables buying, while one in build leaves it
        // enabled. The tooltip is shown only in the disabled state.
        if (limit.ParameterValue + currNumberOfUnitInBuild >= limit.TotalPowerLimit)
        {
            buyButton.enabled = false;
            buyButton.targetGraphic.color = Color.gray;
            buyButtonTooltip.showTooltip = true;
        }
        else
        {
            buyButton.enabled = true;
            buyButton.targetGraphic.color = Color.white;
            buyButtonTooltip.showTooltip = false;
        }
    }

    private void HandleLockedUnit(MilitaryUnit unitDefinition)
    {
        LanguageManager localizer = LanguageManager.Instance;
        if (unitDefinition == null)
        {
            return;
        }

        // Locked units swap the buy button for a panel naming the project that unlocks them,
        // looked up by unlockProjectId. When that lookup returns null, the panel is still shown
        // but not reloaded.
        bool isBuyable = GlobalManager.Instance.Player.Militarism.IsUnitUnlocked(unitDefinition);

        buyButton.gameObject.SetActive(isBuyable);
        requiredProjectRoot.SetActive(!isBuyable);

        if (!isBuyable)
        {
            Project project = GlobalManager.Instance.programs.GetProjectFromName(unitDefinition.unlockProjectId);
            if (project != null)
            {
                requiredProject.LoadProject(project, null, true);
            }
        }
    }

    string AttackToString(int attack)
    {
        if (attack > 0)
        {
            return string.Format("+{0}", attack);
        }
        else if(attack == 0)
        {
            return string.Empty;
        }

        return attack.ToString();
    }

    UiMilitaryUnitAttackMod AddUnitModIcon()
    {
        var icon = Instantiate(unitModPrefab);
        // Assigning transform.parent keeps the world transform, which can alter localScale under a
        // scaled root, so the scale is reset to one afterwards.
        icon.transform.parent = atackModsRoot.transform;
        icon.transform.localScale = Vector3.one;

        unitsMods.Add(icon);

        return icon;
    }

}
