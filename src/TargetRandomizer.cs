/*
 * Chooses target players for an effect from a pool of players filtered by a list of conditions.
 * CalculateTargets resolves the pool, which is either all countries or only the receiver's block.
 * It tests each player with HandleSinglePlayer, which applies neighbour filtering and combines the
 * conditions left to right, and can reduce the result to one random target. SelectedTargets is
 * rebuilt on each call and holds the outcome, and FillSettings copies the settings and current
 * selection into another instance.
 */
using System.Collections.Generic;

using UnityEngine;


[System.Serializable]
public class TargetRandomizer
{

    public enum ETargetType
    {
        Countries,
        Organizations
    }

    [SerializeField] private bool requiresTarget;
    [SerializeField] private bool randomizeOneTarget;
    [SerializeField] private bool useOnlyBlockMembers;
    [SerializeField] private bool useOnlyNeighbours;
    [SerializeField] private bool eventReceiverCanBeSelected;

    /// <summary>
    /// Overwritten by each condition check, so after HandleSinglePlayer it holds the id from the
    /// last condition checked; CalculateTargets clears it first.
    /// </summary>
    private string temporaryTargetId;
    public List<PropertyCondition> targetPlayerConditions = new List<PropertyCondition>();

    public List<PropertyCondition> TargetPlayerConditions
    {
        get { return targetPlayerConditions; }
        set { targetPlayerConditions = value; }
    }

    public List<EffectTarget> SelectedTargets
    {
        get;
        set;
    }

    protected GlobalManager CurrentGlobalManager
    {
        get;
        private set;
    }

    protected GlobalPlayer HumanPlayer
    {
        get;
        private set;
    }

    protected List<GlobalPlayer> PlayersList
    {
        get;
        private set;
    }

    public bool RequiresTarget
    {
        get
        {
            return requiresTarget;
        }
        set
        {
            requiresTarget = value;
        }

    }

    public bool RandomizeOneTarget
    {
        get
        {
            return randomizeOneTarget;
        }
        set
        {
            randomizeOneTarget = value;
        }
    }

    public bool UseOnlyBlockMembers
    {
        get
        {
            return useOnlyBlockMembers;
        }
        set
        {
            useOnlyBlockMembers = value;
        }
    }

    public bool UseOnlyNeighbours
    {
        get
        {
            return useOnlyNeighbours;
        }
        set
        {
            useOnlyNeighbours = value;
        }
    }

    public bool EventReceiverCanBeSelected
    {
        get { return eventReceiverCanBeSelected; }
        set { eventReceiverCanBeSelected = value; }
    }


    /// <summary>
    /// With no conditions the selection stays empty rather than taking every player. The receiver
    /// itself is skipped unless EventReceiverCanBeSelected is set.
    /// </summary>
    public virtual void CalculateTargets(GlobalPlayer eventReceiverPlayer)
    {
        SetupReferences(eventReceiverPlayer);
        this.SelectedTargets = new List<EffectTarget>();

        temporaryTargetId = null;
        if (this.TargetPlayerConditions == null || TargetPlayerConditions.Count == 0)
            return;

        for (int i = 0; i < PlayersList.Count; i++)
        {
            if (EventReceiverCanBeSelected || PlayersList[i] != eventReceiverPlayer)
            {
                if (HandleSinglePlayer(eventReceiverPlayer, PlayersList[i]))
                {
                    EffectTarget target = new EffectTarget(PlayersList[i]);
                    SelectedTargets.Add(target);
                }
            }
        }

        // Narrowing runs after all matches are gathered, so the single target is drawn uniformly
        // from them.
        if (this.randomizeOneTarget)
            SetRandomTarget();
    }

    /// <summary>
    /// Copies the flags and a new list holding the same EffectTarget objects;
    /// targetPlayerConditions is not copied.
    /// </summary>
    protected void FillSettings(TargetRandomizer result)
    {
        result.RequiresTarget = RequiresTarget;
        result.RandomizeOneTarget = RandomizeOneTarget;
        result.UseOnlyBlockMembers = UseOnlyBlockMembers;
        result.UseOnlyNeighbours = UseOnlyNeighbours;
        result.EventReceiverCanBeSelected = EventReceiverCanBeSelected;
        result.SelectedTargets = SelectedTargets != null ? new List<EffectTarget>(SelectedTargets) : null;
    }

    private void SetupReferences(GlobalPlayer eventReceiver)
    {
        CurrentGlobalManager = GlobalManager.Instance;
        HumanPlayer = GlobalManager.Instance.Player;
        // With UseOnlyBlockMembers set and a receiver outside any block, the pool is empty and no
        // target can be found.
        if (!UseOnlyBlockMembers)
        {
            PlayersList = GlobalManager.Instance.Countries.Gplayers;
        }
        else
        {
            if (eventReceiver != null && eventReceiver.MemberOfBlock != null)
                PlayersList = eventReceiver.MemberOfBlock.PlayersInBlock;
            else
                PlayersList = new List<GlobalPlayer>();
        }
    }

    protected void SetRandomTarget()
    {
        if (SelectedTargets != null && SelectedTargets.Count > 0)
        {
            // The index is 0..Count-1 because the integer upper bound is exclusive.
            int randIndex = UnityEngine.Random.Range(0, SelectedTargets.Count);
            EffectTarget oldTarget = SelectedTargets[randIndex];
            SelectedTargets.Clear();
            SelectedTargets.Add(oldTarget);
        }
    }

    private bool HandleSinglePlayer(GlobalPlayer eventReceiverPlayer, GlobalPlayer currentTargetPlayer)
    {
        bool result = true;
        this.temporaryTargetId = null;
        PropertyCondition prev = null;
        // Neighbour filtering runs before any condition, so a non-adjacent player is rejected
        // whatever the conditions say.
        if (UseOnlyNeighbours && !eventReceiverPlayer.HasAdjacentProvinces(currentTargetPlayer))
            return false;

        for (int i = 0; i < TargetPlayerConditions.Count; i++)
        {
            bool conditionApplied = TargetPlayerConditions[i].CheckCondition(currentTargetPlayer, out temporaryTargetId);

            if (prev == null)
            {
                result = conditionApplied;
            }
            else
            {
                // The conjunction comes from the previous condition and is applied left to right
                // with no precedence: for A(AND), B(OR), C the result is (A && B) || C. Every
                // condition is evaluated, with no short circuit.
                if (prev.ConditionConjunction == PropertyCondition.Conjunction.AND)
                    result = result && conditionApplied;
                else
                    result = result || conditionApplied;
            }

            prev = TargetPlayerConditions[i];
        }

        return result;
    }

}
