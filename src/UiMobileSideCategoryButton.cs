using UnityEngine;

/// <summary>
/// A category button of the mobile side menu.
/// </summary>
public class UiMobileSideCategoryButton : MonoBehaviour
{
}
