using System;
using UnityEngine;

/// <summary>
/// Full-screen waiting cover shown during loading.
/// </summary>
public class UiWaitingScreen : MonoBehaviour
{
    public static UiWaitingScreen Instance { get; private set; }

    public void Show()
    {
        throw new NotImplementedException();
    }

    public void Hide()
    {
        throw new NotImplementedException();
    }
}
