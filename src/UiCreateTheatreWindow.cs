using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window where the player commits units to a new theatre of war and accepts it.
/// </summary>
public class UiCreateTheatreWindow : UiBaseWindow
{
    public Text enemyName;
    public Text moneyCost;
    public Text apCost;
    public Text daysToStart;
    public Transform unitsRoot;
    public UiTheatreUnitRow unitRowPrefab;

    List<UiTheatreUnitRow> unitRows = new List<UiTheatreUnitRow>();
    TheatreOfWar currTheatre;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.CreateTheatreWindow = this;
    }

    /// <summary>
    /// One row per unit type for the player's side of the theatre, and what opening it cost.
    /// </summary>
    public void Show(TheatreOfWar theatre)
    {
        currTheatre = theatre;
        TheatreParticipator participator = theatre.GetParticipator(HumanPlayer);
        enemyName.text = participator.Opponent.Player.Country.interialName;
        CheckAndSetLabel(moneyCost, theatre.StartingMoneyCost);
        CheckAndSetLabel(apCost, theatre.StartingAPCost);
        CheckAndSetLabel(daysToStart, theatre.DayToExecute);

        List<MilitaryUnit> units = GlobalManager.Instance.Data.units;
        for (int i = 0; i < units.Count; i++)
        {
            if (unitRows.Count <= i)
            {
                UiTheatreUnitRow row = Instantiate(unitRowPrefab);
                row.transform.SetParent(unitsRoot);
                unitRows.Add(row);
            }
            unitRows[i].Setup(participator, units[i]);
        }
        Show();
    }

    protected override void OnGuiUpdate()
    {
        for (int i = 0; i < unitRows.Count; i++)
        {
            unitRows[i].Refresh();
        }
    }

    /// <summary>
    /// The accept button: the committed units set off and the theatre starts when they arrive.
    /// </summary>
    public void AcceptTheatre()
    {
        currTheatre.TheatreAccept(true);
        HideWindow();
    }
}
