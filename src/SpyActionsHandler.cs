/*
 * The handler works as a template: GetCopyFor builds a new GameObject with copies of the settings
 * and binds that copy to one AI player. On each interval day, HandleAction asks GetTarget for a
 * target and then walks the operations.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days starts one of the profile's spy operations, as the spy button's
/// confirm does, against the country it has the lowest relation with, if that relation is below
/// maximumRelationToTarget. Operations are tried in the profile's order.
/// </summary>
public class SpyActionsHandler : ActionHandler
{
    public List<Program.ProgramType> spyOperations = new List<Program.ProgramType>();
    public float maximumRelationToTarget = 0f;
    public int handlerInterval = 30;

    public SpyActionsHandler()
    {
        handlerName = "Spy Actions Handler";
        HandlerType = ActionHandler.Type.SpyActionsHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        SpyActionsHandler copy = handlerObject.AddComponent<SpyActionsHandler>();

        // The list is copied so that changing the copy's operations leaves the template's list
        // untouched.
        copy.spyOperations = new List<Program.ProgramType>(spyOperations);
        copy.maximumRelationToTarget = maximumRelationToTarget;
        copy.handlerInterval = handlerInterval;

        copy.Initialize(aiPlayer);

        return copy;
    }

    public override void HandleAction()
    {
        if (GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval) == false)
        {
            return;
        }

        GlobalPlayer target = GetTarget();
        if (target == null)
        {
            return;
        }

        ProgramManager programManager = GlobalManager.Instance.programs;
        for (int i = 0; i < spyOperations.Count; i++)
        {
            SpyOperation spy = programManager.GetSpyOperation(spyOperations[i]);
            if (spy != null && CurrentPlayer.Programs.CanImplementSpyOperation(target, spy) && spy.HaveResources(CurrentPlayer, target))
            {
                // The first operation that passes all three checks starts, and returning here
                // means at most one operation starts per interval.
                CurrentPlayer.Programs.ImplementProgram(spy, target, null, false, -1);
                return;
            }
        }
    }

    private GlobalPlayer GetTarget()
    {
        RelationManager relations = GlobalManager.Instance.relations;
        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        GlobalPlayer target = null;
        // Starting at the threshold means only relations strictly below it can win. With a
        // threshold of 0 and relations -20, 5 and -35, the -35 player is chosen. If every relation
        // is 0 or above, the method returns null.
        float lowestRelation = maximumRelationToTarget;
        for (int i = 0; i < players.Count; i++)
        {
            GlobalPlayer other = players[i];
            if (other != null && other != CurrentPlayer && other.IsTemporaryPlayer == false && other.NoneExist == false)
            {
                float relation = relations.GetPlayerRelation(CurrentPlayer, other);
                // The strict comparison keeps the earliest player in list order when two players
                // share the lowest relation.
                if (relation < lowestRelation)
                {
                    lowestRelation = relation;
                    target = other;
                }
            }
        }
        return target;
    }
}
