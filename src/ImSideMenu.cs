using System;
using UnityEngine;

/// <summary>
/// The side menu; it can scroll to an element marked with SideMenuElementToTeleport.
/// </summary>
public class ImSideMenu : MonoBehaviour
{
    public static ImSideMenu Instance { get; private set; }

    public void TeleportToElement(string elementId)
    {
        throw new NotImplementedException();
    }
}
