using System;
using UnityEngine;

/// <summary>
/// Base of the older NGUI interface elements that the main menu spawns.
/// </summary>
public class BaseGuiSpawnElement : MonoBehaviour
{
    public virtual void OnSpawn(MainMenu mainMenu)
    {
    }

    protected void SetupFonts(Transform root)
    {
        throw new NotImplementedException();
    }
}
