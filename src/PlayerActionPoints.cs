/*
 * Tracks a player's action points as an integer parameter and works out their monthly income and
 * expenses. Income adds province score points, an industry-level share of those points and a
 * population curve value, scales the sum by a global multiplier, then adds a flat bonus and the
 * NGO per-month points. Expenses add project costs (less the per-month points), stock-trading
 * costs and, for a block leader, block upkeep raised by the integration bonus. The block modifier,
 * integration bonus and per-month points are saved both through SerializationInfo keys and through
 * a binary writer/reader pair whose order must match.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

//
// PlayerActionPoints
// This class contains everything items that refer to the economy of the player. 
//
[Serializable]
public class PlayerActionPoints : IntParameter
{
    /// <summary>
    /// GetBlockIntegratorValue sends this effect name to RecalculateBlock and passes every other
    /// name on to the base class.
    /// </summary>
    public const string BLOCK_INTEGRATOR = "BlockMaintenanceActionPointsModifier";
    public const string ITERATIVE_ADDED_ACTION_POINTS = "IterativeAddedActionPointsPerMonth";

    /// <summary>
    /// The key names do not follow the property names: the MODIFIER key holds
    /// BlockMaintenanceActionPointsModifier and the BONUS key holds the integration bonus.
    /// </summary>
    private const string SCORE_BLOCK_INTEGRATION_MODIFIER = "SCORE_BLOCK_INTEGRATION_MODIFIER";
    private const string SCORE_BLOCK_INTEGRATION_BONUS = "SCORE_BLOCK_INTEGRATION_BONUS";
    private const string ITERATIVE_ADDED_ACTION_POINTS_PER_MONTH = "ITERATIVE_ADDED_ACTION_POINTS_PER_MONTH";
    private const string NGO_ITERATIVE_ADDED_ACTION_POINTS_PER_MONTH = "NGO_ITERATIVE_ADDED_ACTION_POINTS_PER_MONTH";

    [SerializeField]
    private float blockMaintenanceActionPointsModifier = 0f;
    [SerializeField]
    private int iterativeAddedActionPointsPerMonth = 0;

    /// <summary>
    /// Has no [SerializeField]; only RecalculateGdpFromBlock, the serialization constructor and
    /// LoadObject set it.
    /// </summary>
    private float blockMaintenaceBlockIntegrationBonus;
    [SerializeField]
    private int ngoIterativeAddedActionPointsPerMonth = 0;

    public PlayerActionPoints() : base()
    {
    }

    public PlayerActionPoints(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {
    }

    public PlayerActionPoints(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // The bonus and the modifier are read with no guard. Only the per-month value is wrapped,
        // so if that key is missing the error is logged and the field keeps its default of 0.
        blockMaintenaceBlockIntegrationBonus = info.GetSingle(SCORE_BLOCK_INTEGRATION_BONUS);
        BlockMaintenanceActionPointsModifier = info.GetSingle(SCORE_BLOCK_INTEGRATION_MODIFIER);
        try
        {
            IterativeAddedActionPointsPerMonth = (int)info.GetValue(ITERATIVE_ADDED_ACTION_POINTS_PER_MONTH, typeof(int));
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + " setting default values");
        }
    }

    public int NgoIterativeAddedActionPointsPerMonth
    {
        get
        {
            return ngoIterativeAddedActionPointsPerMonth;
        }
        set
        {
            ngoIterativeAddedActionPointsPerMonth = value;
        }
    }

    public float BlockMaintenanceActionPointsModifier
    {
        get
        {
            return blockMaintenanceActionPointsModifier;
        }
        set
        {
            blockMaintenanceActionPointsModifier = value;
        }
    }

    /// <summary>
    /// Returns 0 whenever the modifier is exactly 0, whatever bonus is stored. Saving writes
    /// through this getter, so a save made while the modifier is 0 stores a bonus of 0.
    /// </summary>
    public float BlockMaintenaceBlockIntegrationBonus
    {
        get
        {
            if (blockMaintenanceActionPointsModifier == 0)
            {
                return 0;
            }
            else
            {
                return blockMaintenaceBlockIntegrationBonus;
            }
        }
    }

    public int IterativeAddedActionPointsPerMonth
    {
        get
        {
            return iterativeAddedActionPointsPerMonth;
        }
        set
        {
            iterativeAddedActionPointsPerMonth = value;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(SCORE_BLOCK_INTEGRATION_BONUS, BlockMaintenaceBlockIntegrationBonus);
        info.AddValue(SCORE_BLOCK_INTEGRATION_MODIFIER, BlockMaintenanceActionPointsModifier);
        info.AddValue(ITERATIVE_ADDED_ACTION_POINTS_PER_MONTH, IterativeAddedActionPointsPerMonth);
    }

    /// <summary>
    /// Writes a float, a float, then an Int32 after the base data; LoadObject must read them back
    /// in the same order.
    /// </summary>
    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);

        writer.Write(BlockMaintenaceBlockIntegrationBonus);
        writer.Write(BlockMaintenanceActionPointsModifier);
        writer.Write(IterativeAddedActionPointsPerMonth);
    }

    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);

        // Reads into the backing field directly, so the getter's zero-modifier rule is not applied
        // on load.
        blockMaintenaceBlockIntegrationBonus = reader.ReadSingle();
        BlockMaintenanceActionPointsModifier = reader.ReadSingle();
        IterativeAddedActionPointsPerMonth = reader.ReadInt32();
    }

    /// <summary>
    /// Copies the parameter value and both per-month counts from the definition; the modifier and
    /// bonus are not copied. The two calculations run without tooltips and their results are
    /// discarded. Income still writes Owner.CurIndustryLevelToAP.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);

        PlayerActionPoints source = playerSource.ActionPoints;
        ParameterValue = source.ParameterValue;
        IterativeAddedActionPointsPerMonth = source.IterativeAddedActionPointsPerMonth;
        NgoIterativeAddedActionPointsPerMonth = source.ngoIterativeAddedActionPointsPerMonth;

        GetActionPointsIncome();
        GetActionPointsExpenses();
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

    /// <summary>
    /// Example: provinces give 10, industry factor 0.2 adds Round(2)=2, population curve adds 3,
    /// giving 15. A multiplier of 2 gives 30, then basic bonus 5 and NGO 1 give 36. The flat bonus
    /// and NGO points are added after the multiplier, so they are never scaled.
    /// </summary>
    public int GetActionPointsIncome(UpperMenuElement tooltip = null)
    {
        bool needsTooltip = tooltip != null;
        int provincesActionPoints = 0;

        GameStartData data = GlobalManager.Instance.Data.others;
        float multiplierCost = data.actionPointsMultiplier;

        GlobalPlayerEconomy globalPlayerEconomy = Owner.Economy;
        int actionPointResults = 0;

        for (int provinceIndex = 0; provinceIndex < Owner.Provinces.Count; ++provinceIndex)
        {
            PlayerProvince playerProvince = Owner.Provinces[provinceIndex];
            // Provinces that are null or have no Prov add nothing.
            if (playerProvince != null && playerProvince.Prov != null)
                provincesActionPoints += playerProvince.Prov.scorePoints;
        }

        actionPointResults += provincesActionPoints;

        // The factor is reset from the current industry level on every call before the penalty is
        // added, so repeated calls do not stack the penalty.
        Owner.CurIndustryLevelToAP = Owner.Economy.CurrentIndustryLevel.bonusToActionPoint;

        if (!globalPlayerEconomy.IndustryLevelResourcesMeets || !globalPlayerEconomy.IndustryLevelHDIMeets)
            Owner.CurIndustryLevelToAP += globalPlayerEconomy.CurrentIndustryLevel.loseToActionPoints;

        // Only the province points are scaled by the industry factor, because population has not
        // been added yet.
        int industryLevelBonus = Mathf.RoundToInt(Owner.CurIndustryLevelToAP * actionPointResults);
        actionPointResults += industryLevelBonus;

        float populationAmount = Owner.Population.ParameterValue;
        // Population is scaled by the configured multiplier before the curve is evaluated, and the
        // curve result is rounded to a whole number.
        float actionPointsAmount =
            data.populationToActionPointsModifier.Evaluate(populationAmount * data.populationMultiplierForPopulationActionPointsModifier);
        int actionPointsBonusFromPopulation = Mathf.RoundToInt(actionPointsAmount);
        actionPointResults += actionPointsBonusFromPopulation;

        actionPointResults = GlobalPlayer.Round(actionPointResults * multiplierCost);

        int basicActionPointsBonus = GlobalManager.Instance.data.others.basicActionPointsBonus;
        actionPointResults += basicActionPointsBonus;

        int iterativeAddedActionPoints = NgoIterativeAddedActionPointsPerMonth;
        actionPointResults += iterativeAddedActionPoints;

        // Each tooltip component is multiplied and rounded on its own, so the lines can differ by
        // rounding from the total returned. The basic and NGO lines are shown unscaled, as in the
        // total.
        if (needsTooltip)
        {
            tooltip.AddTooltipLine((int)UpperMenuElement.TooltipIconTypes.IncomeActionPointsBasic,
                basicActionPointsBonus);
            tooltip.AddTooltipLine((int)UpperMenuElement.TooltipIconTypes.IncomeActionPointsProvinces,
                GlobalPlayer.Round(provincesActionPoints * multiplierCost));
            tooltip.AddTooltipLine((int)UpperMenuElement.TooltipIconTypes.IncomeProductionBlock,
                GlobalPlayer.Round(industryLevelBonus * multiplierCost));
            tooltip.AddTooltipLine((int)UpperMenuElement.TooltipIconTypes.IncomeActionPointsPopulation,
                GlobalPlayer.Round(actionPointsBonusFromPopulation * multiplierCost));
            tooltip.AddTooltipLine((int)UpperMenuElement.TooltipIconTypes.IncomeActionPointsNgo, iterativeAddedActionPoints);
        }

        return actionPointResults;
    }

    /// <summary>
    /// The expense sum can fall if IterativeAddedActionPointsPerMonth is larger than ProjectAPCost,
    /// because the project term then goes negative.
    /// </summary>
    public int GetActionPointsExpenses(UpperMenuElement tooltip = null)
    {
        bool needsTooltip = tooltip != null;
        GlobalPlayerEconomy globalPlayerEconomy = Owner.Economy;
        Block memberOfBlock = Owner.MemberOfBlock;

        int upkeepPoints = 0;

        // Here IterativeAddedActionPointsPerMonth offsets project cost. Income uses the separate
        // NGO count.
        int projectActionPoints = globalPlayerEconomy.ProjectAPCost - IterativeAddedActionPointsPerMonth;
        upkeepPoints += projectActionPoints;

        PlayerStockExchange stockExchange = globalPlayerEconomy.StockExchange;
        int operationTrading = 0;

        if (stockExchange.IsStockExchangeOpen)
        {
            operationTrading = stockExchange.StockManager.ActionPointsCosts;
            upkeepPoints += operationTrading;
        }

        int blockMaintenance = 0;

        // Block upkeep is charged only to the block's leader; ordinary members and players outside
        // a block pay 0.
        if (memberOfBlock != null && memberOfBlock.Leader == Owner)
        {
            blockMaintenance = memberOfBlock.GetBlockCosts(false);
            // Example: block costs 40 with a bonus of 0.25 gives 40 + RoundToInt(10) = 50.
            blockMaintenance += Mathf.RoundToInt(blockMaintenance * BlockMaintenaceBlockIntegrationBonus);
            upkeepPoints += blockMaintenance;
        }

        if (needsTooltip)
        {
            tooltip.AddTooltipLine((int)UpperMenuElement.TooltipIconTypes.ExpensesProjects,
                projectActionPoints, true);
            tooltip.AddTooltipLine((int)UpperMenuElement.TooltipIconTypes.ExpensesOperation,
                operationTrading, true);
            tooltip.AddTooltipLine((int)UpperMenuElement.TooltipIconTypes.ExpensesBlock,
                blockMaintenance, true);
        }


        return upkeepPoints;
    }

    /// <summary>
    /// RecalculateBlock returns its argument unchanged, so this sets the stored bonus equal to the
    /// current modifier.
    /// </summary>
    public void RecalculateGdpFromBlock()
    {
        blockMaintenaceBlockIntegrationBonus = RecalculateBlock(BlockMaintenanceActionPointsModifier);
    }

    public float RecalculateBlock(float modifier)
    {
        return modifier;
    }
}
