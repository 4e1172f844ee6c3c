using System;
using UnityEngine;

/// <summary>
/// Table of statistics rows (older NGUI interface), sortable by column.
/// </summary>
public class DataGrid : MonoBehaviour
{
    public void addRow(SingleRowContainer row, SingleRowContainer.ViewType viewType)
    {
        throw new NotImplementedException();
    }

    public void UpdateData()
    {
        throw new NotImplementedException();
    }

    public void SortData(int column, GridCell headerCell)
    {
        throw new NotImplementedException();
    }
}
