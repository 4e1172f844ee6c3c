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
        RecalculateConditions();
    }

    /// <summary>Whether the owner met the conditions when they were last calculated.</summary>
    public bool ConditionsMet { get; private set; }

    /// <summary>The attacks, while the owner meets the conditions; none otherwise.</summary>
    public List<NuclearAttackBase> AvailableAttacks
    {
        get { return ConditionsMet ? Attacks : new List<NuclearAttackBase>(); }
    }

    /// <summary>
    /// Checks the conditions on the owner, folded from left to right: an AND condition joins the
    /// result so far, the first OR one replaces the starting true, a later one is OR-ed in.
    /// </summary>
    public void RecalculateConditions()
    {
        bool result = true;
        for (int i = 0; i < Conditions.Count; i++)
        {
            bool conditionResult = Conditions[i].CheckCondition(Owner);
            if (Conditions[i].ConditionConjunction == PropertyCondition.Conjunction.AND)
            {
                result = result && conditionResult;
            }
            else if (i == 0)
            {
                result = conditionResult;
            }
            else
            {
                result = result || conditionResult;
            }
        }
        ConditionsMet = result;
    }
}
