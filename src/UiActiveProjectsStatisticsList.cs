using System;
using UnityEngine;

/// <summary>
/// List of the running projects in the statistics window.
/// </summary>
public class UiActiveProjectsStatisticsList : MonoBehaviour
{
    public void InitEvents()
    {
        throw new NotImplementedException();
    }
}
