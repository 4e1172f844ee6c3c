using UnityEngine;

/// <summary>
/// Effect filter button of the simplified projects list.
/// </summary>
public class UiProjectsFilter : MonoBehaviour
{
}
