using UnityEngine;

/// <summary>
/// A tab button of the mobile side menu.
/// </summary>
public class UiMobileSideTabButton : MonoBehaviour
{
}
