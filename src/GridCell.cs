using System;
using UnityEngine;

/// <summary>
/// One cell of a DataGrid; shows its stored text.
/// </summary>
public class GridCell : MonoBehaviour
{
    public string storedData;

    public void UpdateText()
    {
        throw new NotImplementedException();
    }

    public void HideIcons()
    {
        throw new NotImplementedException();
    }
}
