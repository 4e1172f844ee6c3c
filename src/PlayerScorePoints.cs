/*
 * Holds a player's integer score plus a bonus the player earns as a block leader from the province
 * scores of the block's other members. Setting the modifier recomputes the bonus through
 * RecalculateBlock, and reading the bonus scales it by a global timeline multiplier. Changing the
 * score of a human-owned player re-sorts the global score ranking. Both save paths write the
 * modifier and the raw bonus after the base data, and the load paths read them back in that order.
 */
using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;


[Serializable]
public class PlayerScorePoints : IntParameter
{
    /// <summary>
    /// Effect names and modifier targets are compared against this value to route block-integration
    /// effects to this parameter.
    /// </summary>
    public const string BLOCK_INTEGRATOR = "ScoreFromBlockIntegrationModifier";
    private const string SCORE_FROM_BLOCK_INTEGRATION = "SCORE_FROM_BLOCK_INTEGRATION";
    private const string SCORE_BLOCK_INTEGRATION_BONUS = "SCORE_BLOCK_INTEGRATION_BONUS";

    
    [SerializeField]
    private float scoreFromBlockIntegrationModifier;
    private float scoreBlockIntegrationBonus;
    
    #region Constructors

    public PlayerScorePoints()
    {
    }

    public PlayerScorePoints(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {
    }

    public PlayerScorePoints(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // Assigning through the property recalculates the bonus, but the next line then replaces
        // that result with the stored bonus.
        ScoreFromBlockIntegrationModifier = info.GetSingle(SCORE_FROM_BLOCK_INTEGRATION);
        scoreBlockIntegrationBonus = info.GetSingle(SCORE_BLOCK_INTEGRATION_BONUS);
    }

    #endregion


    public float MultiplyScore
    {
        get { return 0f; }
        // The value is a fractional change applied to the current score and floored, e.g. 200 with
        // 0.25 gives 250.
        set { ParameterValue = Mathf.FloorToInt(ParameterValue * (1f + value)); }
    }

    public float ScoreFromBlockIntegrationModifier
    {
        get { return scoreFromBlockIntegrationModifier; }
        set
        {
            scoreFromBlockIntegrationModifier = value;
            RecalculateScoreFromBlock();
        }
    }

    public override int ParameterValue
    {
        get { return base.ParameterValue; }
        set
        {
            base.ParameterValue = value;

            if (Owner != null && Owner.IsHumanPlayer)
            {
                // Only human-owned scores trigger the rank re-sort.
                GlobalManager.Instance.Countries.SimpleSortScoreRank();
            }
        }
    }

    public float ScoreBlockIntegrationBonus
    {
        get
        {
            // A modifier of exactly zero makes the bonus read as zero, whatever value is stored.
            if (scoreFromBlockIntegrationModifier == 0f)
            {
                return 0f;
            }
            else
            {
                return scoreBlockIntegrationBonus * GlobalManager.Instance.Countries.ScoreTimelineMultiplier;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(SCORE_FROM_BLOCK_INTEGRATION, ScoreFromBlockIntegrationModifier);
        // This stores the raw bonus field, so a load restores the same raw value.
        info.AddValue(SCORE_BLOCK_INTEGRATION_BONUS, scoreBlockIntegrationBonus);
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);

        writer.Write(ScoreFromBlockIntegrationModifier);
        writer.Write(scoreBlockIntegrationBonus);
    }

    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);

        ScoreFromBlockIntegrationModifier = reader.ReadSingle();
        // Read after the modifier so the stored bonus wins over the one the setter just
        // recomputed.
        scoreBlockIntegrationBonus = reader.ReadSingle();
    }

    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);

        PlayerScorePoints score = playerSource.ScorePoints;
        // Only the definition's score value is taken here; the block fields keep their current
        // values.
        this.ParameterValue = score.ParameterValue;
    }

    public override bool CanShowModificatorIcons(ParameterModifierDynamic dynamicMod, GlobalPlayer selectedPlayer, PlayerProvince selectedProvince)
    {
        // Block-integration effects get no modifier icons.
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

    public void RecalculateScoreFromBlock()
    {
        scoreBlockIntegrationBonus = RecalculateBlock(scoreFromBlockIntegrationModifier);
    }

    public float RecalculateBlock(float modifier)
    {
        if (Owner == null)
        {
            return 0f;
        }

        Block block = Owner.MemberOfBlock;
        float bonusScore = 0f;

        // Only the leader earns a bonus; members and players outside a block get zero.
        if (block != null && block.Leader == Owner)
        {
            GlobalPlayer leader = block.Leader;

            for (int i = 0; i < block.PlayersInBlock.Count; i++)
            {
                // The leader's own provinces don't count toward the bonus.
                if (block.PlayersInBlock[i] == leader)
                {
                    continue;
                }

                int memberScore = block.PlayersInBlock[i].GetScoreFromProvinces();
                // Each member's share is rounded up, e.g. score 7 with modifier 0.3 gives 2.1,
                // then 3.
                int finalScore = Mathf.CeilToInt(memberScore * modifier);

                // Zero or negative shares are skipped, so the bonus never drops below zero.
                if (finalScore > 0)
                {
                    bonusScore += finalScore;
                }
            }
        }

        return bonusScore;
    }
}
