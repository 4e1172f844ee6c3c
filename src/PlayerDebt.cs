using System;
using System.Runtime.Serialization;
using UnityEngine;
using System.IO;

/// <summary>
/// Paramter which indicates how many monney does player have to pay back.
/// </summary>
[Serializable]
public class PlayerDebt : IntParameter
{
    #region Constructor
    /// <summary>
    /// Needed for serializable interface.
    /// </summary>
    public PlayerDebt() { }

    /// <summary>
    /// Constructor.
    /// </summary>
    public PlayerDebt(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {
        // Without a GlobalManager, Voting and GlobalEconomy stay null and GetMonthlyCosts will
        // throw.
        if (GlobalManager.Instance != null)
        {
            Voting = GlobalManager.Instance.voting;
            GlobalEconomy = GlobalManager.Instance.economy;
        }
    }
    #endregion


    #region SERIALIZATION_VARAIBLES
    private const string DEBT_INTREST_MOD = "DEBT_INTREST_MOD";
    private const string DEBT_LIMIT_MOD = "DEBT_LIMIT_MOD";
    #endregion

    /// <summary>
    /// Constructor for serialization.
    /// </summary>
    public PlayerDebt(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // This binary-formatter path does not set Voting or GlobalEconomy, so they stay null here
        // as well.
        DebtIntrestMod = info.GetSingle(DEBT_INTREST_MOD);
        DebtLimitMod = info.GetSingle(DEBT_LIMIT_MOD);
    }


    #region Modifictors
    public enum DebtModificators
    {
        EconomicControl
    }
    #endregion

    #region Serialization
    /// <summary>
    /// Stores class members to serialization.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);

        info.AddValue(DEBT_INTREST_MOD, DebtIntrestMod);
        info.AddValue(DEBT_LIMIT_MOD, DebtLimitMod);
    }

    /// <summary>
    /// Load serializable fields
    /// </summary>
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);

        // The read order must match the write order in SaveObject: interest mod, then limit mod.
        DebtIntrestMod = reader.ReadSingle();
        DebtLimitMod = reader.ReadSingle();
    }

    /// <summary>
    /// Store serializable fields
    /// </summary>
    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);

        writer.Write(DebtIntrestMod);
        writer.Write(DebtLimitMod);
    }
    #endregion

    #region Properties Initialization
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);

        var source = playerSource.Debt;

        ParameterValue = source.ParameterValue;
        DebtIntrestMod = source.DebtIntrestMod;
        DebtLimitMod = source.DebtLimitMod;
    }
    #endregion

    private float debtIntrestMod = 1f;
    /// <summary>
    /// Debt intrest modifier. 1 == 100%
    /// </summary>
    public float DebtIntrestMod
    {
        get { return debtIntrestMod; }
        set { debtIntrestMod = value; }
    }

    private float debtLimitMod = 1f;
    /// <summary>
    /// Maximum debt modifier 1 = 100%
    /// Propably not using.
    /// </summary>
    public float DebtLimitMod
    {
        get { return debtLimitMod; }
        set { debtLimitMod = value; }
    }


    private GlobalPlayerEconomy PlayerEconomy
    {
        get
        {
            return Owner.Economy;
        }
    }
    private VotingRules Voting { get; set; }
    private WorldEconomy GlobalEconomy { get; set; }

    public override Type ModifierTypes
    {
        get { return typeof(DebtModificators); }
    }

    /// <summary>
    /// Maximum money that player can pay.
    /// </summary>
    /// <returns></returns>
    public int GetMaximumPay()
    {
        // The most that can be paid is the smaller of cash and debt, so a payment never takes more
        // than what is owed.
        int money = Mathf.Min(PlayerEconomy.Money.ParameterValue, ParameterValue);
        return money;
    }

    /// <summary>
    /// Monthly costs beacouse of debt.
    /// </summary>
    public int GetMonthlyCosts()
    {
        // Interest rounds up, so any positive debt with a positive rate costs at least 1 per
        // month. Example: debt 1000, rate 0.02, mod 1, vote bonus 1.5 gives 30. The bonus uses the
        // clamped control level.
        return Mathf.CeilToInt((ParameterValue * (GlobalEconomy.debtMonthIntres * DebtIntrestMod * Voting.GetDebtBonus(Owner.EconomyControl.ParameterValueClamped))));
    }

    /// <summary>
    /// Reduce players debt.
    /// </summary>
    public void PayDebt(int value)
    {
        // All-or-nothing: a payment above either the cash or the debt is ignored rather than
        // reduced, so callers should cap it with GetMaximumPay first.
        if (PlayerEconomy.Money.ParameterValue < value || ParameterValue < value) return;

        ParameterValue -= value;
        PlayerEconomy.Money.ParameterValue -= value;

        // If human player - playsound.
        SoundsManager soundsManager = GlobalManager.Instance.SoundManager;

        if (Owner.IsHumanPlayer && soundsManager != null)
        {
            soundsManager.PlaySound(soundsManager.MoneyTakeSound);
        }
    }
}
