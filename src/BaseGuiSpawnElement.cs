using UnityEngine;

/// <summary>
/// Base of the older NGUI interface elements that the main menu spawns.
/// </summary>
public class BaseGuiSpawnElement : MonoBehaviour
{
    public virtual void OnSpawn(MainMenu mainMenu)
    {
    }

    /// <summary>
    /// Every label below root takes the game's interface font.
    /// </summary>
    protected void SetupFonts(Transform root)
    {
        if (GlobalManager.Instance == null)
        {
            return;
        }

        UILabel[] labels = root.GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].trueTypeFont = GlobalManager.Instance.guiFont;
        }
    }
}
