using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List of all definitions that can be proposed in Ungited Nations.
/// </summary>
public class UnitedNationsDefinitionsListView:UnitedNationsListView
{
    #region Text fields

    [SerializeField]
    private UILabel messageLabel;
    #endregion Text fields

    /// <summary>
    /// One view is kept per resolution definition, keyed by the definition.
    /// </summary>
    private Dictionary<ResolutionDefinition,UnitedNationsPropositionDefinitionView> currentPropositionViewsList = new Dictionary<ResolutionDefinition,UnitedNationsPropositionDefinitionView>();
}
