using System;
using UnityEngine;

/// <summary>
/// Pause and speed buttons of the calendar.
/// </summary>
public class UiTimeControlView : MonoBehaviour
{
    public static UiTimeControlView Instance { get; private set; }

    public void SetButtonsActive(bool active)
    {
        throw new NotImplementedException();
    }
}
