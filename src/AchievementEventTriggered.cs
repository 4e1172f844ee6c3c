using System;

/// <summary>
/// Unlocked once the event with this id has been triggered.
/// </summary>
[Serializable]
public class AchievementEventTriggered : Achievement
{
    public string eventId;

    public override bool IsAchieved(GlobalPlayer player)
    {
        return GlobalManager.Instance.events.WasEventAlreadyTriggered(eventId);
    }
}
