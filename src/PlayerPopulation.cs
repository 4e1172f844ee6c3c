/*
 * Holds a country's population and its growth rate. CalculatePopulationGrow rebuilds
 * PopulationGrow as the sum of the economic-development, unemployment, block-leader and
 * war-defender parts, and records each part on its display modifier. The block part comes from
 * RecalculateBlock, which weights the other members' growth by their population relative to the
 * leader's. That result is cached whenever PopulationFromBlockIntegrationModifier is set.
 * TotalPopulationGrow adds the externally set growth modifier and the NGO growth modifier on top.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.IO;
using System;

[Serializable]
public class PlayerPopulation : IntParameter
{
    /// <summary>
    /// Effect name for the block-integration parameter; it hides that effect's icons and sends its
    /// integrator values to RecalculateBlock.
    /// </summary>
    public const string BLOCK_INTEGRATOR = "PopulationFromBlockIntegrationModifier";

    private const string POPULATION_GROWTH = "POPULATION_GROWTH";
    private const string POPULATION_GROWTH_MOD = "POPULATION_GROWTH_MOD";
    private const string NGO_POPULATION_GROWTH_MOD = "NGO_POPULATION_GROWTH_MOD";
    private const string POPULATION_BLOCK_INTEGRATION_MODIFIER = "POPULATION_BLOCK_INTEGRATION_MODIFIER";
    private const string POPULATION_BLOCK_INTEGRATION_BONUS = "POPULATION_BLOCK_INTEGRATION_BONUS";


    private float populationGrow;
    private float populationGrowMod;
    private float ngoPopulationGrowMod;
    [SerializeField]
    private float populationFromBlockIntegrationModifier;
    private float populationGrowBlockIntegrationBonus;

    #region Modifiers calculation
    /// <summary>
    /// OnAfterModifiersCreated indexes StaticModificator by these values, so the list has to follow
    /// this order.
    /// </summary>
    public enum PopulationModificators
    {
        EconomicDevelopment,
        BlockBonus,
        Unemployed,
        WarDefender
    }

    private ParameterModifier EconomicDevelopmentModifier { get; set; }
    private ParameterModifier UnemploymentModifier { get; set; }
    private ParameterModifier BlockModifier { get; set; }
    private ParameterModifier WarModifier { get; set; }

    public override System.Type ModifierTypes
    {
        get { return typeof(PopulationModificators); }
    }

    public PlayerPopulation()
    { }

    public PlayerPopulation(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {
    }

    /// <summary>
    /// The copied PopulationGrow is replaced at once, because CalculatePopulationGrow assigns it
    /// from scratch.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        PlayerPopulation population = playerSource.Population;

        ParameterValue = population.ParameterValue;

        PopulationGrow = population.PopulationGrow;
        PopulationGrowMod = population.PopulationGrowMod;

        this.CalculatePopulationGrow();
    }

    #region IDeserializationCallback - load context


    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(POPULATION_GROWTH, PopulationGrow);
        info.AddValue(POPULATION_GROWTH_MOD, PopulationGrowMod);
        info.AddValue(POPULATION_BLOCK_INTEGRATION_MODIFIER, PopulationFromBlockIntegrationModifier);
        info.AddValue(POPULATION_BLOCK_INTEGRATION_BONUS, PopulationGrowBlockIntegrationBonus);
    }

    #endregion IDeserializationCallback - load context

    /// <summary>
    /// The property setter recalculates the bonus (0 while Owner is null). The stored bonus is then
    /// written straight to the field afterwards, so the saved value wins.
    /// </summary>
    public PlayerPopulation(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        PopulationGrow = info.GetSingle(POPULATION_GROWTH);
        PopulationGrowMod = info.GetSingle(POPULATION_GROWTH_MOD);
        PopulationFromBlockIntegrationModifier = info.GetSingle(POPULATION_BLOCK_INTEGRATION_MODIFIER);
        this.populationGrowBlockIntegrationBonus = info.GetSingle(POPULATION_BLOCK_INTEGRATION_BONUS);
    }

    #region Save/Load object
    /// <summary>
    /// Four floats follow the base data; LoadObject must read them in this order.
    /// </summary>
    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);

        writer.Write(PopulationGrow);
        writer.Write(PopulationGrowMod);
        writer.Write(PopulationFromBlockIntegrationModifier);
        writer.Write(PopulationGrowBlockIntegrationBonus);
    }

    /// <summary>
    /// Assigns both block fields directly, so no recalculation runs and the saved bonus is kept.
    /// </summary>
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);
        PopulationGrow = reader.ReadSingle();
        PopulationGrowMod = reader.ReadSingle();
        populationFromBlockIntegrationModifier = reader.ReadSingle();
        populationGrowBlockIntegrationBonus = reader.ReadSingle();
    }
    #endregion Save/Load Object

    #endregion Modifiers calculation

    public float PopulationGrow
    {
        get { return populationGrow; }
        private set { populationGrow = value; }
    }

    /// <summary>
    /// A write-only command: the getter always returns 0, and setting it hands the amount to
    /// Owner.AddPopulation.
    /// </summary>
    public int AddPopulationEqually
    {
        private get { return 0; }
        set
        {
            Owner.AddPopulation(value);
        }
    }

    public float PopulationGrowMod
    {
        get { return populationGrowMod; }
        set { populationGrowMod = value; }
    }

    public float NgoPopulationGrowMod
    {
        get { return ngoPopulationGrowMod; }
        set { ngoPopulationGrowMod = value; }
    }

    public float PopulationFromBlockIntegrationModifier
    {
        get { return populationFromBlockIntegrationModifier; }
        set
        {
            populationFromBlockIntegrationModifier = value;
            this.RecalculatePopulationFromBlock();
        }
    }

    /// <summary>
    /// A zero integration modifier forces the result to 0, whatever bonus is cached.
    /// </summary>
    public float PopulationGrowBlockIntegrationBonus
    {
        get
        {
            //prevent lazy calculation
            if (populationFromBlockIntegrationModifier == 0f)
                return 0f;

            return populationGrowBlockIntegrationBonus;
        }
    }

    /// <summary>
    /// Hides icons only for dynamic modifiers whose effect targets the block-integration parameter.
    /// </summary>
    public override bool CanShowModificatorIcons(ParameterModifierDynamic dynamicMod, GlobalPlayer selectedPlayer, PlayerProvince selectedProvince)
    {
        if (dynamicMod.CurrEffect.ParameterToModify == BLOCK_INTEGRATOR)
            return false;

        return true;
    }

    public override float GetBlockIntegratorValue(float modifierValue, string effectName)
    {
        if (effectName == BLOCK_INTEGRATOR)
        {
            return RecalculateBlock(modifierValue);
        }
        else
        {
            return base.GetBlockIntegratorValue(modifierValue, effectName);
        }
    }

    public float TotalPopulationGrow
    {
        get { return PopulationGrow + PopulationGrowMod + NgoPopulationGrowMod; }
    }

    public void ReloadPopulationGrow(float oldPopulaitonGrow)
    {
        PopulationGrow = oldPopulaitonGrow;
    }

    /// <summary>
    /// Refreshes only the display modifiers for unemployment and development; PopulationGrow itself
    /// is not changed.
    /// </summary>
    public override void CalculateValue()
    {
        float modifier = this.PlayerEconomy.Unemployment.GetUnemplyedToPopulationGrow();
        SetModifierValue(modifier, UnemploymentModifier);

        SetModifierValue(this.PlayerEconomy.EconomicDevelopment.EDLevel.populationGrowModyfier, EconomicDevelopmentModifier);
    }

    private Block PlayerBlock { get { return Owner.MemberOfBlock; } }
    private WarManager CurrentWarManager { get { return GlobalManager.Instance.war; } }
    private GlobalPlayerEconomy PlayerEconomy { get { return Owner.Economy; } }
    private WorldEconomy GlobalEconomy { get { return GlobalManager.Instance.economy; } }

    public void CalculatePopulationGrow()
    {
        // The float that SetModifierValue returns is used as each part's contribution, so the
        // display and the sum come from the same call.
        PopulationGrow = this.SetModifierValue(this.PlayerEconomy.EconomicDevelopment.EDLevel.populationGrowModyfier, EconomicDevelopmentModifier);

        float modifier = PlayerEconomy.Unemployment.GetUnemplyedToPopulationGrow();
        PopulationGrow += SetModifierValue(modifier, UnemploymentModifier);

        float newBlockIntegrationBonus = 0f;
        // Only the block leader receives the integration bonus; any other member gets 0 here.
        if (PlayerBlock != null && PlayerBlock.Leader == this.Owner)
        {
            newBlockIntegrationBonus = PopulationGrowBlockIntegrationBonus;
        }
        PopulationGrow += SetModifierValue(newBlockIntegrationBonus, BlockModifier);

        // Wojna.
        float warModifierResult = 0f;
        // Each war where the owner takes part and has negative progress adds
        // warDefenderToPopulationGrow once, so two losing theatres add it twice. Null wars and
        // null theatres are skipped.
        if (Owner.InWar)
        {
            for (int i = 0; i < Owner.RunningWars.Count; ++i)
            {
                if (Owner.RunningWars[i] == null || Owner.RunningWars[i].Theatre == null)
                    continue;

                TheatreOfWar theatre = Owner.RunningWars[i].Theatre;
                TheatreParticipator participator = theatre.GetParticipator(Owner);

                if (participator != null)
                {
                    int progress = theatre.GetProgressForParticipator(participator);

                    if (progress < 0)
                        warModifierResult += CurrentWarManager.warDefenderToPopulationGrow;
                }
            }
        }
        PopulationGrow += SetModifierValue(warModifierResult, WarModifier);
    }

    public void RecalculatePopulationFromBlock()
    {
        this.populationGrowBlockIntegrationBonus = RecalculateBlock(this.populationFromBlockIntegrationModifier);
    }

    /// <summary>
    /// Returns 0 without an owner or when the owner does not lead its block. Because
    /// leaderPopulationValue is a float, the ratio is not an integer division. For example, a
    /// member with 50 population, a leader with 200, total growth 2 and modifier 0.5 gives 0.25 × 2
    /// × 0.5 = 0.25. The absolute value means the positive check only drops zeros.
    /// </summary>
    public float RecalculateBlock(float modifier)
    {
        if (Owner == null)
            return 0f;

        Block playerBlock = Owner.MemberOfBlock;
        float result = 0;

        if (playerBlock != null && playerBlock.Leader == this.Owner)
        {
            GlobalPlayer leaderPlayer = playerBlock.Leader;
            float leaderPopulationValue = leaderPlayer.Population.ParameterValue;

            for (int i = 0; i < playerBlock.PlayersInBlock.Count; ++i)
            {
                if (playerBlock.PlayersInBlock[i] == leaderPlayer)
                    continue;

                // The member is not the leader, so its own recalculation takes no block bonus and
                // does not call back into this method.
                playerBlock.PlayersInBlock[i].Population.CalculatePopulationGrow();

                float ratio = playerBlock.PlayersInBlock[i].Population.ParameterValue / leaderPopulationValue;
                float value = Mathf.Abs(playerBlock.PlayersInBlock[i].Population.TotalPopulationGrow * ratio * modifier);


                if (value > 0)
                {
                    result += value;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Maps each modifier by its enum index rather than by declaration order, so BlockModifier
    /// comes from slot 1 and UnemploymentModifier from slot 2.
    /// </summary>
    protected override void OnAfterModifiersCreated()
    {
        EconomicDevelopmentModifier = this.StaticModificator[(int)PopulationModificators.EconomicDevelopment];
        UnemploymentModifier = this.StaticModificator[(int)PopulationModificators.Unemployed];
        BlockModifier = this.StaticModificator[(int)PopulationModificators.BlockBonus];
        WarModifier = this.StaticModificator[(int)PopulationModificators.WarDefender];
    }
}
