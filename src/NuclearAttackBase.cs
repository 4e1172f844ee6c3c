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

    public string UniqueID { get { return uniqueID; } }
    public string AttackName { get { return attackName; } }
    public Sprite AtomicExplosionSprite { get { return atomicExplosionSprite; } }
    /// <summary>Days the preparation takes.</summary>
    public int PreparationTime { get { return preparationTime; } }

    public GlobalPlayer AttackerPlayer { get; set; }
    public GlobalPlayer TargetPlayer { get; set; }
    public War CurrentWar { get; set; }
    public int DaysToActivation { get; set; }
    public int WarheadsUsedToAttack { get; set; }

    /// <summary>Advances the preparation one day and fires the attack when it is done.</summary>
    public void HandlePreparation()
    {
        throw new NotImplementedException();
    }
}
