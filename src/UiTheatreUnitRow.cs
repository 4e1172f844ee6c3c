using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One unit type in a theatre window: the units in the theatre (with those on their way) out of
/// those that can be there; the slider sets how many are sent.
/// </summary>
public class UiTheatreUnitRow : MonoBehaviour
{
    public Text unitName;
    public Text unitNumber;
    public Slider slider;

    TheatreParticipator participator;

    public MilitaryUnit Unit { get; private set; }

    public void Setup(TheatreParticipator theatreParticipator, MilitaryUnit unit)
    {
        participator = theatreParticipator;
        Unit = unit;
        unitName.text = unit.interialName;
        Refresh();
    }

    public void Refresh()
    {
        int inTheatre = GetUnitsInTheatre();
        int max = inTheatre + participator.CurrentArmy.GetUnitsNrToTransport(true, Unit, participator.CurrentTheatre);
        slider.maxValue = max;
        slider.value = inTheatre;
        unitNumber.text = string.Format("{0}/{1}", inTheatre, max);
    }

    /// <summary>
    /// The slider's handler: sends units to the theatre or calls them back to the given number.
    /// </summary>
    public void SetUnitsNumber(float value)
    {
        int difference = Mathf.RoundToInt(value) - GetUnitsInTheatre();
        if (difference > 0)
        {
            participator.AddUnitsToTheatre(Unit, difference);
        }
        else if (difference < 0)
        {
            participator.RecallUnitFromTheatre(Unit, -difference);
        }
        Refresh();
    }

    int GetUnitsInTheatre()
    {
        TheatreUnits units = participator.CurrentArmy.GetTheatreUnit(Unit);
        return units.UnitsAmount + units.UnitInTransfer;
    }
}
