/*
 * Shows one military unit as a clickable icon with a name, a count label, a lock mark and an
 * attack tooltip. LoadUnit sets the unit whose sprite and name appear and resets the count to 0.
 * RefreshUnit stores the army that the tooltip reads from. SetNumber, ShowLockMark and
 * EnableButton then update the count, the lock and the button state. A click opens the player's
 * unit window unless the lock mark is showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiMilitaryUnitIcon : UiBasicView
{
    [SerializeField]
    private Image unitIcon = null;
    [SerializeField]
    private Text nameLabel = null;
    [SerializeField]
    private Text numberLabel = null;
    [SerializeField]
    private GameObject lockSprite = null;
    [SerializeField]
    private Image background = null;
    [SerializeField]
    private Sprite activeBackground = null;
    [SerializeField]
    private Sprite inactiveBackground = null;

    private MilitaryUnit unitDefinition = null;
    private Army currArmy = null;

    /// <summary>
    /// With showBlock set, a number of 5 and a block number of 12 give "5(12)". normalFormat
    /// ignores the second argument, so the same call gives "5".
    /// </summary>
    private readonly string blockFormat = "{0}({1})";
    private readonly string normalFormat = "{0}";

    #region Unity events
    protected override void Awake()
    {
        // Cached here so EnableButton can toggle it. When the object has no Button, EnableButton
        // changes nothing, not even the background sprite.
        CurrentButton = GetComponent<Button>();
        base.Awake();
    }
    #endregion

    private Button CurrentButton
    {
        get;
        set;
    }

    public void LoadUnit(MilitaryUnit munit)
    {
        unitIcon.sprite = munit.UnitSprite;
        nameLabel.text = munit.interialName;
        numberLabel.text = "0";
        unitDefinition = munit;
    }
    
    public void RefreshUnit(Army army)
    {
        currArmy = army;
    }
    
    public void ShowLockMark(bool lockUnit)
    {
        lockSprite.gameObject.SetActive(lockUnit);
    }

    public void EnableButton(bool enableButton)
    {
        if (CurrentButton != null)
        {
            CurrentButton.enabled = enableButton;
            if (enableButton)
            {
                background.sprite = activeBackground;
            }
            else
            {
                background.sprite = inactiveBackground;
            }
        }
    }

    public void SetNumber(int number, int numberInBlock, bool showBlock)
    {
        string numberFormat = showBlock ? blockFormat : normalFormat;

        numberLabel.text = string.Format(numberFormat, number.ToString(), numberInBlock.ToString());
    }

    public void ButtonAction()
    {
        GlobalManager gm = GlobalManager.Instance;

        // The lock state is read from the lock object's own active flag, which ShowLockMark sets,
        // so a visible lock blocks the click.
        if (!lockSprite.activeSelf)
        {
            gm.Player.Army.ShowUnitWindow(unitDefinition);
        }
    }

    protected override bool SetupTooltip()
    {
        // No tooltip is built until LoadUnit and RefreshUnit have both run, and never for
        // transport units.
        if (unitDefinition == null || currArmy == null || unitDefinition.isTransportUnit)
        {
            return false;
        }

        // Starts from an empty first line. One line is then appended for each non-transport enemy
        // found among the unit's battleModyfier entries.
        CurrTooltip.SetLine("", null);
        ArmyUnit armyUnit = currArmy.GetUnit(unitDefinition);
        WorldDataProvider worldDP = GlobalManager.Instance.WorldData;

        for (int i = 0; i < unitDefinition.battleModyfier.Count; i++)
        {
            MilitaryUnit enemy = worldDP.GetUnit(unitDefinition.battleModyfier[i].unitID);

            if (enemy == null || enemy.isTransportUnit)
            {
                continue;
            }

            // The value against an enemy is the army unit's total attack modifier, plus the unit's
            // basic bonus against that enemy, plus the army's bonus against it, clamped at 0. For
            // example, 2 + (-5) + 1 = -2 shows as "0", while 2 + 3 + 1 = 6 shows as "+6".
            int vsAttack = 0;
            vsAttack += armyUnit.TotalAttackMod;
            vsAttack += unitDefinition.GetBasicVsAttack(enemy);
            vsAttack += armyUnit.GetBonusAttackMod(enemy);
            vsAttack = Mathf.Max(0, vsAttack);
            string attackText = vsAttack > 0 ? string.Format("+{0}", vsAttack.ToString()) : vsAttack.ToString();

            CurrTooltip.AddLine(string.Format("{0} {1}", enemy.interialName, attackText), enemy.UnitSprite, false);
        }

        return true;
    }
}
