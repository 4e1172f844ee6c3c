using System;
using UnityEngine;

/// <summary>
/// A tab of the older NGUI statistics window.
/// </summary>
public class TabButton : MonoBehaviour
{
    private bool active;

    public bool Active
    {
        get { return active; }
        set { throw new NotImplementedException(); }
    }
}
