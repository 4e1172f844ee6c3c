using UnityEngine;

/// <summary>
/// Base of the older NGUI menu items that show the human or the selected player.
/// </summary>
public class MenuItemView : MonoBehaviour
{
    [SerializeField]
    protected bool checkForHumanPlayer = true;
}
