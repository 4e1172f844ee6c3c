using System;

/// <summary>
/// Notification action: asks the player to strike the terrorists found, then starts the theatre.
/// </summary>
public class ConfirmTerrorismAttack : BaseAction
{
    public TerrorismManager.TerrorismPreparation CurrentPreparation { get; private set; }

    public ConfirmTerrorismAttack(TerrorismManager.TerrorismPreparation preparation)
    {
        CurrentPreparation = preparation;
    }

    public override void Execute()
    {
        throw new NotImplementedException();
    }
}
