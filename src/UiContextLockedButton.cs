using UnityEngine;

/// <summary>
/// Added to every UiBasicView; locks the view's buttons by context.
/// </summary>
public class UiContextLockedButton : MonoBehaviour
{
}
