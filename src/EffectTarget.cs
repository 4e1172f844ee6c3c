using DLC.NGO;

/// <summary>
/// A target of an event's effects: a player or an NGO organization.
/// </summary>
public class EffectTarget
{
    public enum ETargetType
    {
        PLAYER,
        ORGANIZATION
    }

    public EffectTarget(GlobalPlayer player)
    {
        TargetType = ETargetType.PLAYER;
        TargetPlayer = player;
    }

    public EffectTarget(Organization organization)
    {
        TargetType = ETargetType.ORGANIZATION;
        TargetOrganization = organization;
    }

    public ETargetType TargetType { get; private set; }

    public GlobalPlayer TargetPlayer { get; private set; }

    public Organization TargetOrganization { get; private set; }
}
