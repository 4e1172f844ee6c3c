/*
 * Holds the localization keys used by the United Nations views, each editable in the inspector and
 * through a matching get/set property. The defaults are keys, not display text. Callers such as
 * UnitedNationsBaseView pass them to LanguageManager.GetValue to get translated strings. Changing
 * a property only changes which key later lookups use; text already shown is not refreshed here.
 */
using UnityEngine;

/// <summary>
/// Container for localization keys for United Nations window.
/// </summary>
public class UnitedNationsLocalization : MonoBehaviour
{
    #region Inspector variables
    /// <summary>
    /// Defaults to false and is only stored and exposed through ShowLocalizationInEditor; nothing
    /// in this class acts on it.
    /// </summary>
    [SerializeField]
    private bool showLocalizationInEditor;
    [SerializeField]
    private string costsDescriptionKey = "UN_RESOLUTION_COST_DESCRIPTION";
    [SerializeField]
    private string alreadyProposedKey = "UN_YOUR_PROPOSITION_RUNNING";
    [SerializeField]
    private string proposalOnCooldownKey = "UN_PROPOSAL_ON_COOLDOWN";
    /// <summary>
    /// Same default as durationLocalizationKey in UnitedNationsBaseView. That class reads its own
    /// field rather than this one, so changing one leaves the other unchanged.
    /// </summary>
    [SerializeField]
    private string daysLeftKey = "DAYS_LEFT";
    /// <summary>
    /// Same default as moneyLocalizationKey in UnitedNationsPropositionDefinitionView, which keeps
    /// its own separate copy.
    /// </summary>
    [SerializeField]
    private string costLocalizationKey = "MONEY";
    /// <summary>
    /// Same default as actionPointsLocalizationKey in UnitedNationsPropositionDefinitionView, which
    /// also keeps its own copy.
    /// </summary>
    [SerializeField]
    private string actionPointsCostLocalizationKey ="ACTION_POINTS";
    [SerializeField]
    private string cancelPropositionMessageKey = "UN_CANCEL_PROPOSITION_MSG";
    /// <summary>
    /// UnitedNationsBaseView.ReloadNamePrefix translates this key and stores the result as
    /// NamePrefix, once in Awake. A later change has no effect until ReloadNamePrefix runs again.
    /// </summary>
    [SerializeField]
    private string cancelPropositionPrefixKey = "CANCEL";
    [SerializeField]
    private string targetSystemKey = "TARGETS_SYSTEM";
    [SerializeField]
    private string voterSystemKey = "VOTERS_SYSTEM";
    [SerializeField]
    private string relationsWithProposerKey = "RELATIONS_WITH_PROPOSER";
    [SerializeField]
    private string relationsWithTargetKey = "RELATIONS_WITH_TARGET";
    [SerializeField]
    private string memberOfMyBlockKey = "MEMBER_OF_MY_BLOCK";
    /// <summary>
    /// Holds a key like the other fields, even though neither it nor its LobbyPoints property
    /// carries the Key suffix.
    /// </summary>
    [SerializeField]
    private string lobbyPoints = "UN_LOBBY_POINTS";
    [SerializeField]
    private string iAmATargetKey = "I_AM_TARGET";
    [SerializeField]
    private string activeProjectKey = "RESOLUTION_RATING_ACTIVE_PROJECT";
    #endregion Inspector variables

    #region Properties
    /// <summary>
    /// Every setter here stores the given string as is, with no validation. The inspector field and
    /// the property share one backing value.
    /// </summary>
    public string CostsDescriptionKey
    {
        get
        {
            return costsDescriptionKey;
        }
        set
        {
            costsDescriptionKey = value;
        }
    }

    public string AlreadyProposedKey
    {
        get
        {
            return alreadyProposedKey;
        }
        set
        {
            alreadyProposedKey = value;
        }
    }

    public string ProposalOnCooldownKey
    {
        get
        {
            return proposalOnCooldownKey;
        }
        set
        {
            proposalOnCooldownKey = value;
        }
    }

    public string DaysLeftKey
    {
        get
        {
            return daysLeftKey;
        }
        set
        {
            daysLeftKey = value;
        }
    }

    public string CostLocalizationKey
    {
        get
        {
            return costLocalizationKey;
        }
        set
        {
            costLocalizationKey = value;
        }
    }

    /// <summary>
    /// Gets or sets the hours action point cost localization key.
    /// Expect values like MANHOUR or ACTION_POINTS in the future.
    /// </summary>
    /// <value>The hours action point cost localization key.</value>
    public string ActionPointsCostLocalizationKey
    {
        get
        {
            return actionPointsCostLocalizationKey;
        }
        set
        {
            actionPointsCostLocalizationKey = value;
        }
    }

    /// <summary>
    /// Gets or sets the cancel proposition message key.
    /// </summary>
    /// <value>Message displayed after user decides to cancel proposition.</value>
    public string CancelPropositionMessageKey
    {
        get
        {
            return cancelPropositionMessageKey;
        }
        set
        {
            cancelPropositionMessageKey = value;
        }
    }

    /// <summary>
    /// Read through UNLocalization by UnitedNationsBaseView when it builds NamePrefix.
    /// </summary>
    public string CancelPropositionPrefixKey
    {
        get
        {
            return cancelPropositionPrefixKey;
        }
        set
        {
            cancelPropositionPrefixKey = value;
        }
    }

    public string TargetSystemKey
    {
        get
        {
            return targetSystemKey;
        }
        set
        {
            targetSystemKey = value;
        }
    }

    public string VoterSystemKey
    {
        get
        {
            return voterSystemKey;
        }
        set
        {
            voterSystemKey = value;
        }
    }

    public string RelationsWithProposerKey
    {
        get
        {
            return relationsWithProposerKey;
        }
        set
        {
            relationsWithProposerKey = value;
        }
    }

    public string RelationsWithTargetKey
    {
        get
        {
            return relationsWithTargetKey;
        }
        set
        {
            relationsWithTargetKey = value;
        }
    }

    public string MemberOfMyBlockKey
    {
        get
        {
            return memberOfMyBlockKey;
        }
        set
        {
            memberOfMyBlockKey = value;
        }
    }

    public string LobbyPoints
    {
        get
        {
            return lobbyPoints;
        }
        set
        {
            lobbyPoints = value;
        }
    }

    public string IAmATargetKey
    {
        get
        {
            return iAmATargetKey;
        }
        set
        {
            iAmATargetKey = value;
        }
    }

    /// <summary>
    /// Last of the key properties; each of them follows the same plain get/set pattern over its
    /// serialized field.
    /// </summary>
    public string ActiveProjectKey
    {
        get
        {
            return activeProjectKey;
        }
        set
        {
            activeProjectKey = value;
        }
    }

    /// <summary>
    /// Indicates whether localization keys should be translated in editor or should be show like they are.
    /// Default value is FALSE. (Only keys)
    /// </summary>
    /// <value><c>true</c> if show localization in editor; otherwise, <c>false</c>.</value>
    public bool ShowLocalizationInEditor
    {
        get
        {
            return showLocalizationInEditor;
        }
        set
        {
            showLocalizationInEditor = value;
        }
    }
    #endregion Properties
}
