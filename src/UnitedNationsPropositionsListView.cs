/*
 * Keeps one UnitedNationsPropositionView per proposition that is still being voted on. UpdateView
 * walks the manager's current propositions and reuses a view from currentViews, or creates one
 * while voting is in progress. HandleProposition then either refreshes the view or destroys it and
 * drops its entry. RemoveDeadViews runs on enable and destroys child views whose proposition is no
 * longer in voting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitedNationsPropositionsListView : UnitedNationsListView
{
    /// <summary>
    /// Keyed by proposition. An entry is removed here whenever its view is destroyed.
    /// </summary>
    private Dictionary<ResolutionProposition, UnitedNationsPropositionView> currentViews = new Dictionary<ResolutionProposition, UnitedNationsPropositionView>();

    /// <summary>
    /// Debug purpouse.
    /// </summary>
    /// <param name="value">Value.</param>
    public void AddPropositionDebug(string value)
    {
        List<ResolutionDefinition> availableResolutions = CurrentResolutionManager.GetAvailableResolutions();

        // The break means only the first available resolution is proposed; with none available,
        // nothing is added.
        for (int i = 0; i < availableResolutions.Count; i++)
        {
            ResolutionProposition proposition = availableResolutions[i].GetResolutionProposition();
            proposition.Proposer = HumanPlayer;
            CurrentResolutionManager.AddResolutionProposition(proposition);
            break;
        }

        UpdateView();
    }

    #region View and view helpers
    public override void HideView()
    {
        base.HideView();
    }

    public override void UpdateView()
    {
        Dictionary<GlobalPlayer, ResolutionProposition> propositions = CurrentResolutionManager.CurrentPropositions;
        foreach(ResolutionProposition proposition in propositions.Values)
        {
            UnitedNationsPropositionView propositionView = null;
            // A proposition with no view and no voting in progress keeps a null view, so
            // HandleProposition only removes any stale key for it.
            if (currentViews.ContainsKey(proposition))
            {
                propositionView = currentViews[proposition];
            }
            else if (proposition.VotingInProgress)
            {
                GameObject resolutionPrefab = NGUITools.AddChild(gameObject, listItemPrefab);
                propositionView = resolutionPrefab.GetComponent(typeof(UnitedNationsPropositionView)) as UnitedNationsPropositionView;

                propositionView.MainWindow = MainWindow;
                currentViews.Add(proposition, propositionView);
            }
                
            HandleProposition(proposition, propositionView);
        }
    }
    #endregion View and view helepers

    void OnEnable()
    {
        RemoveDeadViews();
    }

    public void RemoveDeadViews()
    {
        UnitedNationsPropositionView[] currentViews = gameObject.transform.GetComponentsInChildren<UnitedNationsPropositionView>();
        for (int i = currentViews.Length - 1; i >= 0; i-- )
        {
            UnitedNationsPropositionView currentView = currentViews[i];
            ResolutionProposition currentProposition = currentView.CurrentProposition;

            if (!currentProposition.VotingInProgress)
            {
                this.currentViews.Remove(currentProposition);
                // DestroyImmediate removes the object at once, so a later GetComponentsInChildren
                // in the same frame no longer finds it.
                DestroyImmediate(currentView.gameObject);
            }
        }
    }

    private void HandleProposition(ResolutionProposition proposition, UnitedNationsPropositionView propositionView)
    {
        if (propositionView != null)
        {
            // Dropped when voting has ended, or when it is a cancel vote and the proposition is
            // not in ApprovedResolutions. Otherwise SetProposition refreshes its labels on every
            // update.
            if (!proposition.VotingInProgress || (proposition.VoteForCancel && !CurrentResolutionManager.ApprovedResolutions.Contains(proposition)))
            {
                currentViews.Remove(proposition);
                DestroyImmediate(propositionView.gameObject);
            }
            else
            {
                propositionView.SetProposition(proposition);
            }
        }
        else
        {
            currentViews.Remove(proposition);
        }
    }
}
