using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of a DataGrid: the texts of its cells in column order.
/// </summary>
public class SingleRow : MonoBehaviour
{
    public string getData(int column)
    {
        throw new NotImplementedException();
    }

    public void setData(List<string> data)
    {
        throw new NotImplementedException();
    }
}
