using System;

/// <summary>
/// One achievement of the achievements back end; the Achievement* types are its kinds.
/// </summary>
[Serializable]
public class Achievement
{
    public string id;

    /// <summary>
    /// Whether the human has earned it. A plain achievement is checked by the game when the
    /// deed is done, so it is earned then; its kinds test the player's state.
    /// </summary>
    public virtual bool IsAchieved(GlobalPlayer player)
    {
        return true;
    }
}
