using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One attack-bonus row in the unit window: the target unit's icon and the bonus.
/// </summary>
public class UiMilitaryUnitAttackMod : MonoBehaviour
{
    public Image icon;
    public Text attackBonus;
}
