/*
 * Exposes a fixed set of text identifiers for hints, spy-operation results and the peace-end popup
 * as read-only properties on a Unity component. Each backing field is serialized, so the string
 * written here is only a default: a value saved on the component in a scene or prefab replaces it.
 * Nothing in the class changes these values at runtime, and callers can only read them through the
 * getters.
 */
using UnityEngine;

public class HintsLocalization : MonoBehaviour
{
    /// <summary>
    /// The initializer takes effect only when no serialized value exists, for example on a newly
    /// added component; the same holds for every field below.
    /// </summary>
    [SerializeField]
    private string newUnit = "HINT_NEW_UNIT";

    /// <summary>
    /// Getter only, so code cannot change the identifier; only the serialized field in the
    /// inspector can.
    /// </summary>
    public string NewUnit
    {
        get { return this.newUnit; }
    }

    [SerializeField]
    private string industryChange = "HINT_INDUSTRY_CHANGE";

    public string IndustryChange
    {
        get { return this.industryChange; }
    }

    [SerializeField]
    private string newWar = "HINT_WAR_BETWEEN";

    public string NewWar
    {
        get { return this.newWar; }
    }

    [SerializeField]
    private string newPeace = "HINT_PEACE_BETWEEN";

    public string NewPeace
    {
        get { return this.newPeace; }
    }

    [SerializeField]
    private string endOfPeace = "HINT_PEACE_END";

    public string EndOfPeace
    {
        get { return this.endOfPeace; }
    }

    [SerializeField]
    private string addCountryToBlock = "HINT_BLOCK_NEW_COUNTRY";

    public string AddCountryToBlock
    {
        get { return this.addCountryToBlock; }
    }

    [SerializeField]
    private string removeCountryFromBlock = "HINT_BLOCK_REMOVE_COUNTRY";

    public string RemoveCountryFromBlock
    {
        get { return this.removeCountryFromBlock; }
    }

    [SerializeField]
    private string newTask = "HINT_NEW_TASK";

    public string NewTask
    {
        get { return this.newTask; }
    }

    [SerializeField]
    private string programSuccess = "HINT_PROGRAM_SUCCESS";

    public string ProgramSuccess
    {
        get { return this.programSuccess; }
    }

    [SerializeField]
    private string programFailure = "HINT_PROGRAM_FAILURE";

    public string ProgramFailure
    {
        get { return this.programFailure; }
    }

    [SerializeField]
    private string unitDied = "HINT_UNIT_DIED";

    public string UnitDied
    {
        get { return this.unitDied; }
    }

    [SerializeField]
    private string loanTaken = "HINT_LOAN";

    public string LoanTaken
    {
        get { return this.loanTaken; }
    }

    [SerializeField]
    private string addingToBlockFailed = "HINT_ADD_TO_BLOCK_FAILED";

    public string AddingToBlockFailed
    {
        get { return this.addingToBlockFailed; }
    }

    [SerializeField]
    private string creatingBlockFailed = "HINT_CREATING_BLOCK_FAILED";

    public string CreatingBlockFailed
    {
        get { return this.creatingBlockFailed; }
    }

    /// <summary>
    /// The spy entries come as separate identifiers for the plain case, for operations against a
    /// human player and for operations by a human player, so each case can carry its own text.
    /// </summary>
    [SerializeField]
    private string failedSpyOperation = "SPY_OPERATION_FAIL";

    public string FailedSpyOperation
    {
        get { return this.failedSpyOperation; }
    }

    [SerializeField]
    private string successWithSpyOperation = "SPY_OPERATION_SUCCESS";

    public string SuccessWithSpyOperation
    {
        get { return this.successWithSpyOperation; }
    }

    [SerializeField]
    private string failedSpyOperationAgainstHuman = "SPY_OPERATION_AGAINST_HUMAN_FAIL";

    public string FailedSpyOperationAgainstHuman
    {
        get { return this.failedSpyOperationAgainstHuman; }
    }

    [SerializeField]
    private string successWithSpyOperationAgainstHuman = "SPY_OPERATION_AGAINST_HUMAN_SUCCESS";

    public string SuccessWithSpyOperationAgainstHuman
    {
        get { return this.successWithSpyOperationAgainstHuman; }
    }

    [SerializeField]
    private string successWithHumanSpyOperation = "SPY_OPERATION_HUMAN_SUCCESS";

    public string SuccessWithHumanSpyOperation
    {
        get { return this.successWithHumanSpyOperation; }
    }

    [SerializeField]
    private string playerInvitedUsToStockExchange = "HINT_INVITED_TO_STOCK_EXCHANGE";

    public string PlayerInvitedUsToStockExchange
    {
        get { return this.playerInvitedUsToStockExchange; }
    }

    /// <summary>
    /// The peace-end popup uses two identifiers, one for its title and one for its body, unlike the
    /// single-string hints above.
    /// </summary>
    [SerializeField]
    private string peaceEndPopupTitle = "PEACE_END_POPUP_TITLE";

    public string PeaceEndPopupTitle
    {
        get { return this.peaceEndPopupTitle; }
    }

    [SerializeField]
    private string peaceEndPopupText = "PEACE_END_POPUP_TEXT";

    public string PeaceEndPopupText
    {
        get { return this.peaceEndPopupText; }
    }
}
