using System;
using System.Collections.Generic;

/// <summary>
/// A player's nuclear options in one war: the attacks it could use and the conditions that decide
/// which of them are available.
/// </summary>
public class NuclearAttackOpponent
{
    public GlobalPlayer Owner { get; private set; }
    public War CurrentWar { get; private set; }
    public List<PropertyCondition> Conditions { get; private set; }
    public List<NuclearAttackBase> Attacks { get; private set; }

    public NuclearAttackOpponent(GlobalPlayer owner, War war, List<PropertyCondition> conditions, List<NuclearAttackBase> attacks)
    {
        Owner = owner;
        CurrentWar = war;
        Conditions = conditions;
        Attacks = attacks;
    }

    public List<NuclearAttackBase> AvailableAttacks
    {
        get { throw new NotImplementedException(); }
    }

    public void RecalculateConditions()
    {
        throw new NotImplementedException();
    }
}
