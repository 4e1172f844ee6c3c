using System;
using UnityEngine;

/// <summary>
/// The start menu panel of the main menu scene.
/// </summary>
public class UiStartMenu : MonoBehaviour
{
    public void ShowMenu()
    {
        throw new NotImplementedException();
    }
}
