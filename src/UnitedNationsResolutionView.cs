/*
 * Shows one resolution proposition: the proposer's flag and name, the resolution name and, when it
 * has one, its remaining duration. SetProposition stores the proposition, fills the labels and
 * calls UpdateView, which refreshes the duration; subclasses can override both. UpdateState sets
 * RemoveMe when the proposition is missing or no longer approved, and the resolutions list uses
 * that flag to drop the view.
 */
using System;
using UnityEngine;

public class UnitedNationsResolutionView: UnitedNationsBaseView
{
    public ResolutionProposition CurrentProposition
    {
        get;
        protected set;
    }

    #region Raw proposition handling 
    public virtual void UpdateView()
    {

        UpdateDurationLabel();
    }

    /// <summary>
    /// Setups the proposition. 
    /// Builds view of the proposition that is about to be voted.
    /// </summary>
    /// <param name="resolutionProposition">Current proposition.</param>
    public virtual void SetProposition(ResolutionProposition resolutionProposition)
    {
        CurrentProposition = resolutionProposition;

        Country proposer = CurrentProposition.Proposer.Country;
        ProposerNameLabel.text = proposer.interialName;
        proposerTexture.mainTexture = proposer.flagTex;

        PropositionNameLabel.text = CurrentProposition.ResolutionName;

        UpdateView();
    }
    #endregion Raw proposition handling 
    #region Drag and drop support
    public void UpdateState()
    {
        // A null proposition counts as removable, so a view that was never set up is dropped too.
        RemoveMe = CurrentProposition == null || !CurrentResolutionsManager.ApprovedResolutions.Contains(CurrentProposition);
    }
    #endregion Drag and drop support
    #region Views handling

    public void ShowResolutionDetails()
    {
        ShowDetails(CurrentProposition.ResolutionName, CurrentProposition.ResolutionText);
    }

    /// <summary>
    /// Needs CurrentProposition to be set, which SetProposition does before it calls UpdateView.
    /// </summary>
    protected virtual void UpdateDurationLabel()
    {
        bool hasDuration = CurrentProposition.HasDuration;
        
        // Hidden rather than emptied when the proposition has no duration, so old text never
        // shows.
        PropositionDurationLabel.gameObject.SetActive(hasDuration);

        if (hasDuration)
        {
            // With TimeDuration 5 and the key translating to "days left", the label reads "5 days
            // left".
            PropositionDurationLabel.text = CurrentProposition.TimeDuration.ToString() + " " + Localizer.GetValue(DurationLocalizationKey); 
        }
    }
    #endregion Views handling
}
