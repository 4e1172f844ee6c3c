/*
 * Tracks a player's GDP as a clamped integer parameter and derives its growth rate from several
 * economic sources. GetGdpGrow sums default, tax, world economy, economy control, economic
 * development and industry growth, writing each into its static modifier. UpdateGdpGrow stores
 * that sum in GDPGrow. UpdateGDP then applies TotalGdpGrow, which also adds GDPGrowMod, the NGO
 * modifier and the block-leader bonus, to every province on the last day of a month or when
 * forced, and rebuilds the total and per-capita value. State is saved both through
 * SerializationInfo and through a binary writer and reader that use the same field order.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.IO;

[Serializable]
public class PlayerGDP : IntParameter
{
    /// <summary>
    /// Mappings read by GetValue: Gdp returns the integer value and GdpGrow returns TotalGdpGrow.
    /// </summary>
    public enum GdpElements
    {
        Gdp,
        GdpGrow
    }

    /// <summary>
    /// The order here matches the StaticModificator indices assigned in OnAfterModifiersCreated
    /// (EconomyControl 0 through EconomicDevelopment 6), so reordering one without the other binds
    /// the wrong modifiers.
    /// </summary>
    public enum GdpModificators
    {
        EconomyControl,
        Taxes,
        TradeEfficiency,
        WorldEconomyGrow,
        IndustryProfile,
        BlockLeader, 
		EconomicDevelopment
    }

    /// <summary>
    /// Effect name that GetBlockIntegratorValue routes to RecalculateBlock and that
    /// CanShowModificatorIcons hides.
    /// </summary>
    public const string BLOCK_INTEGRATOR = "GdpFromBlockIntegrationModifier";
    public const string GDP_GROW_MOD = "GDPGrowMod";
    public const string NGO_GDP_GROW_MOD = "NgoGDPGrowMod";
    public const string TOTAL_GDP_GROWTH = "TotalGdpGrow";

    /// <summary>
    /// SerializationInfo keys; renaming any of them stops previously saved data from loading into
    /// that field.
    /// </summary>
    private const string GDP_GROWTH = "GDP_GROWTH";
    private const string GDP_GROWTH_MOD = "GDP_GROWTH_MOD";
    private const string NGO_GDP_GROWTH_MOD = "NGO_GDP_GROWTH_MOD";
    private const string GDP_BLOCK_MODIFIER = "GDP_BLOCK_MODIFIER";
    private const string GDP_BLOCK_BONUS = "GDP_BLOCK_BONUS";
    private const string CURRENT_INDUSTRY_TO_GDP = "CURRENT_INDUSTRY_TO_GDP";


    #region Fields

    [SerializeField]
    private float gdpFromBlockIntegrationModifier = 0f;
    /// <summary>
    /// Cached result of RecalculateBlock, read through GdpGrowBlockIntegrationBonus.
    /// </summary>
    private float gdpGrowBlockIntegrationBonus = 0f;
    private float perCapita = 0f;

    private static string string_format = "F2";
    #endregion

    #region CTOR

    public PlayerGDP() : base()
    {
    }

    public PlayerGDP(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {
    }

    public PlayerGDP(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // The block modifier is set through its property, which recalculates the bonus; the next
        // line then replaces that result with the stored bonus, so these two lines must stay in
        // this order.
        GDPGrow = info.GetSingle(GDP_GROWTH);
        GDPGrowMod = info.GetSingle(GDP_GROWTH_MOD);
        GdpFromBlockIntegrationModifier = info.GetSingle(GDP_BLOCK_MODIFIER);
        this.gdpGrowBlockIntegrationBonus = info.GetSingle(GDP_BLOCK_BONUS);
        this.CurrentIndustryLevelToGDP = info.GetSingle(CURRENT_INDUSTRY_TO_GDP);
    }

    #endregion

    public override int ParameterValue
    {
        get
        {
            return base.currentValue;
        }

        // changed compares the unclamped input with the old value, so the string is refreshed only
        // on a difference, while modificators are recalculated on every assignment.
        set
        {
            bool changed = value != this.currentValue;
            this.currentValue = Mathf.Clamp(value, 0, MAX_STUFF_VALUE);
            if (changed)
            {
                this.SetStringValue();
            }
            this.CalculateModificators();
        }
    }

    /// <summary>
    /// Write-only effect hook: assigning forwards the amount to Owner.AddGDP, and reading always
    /// gives 0.
    /// </summary>
    public int GdpEqually
    {
        private get
        {
            return 0;
        }

        set
        {
            Owner.AddGDP(value);
        }
    }

    public float GDPGrow { get; private set; }

    public float GDPGrowMod { get; set; }

    public float NgoGDPGrowMod { get; set; }

    /// <summary>
    /// Write-only effect hook that scales each province's GDP by (1 + value), floored; for example
    /// 1000 with 0.1 becomes 1100, and with -0.25 becomes 750.
    /// </summary>
    public float GdpMultiplyInAllProvinces
    {
        get
        {
            return 0;
        }

        set
        {
            for (int i = 0; i < Owner.Provinces.Count; i++)
            {
                Owner.Provinces[i].GDP = Mathf.FloorToInt(Owner.Provinces[i].GDP * (1f + value));
            }
            ForceCalculateValue();
        }
    }

    public float GdpFromBlockIntegrationModifier
    {
        get
        {
            return gdpFromBlockIntegrationModifier;
        }

        set
        {
            this.gdpFromBlockIntegrationModifier = value;
            RecalculateGdpFromBlock();
        }
    }

    /// <summary>
    /// Reports zero whenever the modifier is zero, even if a bonus was cached earlier.
    /// </summary>
    public float GdpGrowBlockIntegrationBonus
    {
        get
        {
            if (gdpFromBlockIntegrationModifier == 0f)
            {
                return 0f;
            }
            return gdpGrowBlockIntegrationBonus;
        }
    }

    /// <summary>
    /// Returns a fraction rather than a percentage: 50 monthly cost against 1000 GDP gives 0.05.
    /// The float division yields infinity or NaN when GDP is 0.
    /// </summary>
    public float DebtServicePercentOfGDP
    {
        get
        {
            return (float)PlayerEconomy.Debt.GetMonthlyCosts() / PlayerEconomy.GDP.ParameterValue;
        }
    }

    public float PerCapita
    {
        get
        {
            return this.perCapita;
        }

        private set
        {
            this.perCapita = value;
        }
    }

    /// <summary>
    /// Used by UpdateGDP to grow provinces and by a block leader's RecalculateBlock to weigh this
    /// member's growth.
    /// </summary>
    public float TotalGdpGrow => GDPGrow + GDPGrowMod + GdpGrowBlockIntegrationBonus + NgoGDPGrowMod;

    protected PlayerTaxes TaxRate => PlayerEconomy.TaxRate;

    protected GlobalPlayerEconomy PlayerEconomy => Owner.Economy;

    protected WorldEconomy CurrentEconomy => GlobalManager.Instance.economy;

    protected Block PlayerBlock => Owner.MemberOfBlock;

    protected EDlevel EconomicDevelopmentLevel => PlayerEconomy.EconomicDevelopment.EDLevel;

    protected float CurrentIndustryLevelToGDP { get; set; }

    ParameterModifier EconomyControlModifier { get; set; }

    ParameterModifier EconomicDevelopmentModifier { get; set; }

    ParameterModifier TaxModifier { get; set; }

    ParameterModifier TradeEfficiencyModifier { get; set; }

    ParameterModifier WorldEconomyModifier { get; set; }

    ParameterModifier IndustryProfileModifier { get; set; }

    ParameterModifier BlockLeaderModifier { get; set; }

    public override Type ParameterFields
    {
        get
        {
            return typeof(GdpElements);
        }
    }

    public override Type ModifierTypes
    {
        get
        {
            return typeof(GdpModificators);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(GDP_GROWTH, GDPGrow);
        info.AddValue(GDP_GROWTH_MOD, GDPGrowMod);
        info.AddValue(GDP_BLOCK_MODIFIER, GdpFromBlockIntegrationModifier);
        // Writes the public property, so a zero block modifier saves a zero bonus regardless of
        // the cached value.
        info.AddValue(GDP_BLOCK_BONUS, GdpGrowBlockIntegrationBonus);
        info.AddValue(CURRENT_INDUSTRY_TO_GDP, this.CurrentIndustryLevelToGDP);
    }

    /// <summary>
    /// Reads fields in exactly the order SaveObject writes them.
    /// </summary>
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);
        this.GDPGrow = reader.ReadSingle();
        this.GDPGrowMod = reader.ReadSingle();
        this.GdpFromBlockIntegrationModifier = reader.ReadSingle();
        this.gdpGrowBlockIntegrationBonus = reader.ReadSingle();
        this.CurrentIndustryLevelToGDP = reader.ReadSingle();
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);
        writer.Write(GDPGrow);
        writer.Write(GDPGrowMod);
        writer.Write(GdpFromBlockIntegrationModifier);
        writer.Write(GdpGrowBlockIntegrationBonus);
        writer.Write(CurrentIndustryLevelToGDP);
    }

    /// <summary>
    /// GetGdpGrow is called only to push the current contributions into the static modifiers. Its
    /// return value is discarded, so GDPGrow keeps the value copied from the definition.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        var gdp = playerSource.GDP;
        ParameterValue = gdp.ParameterValue;
        GDPGrow = gdp.GDPGrow;
        GDPGrowMod = gdp.GDPGrowMod;
        this.CurrentIndustryLevelToGDP = gdp.CurrentIndustryLevelToGDP;
        GetGdpGrow();
    }

    public override bool CanShowModificatorIcons(ParameterModifierDynamic dynamicMod, GlobalPlayer selectedPlayer, PlayerProvince selectedProvince)
    {
        if (dynamicMod.CurrEffect.ParameterToModify == BLOCK_INTEGRATOR)
        {
            return false;
        }
        return true;
    }

    public override float GetBlockIntegratorValue(float modifierValue, string effectName)
    {
        if (effectName == BLOCK_INTEGRATOR)
        {
            return RecalculateBlock(modifierValue);
        }
        return base.GetBlockIntegratorValue(modifierValue, effectName);
    }

    /// <summary>
    /// Growth is refreshed before UpdateGDP because UpdateGDP multiplies provinces by TotalGdpGrow.
    /// </summary>
    public override void CalculateValue()
    {
        if (Owner == null)
        {
            return;
        }
        UpdateGdpGrow();
        UpdateGDP();
    }

    public void ForceCalculateValue()
    {
        CalculateValue();
    }

    protected override void OnAfterModifiersCreated()
    {
        // Indices assume StaticModificator was created in GdpModificators order.
        this.EconomyControlModifier = this.StaticModificator[0];
        this.TaxModifier = this.StaticModificator[1];
        this.TradeEfficiencyModifier = this.StaticModificator[2];
        this.WorldEconomyModifier = this.StaticModificator[3];
        this.IndustryProfileModifier = this.StaticModificator[4];
        this.BlockLeaderModifier = this.StaticModificator[5];
        this.EconomicDevelopmentModifier = this.StaticModificator[6];
    }

    public override object GetValue(int parameterMapping)
    {
        switch ((GdpElements)parameterMapping)
        {
            case GdpElements.Gdp:
                return ParameterValue;
            case GdpElements.GdpGrow:
                return TotalGdpGrow;
            default:
                // Unknown mappings yield null rather than throwing.
                return null;
        }
    }

    public void ReloadGDPGrow(float gdp)
    {
        GDPGrow = gdp;
    }

    public void SetGDPPerCapita(float gdpPerCapita)
    {
        PerCapita = gdpPerCapita;
    }

    public void RecalculateGdpFromBlock()
    {
        gdpGrowBlockIntegrationBonus = RecalculateBlock(gdpFromBlockIntegrationModifier);
    }

    /// <summary>
    /// Only a block leader earns a bonus. Each other member adds its TotalGdpGrow weighted by its
    /// GDP relative to the leader's and multiplied by modifier, and contributions that are zero or
    /// negative are dropped. Example: leader GDP 1000 and a member with 500 GDP growing 0.02, at
    /// modifier 0.5, give 0.02 × 0.5 × 0.5 = 0.005.
    /// </summary>
    public float RecalculateBlock(float modifier)
    {
        if (Owner == null)
        {
            return 0f;
        }
        var block = Owner.MemberOfBlock;
        float bonus = 0f;
        if (block != null && block.Leader == Owner)
        {
            GlobalPlayer cOwner = Owner;
            float cGdp = cOwner.Economy.GDP.ParameterValue;
            for (int i = 0; i < Owner.PlayersInBlock.Count; i++)
            {
                // The leader appears in its own member list and is skipped.
                if (Owner.PlayersInBlock[i] == cOwner)
                {
                    continue;
                }
                float oGDP = Owner.PlayersInBlock[i].Economy.GDP.ParameterValue;
                float weight = oGDP / cGdp;
                float oBonus = Owner.PlayersInBlock[i].Economy.GDP.TotalGdpGrow * weight * modifier;
                if (oBonus > 0)
                {
                    bonus += oBonus;
                }
            }
        }
        return bonus;
    }

    /// <summary>
    /// Returns the growth sum without the block bonus and NGO modifier, which TotalGdpGrow adds
    /// separately. When a tooltip is passed, each component is also written to its line.
    /// </summary>
    public float GetGdpGrow(UpperMenuElement tooltip = null)
    {
        bool tooltipNotNull = tooltip != null;

        var votingRules = GlobalManager.Instance.voting;
        float growSum = 0;

        float gdpGrow = CurrentEconomy.gdpDefaultGrow;
        growSum += gdpGrow;

        float gdpGrowthFromTaxes = SetModifierValue(CurrentEconomy.GetBonusFromTaxes(TaxRate.FloatValue), TaxModifier);
        growSum += gdpGrowthFromTaxes;

        float gdpGrowthWorldEconomy = SetModifierValue(CurrentEconomy.WorldGrow, WorldEconomyModifier);
        growSum += gdpGrowthWorldEconomy;

        float gdpGrowthEconomyControl = SetModifierValue(votingRules.GetGdpGrowBonus(Owner.EconomyControl.ParameterValueClamped), EconomyControlModifier);
        growSum += gdpGrowthEconomyControl;

        // A leader's bonus goes only into the block-leader modifier. Without a block the modifier
        // is reset to 0, and a non-leader member leaves it unchanged.
        if (PlayerBlock != null && PlayerBlock.Leader == Owner)
        {
            SetModifierValue(GdpGrowBlockIntegrationBonus, BlockLeaderModifier);
        }

        if (PlayerBlock == null)
        {
            SetModifierValue(0, BlockLeaderModifier);
        }
		
		float edLevelGrow = SetModifierValue(this.PlayerEconomy.EconomicDevelopment.EDLevel.gdpGrowModyfier, EconomicDevelopmentModifier);
		growSum += edLevelGrow;
		
        float industryGrow = this.PlayerEconomy.CurrentIndustryLevel.bonusToGdpGrow;

        // The industry loss term is added when either the resource requirement or the HDI
        // requirement is unmet.
        bool industryResourcesMeets = this.PlayerEconomy.IndustryLevelResourcesMeets && this.PlayerEconomy.IndustryLevelHDIMeets;
        if (!industryResourcesMeets)
        {
            industryGrow += this.PlayerEconomy.CurrentIndustryLevel.loseToGdpGrow;
        }

        SetModifierValue(industryGrow, IndustryProfileModifier);
        growSum += industryGrow;

        if (tooltipNotNull)
        {
            tooltip.AddTooltipLineFloat(0, gdpGrow, false, true, string_format);
            tooltip.AddTooltipLineFloat(1, gdpGrowthFromTaxes, false, true, string_format);
            tooltip.AddTooltipLineFloat(2, gdpGrowthWorldEconomy, false, true, string_format);
            tooltip.AddTooltipLineFloat(3, gdpGrowthEconomyControl, false, true, string_format);
            tooltip.AddTooltipLineFloat(4, GdpGrowBlockIntegrationBonus, false, true, string_format);
			tooltip.AddTooltipLineFloat(5, edLevelGrow, false, true, string_format);
            tooltip.AddTooltipLineFloat(6, industryGrow, false, true, string_format);
            tooltip.AddTooltipLineFloat(8, NgoGDPGrowMod, false, true, string_format);
        }

        return growSum;
    }

    /// <summary>
    /// Indexes the list as highest GDP first and skips ignoreTop entries at the top and ignoreLow
    /// at the bottom. Values between min and the middle entry map to 0 to 0.5 (red to yellow), and
    /// values above it map to 0.5 to 1 (yellow to green). Example: min 100, mid 300, max 900; a
    /// value of 200 gives 0.25, and 600 gives 0.75.
    /// </summary>
    public float CheckGdpSlider(out Color col, int ignoreLow = 0, int ignoreTop = 0)
    {
        var players = GlobalManager.Instance.economy.PlayersByEconomy;
        int count = players.Count - 1;
        var worldMaxIndex = Mathf.Clamp(ignoreTop, 0, count);
        var worldMinIndex = Mathf.Clamp(count - ignoreLow, worldMaxIndex, count);
        // Returns full green when the range collapses to one entry, when max is not positive, or
        // when max equals min, before any division is made.
        if (worldMinIndex == worldMaxIndex)
        {
            col = Color.green;
            return 1f;
        }

        var max = players[worldMaxIndex].Economy.GDP.ParameterValue;
        var min = players[worldMinIndex].Economy.GDP.ParameterValue;
        if (max <= 0 || max == min)
        {
            col = Color.green;
            return 1f;
        }
        float res = 0f;
        Color c = Color.red;
        // Middle index is measured from worldMaxIndex: indices 2 to 8 give 3 + 2 = 5.
        var midIndex = (worldMinIndex - worldMaxIndex) / 2;
        midIndex += worldMaxIndex;
        var mid = players[midIndex].Economy.GDP.ParameterValue;
        int dMin = mid - min;
        int dMax = max - mid;
        int value = ParameterValue;
        float f = 0f;
        if (value <= mid)
        {
            f = Mathf.Clamp01((float)(value - min) / dMin);
            c = Color.Lerp(Color.red, Color.yellow, f);
            res = f * 0.5f;
        }
        else
        {
            f = Mathf.Clamp01((float)(value - mid) / dMax);
            c = Color.Lerp(Color.yellow, Color.green, f);
            res = 0.5f + f * 0.5f;
        }
        col = c;
        return res;
    }

    #region Conditions

    /// <summary>
    /// Only countryId is used. The result is true when no player has that country id.
    /// </summary>
    [ConditionDescription(false, true, false, false)]
    public bool IsGdpGreaterThanOtherCountry(string countryId, float doNotUse, bool doNotUseBool)
    {
        GlobalPlayer otherPlayer = GlobalManager.Instance.Countries.GetPlayerFromCountryId(countryId);
        if (otherPlayer != null)
        {
            float gdp = otherPlayer.Economy.GDP.ParameterValue;
            return this.ParameterValue > gdp;
        }

        return true;
    }

    #endregion

    public void UpdateGdpGrow()
    {
        GDPGrow = GetGdpGrow();
    }

    /// <summary>
    /// Runs only on the last day of a month unless forced. ParameterValue is reset and rebuilt
    /// province by province, so each partial sum goes through the clamping setter. Each province
    /// adds only the integer part of its grown GDP.
    /// </summary>
    public void UpdateGDP(bool forceRecalculate = false)
    {
        if (GlobalManager.Instance.timer.CurrDayIsLastInTheMonth || forceRecalculate)
        {
            ParameterValue = 0;
            // update local regions growth
            for (int i = 0; i < Owner.Provinces.Count; i++)
            {
                Owner.Provinces[i].GDP = (Owner.Provinces[i].GDP * (1f + TotalGdpGrow));
                ParameterValue += (int)Owner.Provinces[i].GDP;
            }
            // Per capita and the economic development check both use the freshly summed GDP, so
            // they must follow the loop.
            PerCapita = (float)ParameterValue / Owner.Population.ParameterValue;
            PlayerEconomy.EconomicDevelopment.CheckEdLevel();
        }
    }
}
