/*
 * Fills its own transform with one UiMilitaryUnitIcon per military unit available to the player
 * and keeps their counts current. An UpdateMe call that finds the icon map empty builds the icons.
 * Later calls read the player's units list and refresh each icon's button state, numbers and army.
 * unitsMap ties each unit definition to its icon and is the only record of which icons exist. When
 * a tutorial id is set, each icon also gets a tutorial button keyed by that id and the unit id.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiMilitaryUnitsView : UiBasicView
{
    public GameObject unitIconPrefab;

    /// <summary>
    /// Filled only by AddUnitIcon. Dictionary.Add throws on a duplicate key, so each unit can have
    /// just one icon.
    /// </summary>
    private Dictionary<MilitaryUnit, UiMilitaryUnitIcon> unitsMap = new Dictionary<MilitaryUnit, UiMilitaryUnitIcon>();
    [SerializeField]
    private string tutorialButtonId = string.Empty;
    private string tutorialButtonIdFormat = "{0}{1}";

    #region Unity events
    protected override void Awake()
    {
        base.Awake();
        UpdateMe();
    }
    #endregion

    public override void UpdateMe()
    {
        if (unitsMap.Count == 0)
        {
            //if dictionary have no units - initialize icons list
            PopulateGrid();
        }
        else
        {
            //use dictionary to update values of icons
            var map = PlayerInfo.GetUnitsList(checkForHumanPlayer);
            foreach (var v in map.Values)
            {
                UpdateUnitIcon(v.UnitDeff, v.AviableNumber, v.Number);
            }
        }
    }

    
    private void PopulateGrid()
    {
        // If player data isn't ready, nothing is created and the map stays empty, so the next
        // UpdateMe tries to populate again.
        if (!PlayerInfo.IsInitialized()) return;

        List<MilitaryUnit> availableUnits = PlayerInfo.GetAvailableMilitaryUnits();
        for (int i = 0; i < availableUnits.Count; i++)
        {
            var iConObj = AddUnitIcon( availableUnits[i]);
        }
    }

    private UiMilitaryUnitIcon AddUnitIcon( MilitaryUnit militaryUnit)
    {   //instantiator, it should implement spawning logic
        GameObject prefObj = Instantiate(unitIconPrefab);
        prefObj.transform.SetParent(transform);
        prefObj.transform.localScale = Vector3.one;
        UiMilitaryUnitIcon icon = prefObj.GetComponent<UiMilitaryUnitIcon>();
        if (icon != null)
        {
            icon.LoadUnit(militaryUnit);
            unitsMap.Add(militaryUnit, icon);
            if (!string.IsNullOrEmpty(tutorialButtonId))
            {
                UiTutorialButton tuObj = icon.gameObject.AddComponent<UiTutorialButton>();
                // With tutorialButtonId "units_" and unit id 3, this gives "units_3".
                tuObj.TutorialButtonId = string.Format(tutorialButtonIdFormat, tutorialButtonId, militaryUnit.id);
                tuObj.LoadReferences();
            }
        }
        return icon;
    }

    #region helper to set UiMilitaryUnitIcon
    private void UpdateUnitIcon(MilitaryUnit militaryUnit,int aviable, int total)
    {
        // Every unit in the units list must already have an icon from PopulateGrid; otherwise the
        // indexer throws KeyNotFoundException.
        UiMilitaryUnitIcon icon = unitsMap[militaryUnit];
        if (icon != null)
        {
            icon.EnableButton(checkForHumanPlayer);
            int number = PlayerInfo.GetUnitAvailableAmountInArmy(checkForHumanPlayer, militaryUnit);
            GlobalPlayer player = PlayerInfo.GetPlayer(checkForHumanPlayer);
            int numberInBlock;
            // The block number is shown only when the player belongs to a block. Otherwise it is 0
            // and SetNumber uses the plain format.
            bool showBlock = player != null && player.MemberOfBlock != null;
            if(showBlock)
            {
                numberInBlock = PlayerInfo.GetUnitAmountInBlock(checkForHumanPlayer, militaryUnit, true, false);
            }
            else
            {
                numberInBlock = 0;
            }
            
            icon.SetNumber(number, numberInBlock, showBlock);

            // Tooltip attack values come from the block leader's army when the player is in a
            // block, and from the player's own army otherwise.
            GlobalPlayer leader = player;
            if (player.MemberOfBlock != null)
            {
                leader = player.MemberOfBlock.Leader;
            }
            icon.RefreshUnit(leader.Army);
        }
    }

    #endregion
}
