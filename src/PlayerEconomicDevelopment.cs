/*
 * Works out which economic development level a player is at, stored as index 0, 1 or 2 into the
 * world economy's level table, from the player's per-capita GDP. It then pushes that level's
 * figures into the player's basic HDI and into three static modifiers. The index is saved both
 * through SerializationInfo and through the binary reader and writer. LoadValues copies the index
 * from a player definition but then calls CheckEdLevel, which recomputes it from GDP. CheckEdLevel
 * passes the modifier properties bound in OnAfterModifiersCreated, so it relies on that step
 * having run first.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using System.IO;

[Serializable]
public class PlayerEconomicDevelopment : BaseParameter
{

    #region Constructor
    /// <summary>
    /// Needed for serializable interface.
    /// </summary>
    public PlayerEconomicDevelopment()
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public PlayerEconomicDevelopment(ParameterProvider.ParameterMappingType parameterMapping, GlobalPlayer owner) : base(parameterMapping, owner)
    {

    }
    #endregion

    #region SERIALIZATION_VARAIBLES
    private const string CURRENT_ED_LEVEL = "CURRENT_ED_LEVEL";
    #endregion

    /// <summary>
    /// Constructor for serialization.
    /// </summary>
    public PlayerEconomicDevelopment(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // The key must match the one written in GetObjectData.
        curEDlevel = (int)info.GetValue(CURRENT_ED_LEVEL, typeof(int));
    }

    #region Modifictors
    /// <summary>
    /// Each member's position is the index used in OnAfterModifiersCreated to pick a modifier from
    /// StaticModificator. Reordering the members changes which modifier each property binds to.
    /// </summary>
    public enum EDModificators
    {
        GdpGrowth,
        PopulationGrowth,
        BasicHDI
    }
    #endregion


    #region Serialization
    /// <summary>
    /// Stores class members to serialization.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);

        info.AddValue(CURRENT_ED_LEVEL, curEDlevel);
    }

    /// <summary>
    /// Load serializable fields
    /// </summary>
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);

        // Must read in the same order SaveObject writes: base fields first, then this int.
        curEDlevel = reader.ReadInt32();
    }

    /// <summary>
    /// Store serializable fields
    /// </summary>
    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);

        writer.Write(curEDlevel);
    }
    #endregion

    #region Properties Initialization
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        PlayerEconomicDevelopment source = playerSource.EconomicDevelopment;

        curEDlevel = source.GetEDLevelValue();
        // Overwrites the index copied just above with one recomputed from the owner's current GDP.
        CheckEdLevel();
    }
    #endregion

    [SerializeField]
    private int curEDlevel;

    public int GetEDLevelValue()
    {
        return curEDlevel;
    }

    /// <summary>
    /// Currrent ED level. 
    /// </summary>
    public EDlevel EDLevel
    {
        get
        {
            // Reads the level entry at the stored index. The setter below discards any value
            // assigned to it.
            return GlobalManager.Instance.economy.edLeveles[curEDlevel];
        }
        set
        {
            
        }
    }

    private WorldEconomy Economy
    {
        get
        {
            return GlobalManager.Instance.economy;
        }
    }
    #region Modifiers
    private ParameterModifier GdpGrowthModifier { get; set; }
    private ParameterModifier PopulationGrowthModifier { get; set; }
    private ParameterModifier BasicHDIModifier { get; set; }
    #endregion

    public override Type ModifierTypes
    {
        get { return typeof(EDModificators); }
    }

    /// <summary>
    /// Check and set current level of development based on GDP.
    /// </summary>
    public void CheckEdLevel()
    {
        var ed = Economy;
        var ownerGdp = Owner.Economy.GDP.PerCapita;
        
        // Clamp gdp ot two sign number
        ownerGdp *= TWO_DIGT_ROUND_MUL;
        // Rounds GDP to two decimals before comparing, e.g. 1234.567 becomes 123456.7, then
        // 123457, then 1234.57.
        ownerGdp = Mathf.Round(ownerGdp);
        ownerGdp /= TWO_DIGT_ROUND_MUL;

        // From highest to lowest.
        if (ownerGdp >= ed.edLeveles[2].minimumGDPpreCapita)
        {
            curEDlevel = 2;
        }
        else if (ownerGdp >= ed.edLeveles[1].minimumGDPpreCapita)
        {
            curEDlevel = 1;
        }
        else
        {
            curEDlevel = 0;
        }

        #region HDI
        int hdiBasic = EDLevel.hdiBasicLevel;
        
        Owner.Economy.HDI.HdiLevelBasic = hdiBasic;
        #endregion

        // Apply value to modifiers 
        SetModifierValue(EDLevel.gdpGrowModyfier, GdpGrowthModifier);
        SetModifierValue(EDLevel.populationGrowModyfier, PopulationGrowthModifier);

        // The same basic HDI value written into the owner's HDI is also applied to the modifier,
        // as a float.
        SetModifierValue((float)hdiBasic, BasicHDIModifier);
    }


    private const float TWO_DIGT_ROUND_MUL = 100f;

    protected override void OnAfterModifiersCreated()
    {
        // Binds each modifier by its enum index.
        GdpGrowthModifier = StaticModificator[(int)EDModificators.GdpGrowth];
        PopulationGrowthModifier = StaticModificator[(int)EDModificators.PopulationGrowth];
        BasicHDIModifier = StaticModificator[(int)EDModificators.BasicHDI];
    }

}
