using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One kind of nuclear attack (a definition on the warheads manager, copied per player and war)
/// and, once chosen, its preparation against a target.
/// </summary>
[Serializable]
public class NuclearAttackBase
{
    /// <summary>
    /// What the result window and the side notification show after an attack.
    /// </summary>
    public class NuclearAttackPopup
    {
        public GlobalPlayer attacker;
        public GlobalPlayer defender;
        public float warmonger;
        public float enviroment;
        public NuclearAttackBase nuclearAttack;
        public bool attackWasSuccessful;
        public List<EffectValue> effectsValues;
    }

    [SerializeField]
    private string uniqueID = string.Empty;
    [SerializeField]
    private string attackName = string.Empty;
    [SerializeField]
    private Sprite atomicExplosionSprite;
    [SerializeField]
    private int preparationTime;
    [SerializeField]
    private int warheadsToUse;
    [SerializeField]
    private float successProbability;
    [SerializeField]
    private int warmonger;
    [SerializeField]
    private float environmentDamage;
    /// <summary>Effects on the target of a successful attack.</summary>
    [SerializeField]
    private List<EffectValue> effects = new List<EffectValue>();

    public string UniqueID { get { return uniqueID; } }
    public string AttackName { get { return attackName; } }
    public Sprite AtomicExplosionSprite { get { return atomicExplosionSprite; } }
    /// <summary>Days the preparation takes.</summary>
    public int PreparationTime { get { return preparationTime; } }
    /// <summary>Warheads the attack launches.</summary>
    public int WarheadsToUse { get { return warheadsToUse; } }

    public GlobalPlayer AttackerPlayer { get; set; }
    public GlobalPlayer TargetPlayer { get; set; }
    public War CurrentWar { get; set; }
    public int DaysToActivation { get; set; }
    public int WarheadsUsedToAttack { get; set; }

    /// <summary>Advances the preparation one day and fires the attack when it is done.</summary>
    public void HandlePreparation()
    {
        DaysToActivation++;
        if (DaysToActivation < PreparationTime)
        {
            return;
        }

        PlayerNuclearPotential attackerPotential = AttackerPlayer.NuclearPotential;
        // The target's defence lowers the chance the attacker's modifier raises.
        float chance = successProbability + attackerPotential.AttackProbabilityModifier - TargetPlayer.NuclearPotential.DefenceProbabilityModifier;
        bool attackWasSuccessful = UnityEngine.Random.value < chance;

        // The launched warheads are spent, and damage the environment and raise the attacker's
        // warmonger whether or not they hit.
        attackerPotential.RemoveWarheads(WarheadsUsedToAttack);
        attackerPotential.AddEnvironmentDamage = environmentDamage;
        AttackerPlayer.BadBoy.ParameterValue += warmonger;

        List<EffectValue> effectsValues = new List<EffectValue>();
        if (attackWasSuccessful)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                EffectValue effect = effects[i].GetCopy();
                effect.AppyCreate(TargetPlayer, AttackerPlayer, 0, alternativeName: AttackName);
                effect.ApplyStart(TargetPlayer, AttackerPlayer);
                effectsValues.Add(effect);
            }
        }

        NuclearAttackPopup popup = new NuclearAttackPopup()
        {
            attacker = AttackerPlayer,
            defender = TargetPlayer,
            warmonger = warmonger,
            enviroment = environmentDamage,
            nuclearAttack = this,
            attackWasSuccessful = attackWasSuccessful,
            effectsValues = effectsValues
        };
        GlobalManager.Instance.notificationCenter.PushNotification(new PopupNotification(popup, GameNotificationCategory.WAR));

        attackerPotential.SetPotentialOnCooldown();
        attackerPotential.ClearAttackPreparation();
    }

    /// <summary>A fresh copy of the definition, with no attacker, target or preparation.</summary>
    public NuclearAttackBase GetCopy()
    {
        NuclearAttackBase copy = (NuclearAttackBase)MemberwiseClone();
        copy.effects = new List<EffectValue>();
        for (int i = 0; i < effects.Count; i++)
        {
            copy.effects.Add(effects[i].GetCopy());
        }
        copy.AttackerPlayer = null;
        copy.TargetPlayer = null;
        copy.CurrentWar = null;
        copy.DaysToActivation = 0;
        copy.WarheadsUsedToAttack = 0;
        return copy;
    }
}
