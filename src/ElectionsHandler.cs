/*
 * Decides how an AI country answers election results once the player is due to react. It may
 * revoke all parameter changes, revoke a single one, or accept them, using probability curves
 * evaluated at the projected change values. Every path through HandleElections ends in exactly one
 * ApplyVotingResults call.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElectionsHandler : ActionHandler {
    public AnimationCurve revokeParameterProbability = new AnimationCurve();
    public AnimationCurve revokeAllParametersProbability = new AnimationCurve();

    public ElectionsHandler() {
        HandlerType = ActionHandler.Type.ElectionsHandler;
        handlerName = "Elections Handler";
    }

    public override void HandleAction() {
        if (CurrentPlayer.ShouldReactElections) {
            HandleElections();
        }
    }

    /// <summary>
    /// Both curves are shared by reference with the copy.
    /// </summary>
    public override ActionHandler GetCopyFor(AIPlayer aiPlayer) {
        GameObject handlerObject = new GameObject();
        ElectionsHandler copy = handlerObject.AddComponent<ElectionsHandler>();

        copy.revokeAllParametersProbability = revokeAllParametersProbability;
        copy.revokeParameterProbability = revokeParameterProbability;

        copy.Initialize(aiPlayer);

        return copy;
    }

    private void HandleElections() {
        // The all-parameters option takes precedence when both revoke options are allowed.
        if (CurrentPlayer.CanRevokeAllVotingResult == true) {
            HandleRevokeAll();
        } else if (CurrentPlayer.CanRevokeOneParameterVotingResult) {
            HandleRevokeParameter();
        } else {
            CurrentPlayer.ApplyVotingResults(VotingRules.ParametersTypeForRevoke.None);
        }
    }

    private void HandleRevokeAll() {
        // The three projected changes are summed, so for example +2, -1 and +3 give 4, and the
        // all-parameters curve is evaluated at 4.
        int differentialValue = CurrentPlayer.Militarism.GetParameterChangeInNextElection();
        differentialValue += CurrentPlayer.EconomyControl.GetParameterChangeInNextElection();
        differentialValue += CurrentPlayer.Control.GetParameterChangeInNextElection();

        if (CheckIfShouldRevoke(differentialValue, revokeAllParametersProbability)) {
            CurrentPlayer.ApplyVotingResults(VotingRules.ParametersTypeForRevoke.All);
        } else {
            CurrentPlayer.ApplyVotingResults(VotingRules.ParametersTypeForRevoke.None);
        }
    }

    private void HandleRevokeParameter() {
        List<ParameterChange> parameters = new List<ParameterChange>();

        ParameterChange parameter = new ParameterChange();
        parameter.ValueChange = CurrentPlayer.Militarism.GetParameterChangeInNextElection();
        parameter.ParameterToRevoke = VotingRules.ParametersTypeForRevoke.Militarism;
        parameters.Add(parameter);

        parameter = new ParameterChange();
        parameter.ValueChange = CurrentPlayer.EconomyControl.GetParameterChangeInNextElection();
        parameter.ParameterToRevoke = VotingRules.ParametersTypeForRevoke.EconomyControl;
        parameters.Add(parameter);

        parameter = new ParameterChange();
        parameter.ValueChange = CurrentPlayer.Control.GetParameterChangeInNextElection();
        parameter.ParameterToRevoke = VotingRules.ParametersTypeForRevoke.PersonalControl;
        parameters.Add(parameter);

        // Ascending order, so the most negative projected change is tried first; changes 3, -2 and
        // 1 are tried as -2, 1, 3. Each gets its own roll, and only the first that succeeds is
        // revoked.
        parameters.Sort(CompareParameterChange);

        for (int i = 0; i < parameters.Count; i++) {
            if (CheckIfShouldRevoke(parameters[i].ValueChange, revokeParameterProbability)) {
                CurrentPlayer.ApplyVotingResults(parameters[i].ParameterToRevoke);
                return;
            }
        }

        CurrentPlayer.ApplyVotingResults(VotingRules.ParametersTypeForRevoke.None);
    }

    /// <summary>
    /// Revokes when a uniform draw from 0 to 1 is at or below the curve value, so curve values of 1
    /// or more always revoke.
    /// </summary>
    private bool CheckIfShouldRevoke(float value, AnimationCurve probabilityCurve) {
        float valueProbability = probabilityCurve.Evaluate(value);

        float randomIndex = Random.Range(0f, 1f);
        bool shouldRevoke = randomIndex <= valueProbability;

        return shouldRevoke;
    }

    private int CompareParameterChange(ParameterChange parameter, ParameterChange nextParameter) {
        return parameter.ValueChange.CompareTo(nextParameter.ValueChange);
    }

    /// <summary>
    /// Pairs one projected change with the parameter it would revoke, for sorting in
    /// HandleRevokeParameter.
    /// </summary>
    private class ParameterChange {
        public ParameterChange() {

        }

        public float ValueChange { get; set; }

        public VotingRules.ParametersTypeForRevoke ParameterToRevoke { get; set; }
    }
}
