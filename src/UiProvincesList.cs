using UnityEngine;

/// <summary>
/// Provinces list of the side menu.
/// </summary>
public class UiProvincesList : MonoBehaviour
{
}
