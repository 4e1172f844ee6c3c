using UnityEngine;

/// <summary>
/// Legacy (NGUI) icon bar of the layout editor.
/// </summary>
public class IconsBar : MonoBehaviour
{
}
