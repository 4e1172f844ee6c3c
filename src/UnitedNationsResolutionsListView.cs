/*
 * Keeps one UnitedNationsResolutionView per approved resolution from the resolutions manager.
 * UpdateView reuses or creates a view for each resolution. HandlePropositionView destroys the view
 * once the resolution has expired or the view has set RemoveMe, and refreshes it otherwise.
 * RemoveDeadViews runs after each update and on enable, and destroys child views with no
 * proposition or an expired one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GUI map presenting all approved resolutions that are not expired.
/// In other words it configures views that track ongoing resolutions.
/// </summary>
public class UnitedNationsResolutionsListView : UnitedNationsListView
{   
    #region Fields
    private Dictionary<ResolutionProposition, UnitedNationsResolutionView> currentViews = new Dictionary<ResolutionProposition, UnitedNationsResolutionView>();
    #endregion Fields

    #region View and view helpers
    public override void UpdateView()
    {
        List<ResolutionProposition> currentResolutions = CurrentResolutionManager.ApprovedResolutions;
        
        for (int i = 0; i < currentResolutions.Count; i++)
        {
            UnitedNationsResolutionView propositionView;

            // A resolution whose view was removed gets a fresh view on the next update as long as
            // it is still in the approved list.
            if (currentViews.ContainsKey(currentResolutions[i]))
            {
                propositionView = currentViews[currentResolutions[i]];
            }
            else
            {
                GameObject resolutionPrefab = NGUITools.AddChild(gameObject, listItemPrefab);

                propositionView = resolutionPrefab.GetComponent(typeof(UnitedNationsResolutionView)) as UnitedNationsResolutionView;

                propositionView.MainWindow = MainWindow;
                currentViews.Add(currentResolutions[i], propositionView);
                
            }
            
            HandlePropositionView(currentResolutions[i], propositionView);
            
        }
        
        // Catches expired resolutions that have left the approved list and so are no longer
        // visited by the loop above.
        RemoveDeadViews();
    }
    #endregion View and view helpers
    
    public void RemoveDeadViews()
    {
        UnitedNationsResolutionView[] currentViews = gameObject.transform.GetComponentsInChildren<UnitedNationsResolutionView>();
        
        for (int i = currentViews.Length - 1; i >= 0; i-- )
        {
            UnitedNationsResolutionView currentView = currentViews[i];
            ResolutionProposition currentProposition = currentView.CurrentProposition;

            // Destroys only the object here and leaves currentViews unchanged.
            if (currentProposition == null || currentProposition.ResolutionExpired)
            {
                DestroyImmediate(currentView.gameObject);
            }
        }
    }

    void OnEnable()
    {
        RemoveDeadViews();
    }
    
    private void HandlePropositionView(ResolutionProposition proposition, UnitedNationsResolutionView propositionView)
    {
        if (propositionView != null)
        {
            if (proposition.ResolutionExpired || propositionView.RemoveMe)
            {
                currentViews.Remove(proposition);
                // Destroy is deferred, unlike DestroyImmediate in RemoveDeadViews, so the object
                // stays in the hierarchy until the frame ends, though its dictionary entry is gone
                // at once.
                Destroy(propositionView.gameObject);
            }
            else
            {
                propositionView.SetProposition(proposition);
            }
        }
    }
}
