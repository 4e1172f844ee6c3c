using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View of particular resolution that allows to vote.
/// </summary>
public class UnitedNationsPropositionView : UnitedNationsResolutionView
{
    #region Inspector variables
    [SerializeField]
    private UIToggle approvalToggle;
    [SerializeField]
    private GameObject cancelButton;
    [SerializeField]
    private UIGrid disapproveGrid;
    [SerializeField]
    private GameObject approvalFlagPrefab;
    [SerializeField]
    private Color notApprovedColor;
    [SerializeField]
    private Color approvedColor;
    #endregion Inspector variables

    #region Fields
    /// <summary>
    /// One disapproval flag per voting player, keyed by player.
    /// </summary>
    private Dictionary<GlobalPlayer, VotingFlag> disapprovalFlags = new Dictionary<GlobalPlayer, VotingFlag>();
    #endregion Fields
}

/// <summary>
/// Voting flag dedicated to United Nation scene.
/// Provides some gui relevant methods.
/// This flag is replacement for plain old flag widget (without any logic).
/// </summary>
public class VotingFlag : MonoBehaviour
{

    #region Inspector variables

    [SerializeField]
    private UITexture flagTexture;

    #endregion Inspector varibales

    #region Properties
    protected TooltipsDescription Tooltips
    {
        get;
        set;
    }

    public Texture FlagTexture
    {
        get
        {
            return flagTexture.mainTexture;
        }
        set
        {
            flagTexture.mainTexture = value;
        }
    }
    #endregion Properties

    #region Behaviour methods


    /// <summary>
    /// Setups the text of tooltips clearing previous value.
    /// </summary>
    /// <param name="pros">Arguments for.</param>
    /// <param name="cons">Arguments against.</param>
    public void SetTooltipText (List<string> pros,List<string> cons)
    {
        // Clearing first keeps the arguments from piling up over repeated calls.
        Tooltips.SetText("");

        // Pros and cons are both added without the warning style.
        AddTextToTooltip(pros, false);
        AddTextToTooltip(cons, false);
    }

    /// <summary>
    /// Adds the text to tooltip.
    /// </summary>
    /// <param name="textList">Text list.</param>
    private void AddTextToTooltip (List<string> textList, bool isWarning)
    {
        for (int i = 0; i < textList.Count; i++)
        {
            Tooltips.AddText(textList[i], isWarning);
        }
    }
    #endregion Behaviour methods

    #region Behaviour methods
    void Awake()
    {
        // Tooltips is null when no TooltipsDescription sits on the same object, and SetTooltipText
        // then throws.
        Tooltips = GetComponent<TooltipsDescription>();
    }
    #endregion Behaviour methods
}
