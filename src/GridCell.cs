using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of a DataGrid; shows its stored text.
/// </summary>
public class GridCell : MonoBehaviour
{
    public string storedData;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private List<GameObject> icons = new List<GameObject>();

    public void UpdateText()
    {
        label.text = storedData;
    }

    public void HideIcons()
    {
        for (int i = 0; i < icons.Count; i++)
        {
            icons[i].SetActive(false);
        }
    }
}
