/*
 * Holds the widgets and state for a single resolution definition row: a propose button, cost
 * labels, a colour string and the money and action point keys. ResolutionToCancel links the row to
 * an existing proposition, and IsApprovedResolution is true exactly when it is set.
 */
using UnityEngine;

/// <summary>
/// View for single resolution definition.
/// </summary>
public class UnitedNationsPropositionDefinitionView : UnitedNationsBaseView
{
    #region Inspector variables

    [SerializeField]
    protected GameObject proposeButton;
    [SerializeField]
    protected UILabel costsHeaderLabel;
    [SerializeField]
    protected UILabel costLabel;
    /// <summary>
    /// Hex RGB without a leading '#'. The default is pure red.
    /// </summary>
    [SerializeField]
    protected string noResourcesLabelColor = "ff0000";
    [SerializeField]
    protected string moneyLocalizationKey = "MONEY";
    [SerializeField]
    protected string actionPointsLocalizationKey = "ACTION_POINTS";
    #endregion Inspector variables

    private string detailsText = string.Empty;

    #region Properties
    public ResolutionProposition ResolutionToCancel
    {
        get;
        set;
    }

    public bool IsApprovedResolution
    {
        get
        {
            return ResolutionToCancel != null;
        }
    }

    public ResolutionDefinition CurrentDefinition
    {
        get;
        protected set;
    }
    #endregion Properties
}
