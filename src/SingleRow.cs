using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of a DataGrid: the texts of its cells in column order.
/// </summary>
public class SingleRow : MonoBehaviour
{
    private List<string> data = new List<string>();

    public string getData(int column)
    {
        return data[column];
    }

    /// <summary>
    /// The row's cells, in child order, show the values in the same order.
    /// </summary>
    public void setData(List<string> data)
    {
        this.data = data;
        GridCell[] cells = GetComponentsInChildren<GridCell>(true);
        for (int i = 0; i < cells.Length && i < data.Count; i++)
        {
            cells[i].storedData = data[i];
            cells[i].UpdateText();
        }
    }
}
