/*
 * Holds a player's tax rate, offsets to its allowed bounds and multipliers on the money it yields,
 * and turns the rate into integer income from the owner's GDP. The bounds are the owner's
 * EconomyControl limits shifted by MinTaxesMod and MaxTaxesMod. The rate is clamped into them
 * whenever it is set while an owner exists. Binary loading and definition loading both restore the
 * bound offsets before the rate, so the clamp sees the right limits.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using UnityEngine;
using System.IO;
using UnityEngine.Events;

[Serializable]
public class PlayerTaxes : BaseParameter
{
    /// <summary>
    /// Key under which GetObjectData writes the rate and the SerializationInfo constructor reads it
    /// back; both sides must use the same key.
    /// </summary>
    const string FLOAT_VALUE = "FLOAT_VALUE";

    const string TAX_INCOME_MOD = "TAX_INCOME_MOD";
    const string NGO_TAX_INCOME_MOD = "NGO_TAX_INCOME_MOD";
    const string MIN_TAX_MOD = "MIN_TAX_MOD";
    const string MAX_TAX_MOD = "MAX_TAX_MOD";


    [SerializeField]
    float taxRate;
    float minTaxesMod;
    float maxTaxesMod;

    public enum TaxesModificators { Basic, EconomiControlMin, EconomyControlMax, EconomyDevelopment }

    /// <summary>
    /// Both income multipliers start at 1, so GetIncome multiplies by 2 until either one is
    /// changed.
    /// </summary>
    float taxIncomeMod = 1;
    float ngoTaxIncomeMod = 1;

    
    public PlayerTaxes() 
    {
        
    }

    /// <summary>
    /// GetIncome needs GlobalEconomy, which only this constructor assigns, and only when
    /// GlobalManager.Instance exists.
    /// </summary>
    public PlayerTaxes(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner)
        : base(mappingType, owner)
    {
        if (GlobalManager.Instance != null)
        {
            Voting = GlobalManager.Instance.voting;
            GlobalEconomy = GlobalManager.Instance.economy;
        }
    }

    public PlayerTaxes(SerializationInfo info, StreamingContext context)
        :base(info, context)
    {
        FloatValue = info.GetSingle(FLOAT_VALUE);

        TaxIncomeMod = info.GetSingle(TAX_INCOME_MOD);
        MinTaxesMod = info.GetSingle(MIN_TAX_MOD);
        MaxTaxesMod = info.GetSingle(MAX_TAX_MOD);
    }

	public float FloatValue
	{
		get 
        {
            return taxRate;
		}

        // Without an owner the value is stored unclamped, because the bounds read
        // Owner.EconomyControl.
        set
        {
            taxRate = value;
            if (Owner != null)
            {
                LimitTaxesRate();
            }
        }
	}

    /// <summary>
    /// Lower bound for the rate: the owner's EconomyControl minimum plus the local offset, e.g.
    /// 0.10 + 0.05 = 0.15. Reading it needs a non-null Owner, as does MaxTaxes below.
    /// </summary>
    public float MinTaxes
    {
        get
        {
            return minTaxesMod + Owner.EconomyControl.MinTaxes;
        }
    }
    public float MaxTaxes
    {
        get
        {
            return maxTaxesMod + Owner.EconomyControl.MaxTaxes;
        }
    }

    public float TaxIncomeMod
    {
        get
        {
            return taxIncomeMod;
        }

        set
        {
            taxIncomeMod = value;
        }
    }

    public float NgoTaxIncomeMod
    {
        get
        {
            return ngoTaxIncomeMod;
        }
        set
        {
            ngoTaxIncomeMod = value;
        }
    }
    public float MinTaxesMod
    {
        get
        {
            return minTaxesMod;
        }

        set
        {
            minTaxesMod = value;
        }
    }

    public float MaxTaxesMod
    {
        get
        {
            return maxTaxesMod;
        }

        set
        {
            maxTaxesMod = value;
        }
    }

    VotingRules Voting { get; set; }
    WorldEconomy GlobalEconomy { get; set; }

    public override Type ModifierTypes { get { return typeof(TaxesModificators); } }
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(FLOAT_VALUE, FloatValue);

        info.AddValue(TAX_INCOME_MOD, TaxIncomeMod);
        info.AddValue(MIN_TAX_MOD, MinTaxesMod);
        info.AddValue(MAX_TAX_MOD, MaxTaxesMod);


    }

    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);
        // Read order must match SaveObject exactly: rate, income mod, min mod, max mod. The rate
        // is read before its limits but assigned after them, so with an owner it is clamped
        // against the loaded bounds.
        float rate = reader.ReadSingle();
        TaxIncomeMod = reader.ReadSingle();
        MinTaxesMod = reader.ReadSingle();
        MaxTaxesMod = reader.ReadSingle();
        FloatValue = rate;
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);
        writer.Write(FloatValue);
        writer.Write(TaxIncomeMod);
        writer.Write(MinTaxesMod);
        writer.Write(MaxTaxesMod);
    }

    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        PlayerTaxes tax = playerSource.TaxRate;
        TaxIncomeMod = tax.TaxIncomeMod;
        MinTaxesMod = tax.MinTaxesMod;
        MaxTaxesMod = tax.MaxTaxesMod;
        // The rate is assigned after Min/MaxTaxesMod, so its clamp uses the loaded bounds.
        FloatValue = tax.FloatValue;
    }

    /// <summary>
    /// Clamps the stored rate into [MinTaxes, MaxTaxes]; e.g. with bounds 0.15 and 0.4, a rate of
    /// 0.5 becomes 0.4 and 0.1 becomes 0.15.
    /// </summary>
    public void LimitTaxesRate()
    {
        taxRate = Mathf.Clamp(taxRate, MinTaxes, MaxTaxes);
    }

    /// <summary>
    /// Unlike the FloatValue setter, this clamps without checking Owner, so it needs an owner to be
    /// set.
    /// </summary>
    public void SetStartValue(float startValue)
    {
        taxRate = startValue;
        taxRate = Mathf.Clamp(taxRate, MinTaxes, MaxTaxes);
    }

    /// <summary>
    /// Floors GDP times the world's tax-to-money factor for the current rate times the sum of both
    /// multipliers; e.g. GDP 1000, factor 0.2 and multipliers 1 and 1 give floor(400) = 400.
    /// </summary>
    public int GetIncome()
    {
        //Wielokrotne mno¿enie przez floata powoduje zaokr¹glenie wartoœci wp³ywu z podatków  
        int income = Mathf.FloorToInt(Owner.Economy.GDP.ParameterValue * GlobalEconomy.GetMoneyIncomeFromTaxes(FloatValue) * (TaxIncomeMod + NgoTaxIncomeMod));
        return income;
    }
}
