using UnityEngine;

/// <summary>
/// Marks an interface prefab that has a separate variant for mobile.
/// </summary>
public class UiElementToSpawn : MonoBehaviour
{
    [SerializeField]
    private GameObject alternativeMobilePrefab;

    public GameObject AlternativeMobilePrefab
    {
        get { return alternativeMobilePrefab; }
    }
}
