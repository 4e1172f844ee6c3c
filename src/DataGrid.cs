using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Table of statistics rows (older NGUI interface), sortable by column.
/// </summary>
public class DataGrid : MonoBehaviour
{
    [SerializeField]
    private SingleRow rowPrefab;

    private readonly List<SingleRowContainer> rows = new List<SingleRowContainer>();

    private int sortColumn = -1;

    private bool sortAscending;

    public void addRow(SingleRowContainer row, SingleRowContainer.ViewType viewType)
    {
        row.Type = viewType;
        row.Row = NGUITools.AddChild(gameObject, rowPrefab.gameObject).GetComponent<SingleRow>();
        rows.Add(row);
    }

    /// <summary>
    /// Refills every row and keeps the last chosen order.
    /// </summary>
    public void UpdateData()
    {
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].UpdateData();
        }

        if (sortColumn >= 0)
        {
            ApplySort();
        }
    }

    /// <summary>
    /// Sorting the same column again reverses the order.
    /// </summary>
    public void SortData(int column, GridCell headerCell)
    {
        sortAscending = column == sortColumn ? !sortAscending : true;
        sortColumn = column;
        ApplySort();
    }

    private void ApplySort()
    {
        rows.Sort(CompareRows);
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].Row.transform.SetSiblingIndex(i);
        }

        UIGrid grid = GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.repositionNow = true;
        }
    }

    /// <summary>
    /// Cells holding numbers compare as numbers, others as text.
    /// </summary>
    private int CompareRows(SingleRowContainer row, SingleRowContainer nextRow)
    {
        string value = row.getCellValue(sortColumn);
        string nextValue = nextRow.getCellValue(sortColumn);
        float number;
        float nextNumber;
        int result;
        if (float.TryParse(value, out number) && float.TryParse(nextValue, out nextNumber))
        {
            result = number.CompareTo(nextNumber);
        }
        else
        {
            result = string.Compare(value, nextValue);
        }

        return sortAscending ? result : -result;
    }
}
