using System;
using UnityEngine;

/// <summary>
/// A two-state tab button of the interface.
/// </summary>
public class UITabButton : MonoBehaviour
{
    private bool active;

    public bool Active
    {
        get { return active; }
        set { throw new NotImplementedException(); }
    }
}
