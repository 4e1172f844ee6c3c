using UnityEngine;

/// <summary>
/// Base of the AI handler components. An AIPlayer keeps copies of them and runs HandleAction.
/// </summary>
public abstract class ActionHandler : MonoBehaviour
{
    public enum Type
    {
        OperationHandlerNeutral,
        UnitHandlerPeaceDefault,
        UnitHandlerWarDefault,
        WarDeclarationHandler,
        BlockBehaviour,
        PeaceNegotiationsDumbHandler,
        PeaceNegotiationsHandler,
        SpyActionsHandler,
        DebtHandler,
        ProjectHandler,
        NuclearArsenalHandler,
        NuclearAttackHandler,
        IndustryProfileHandler,
        StockExchangeHandler,
        FundingHandler,
        ElectionsHandler,
        TaxHandler
    }

    protected string handlerName;

    public string HandlerName { get { return handlerName; } }

    public Type HandlerType { get; protected set; }

    public AIPlayer AiPlayer { get; private set; }

    /// <summary>
    /// Throws NullReferenceException until SetAIPlayer or Initialize has run.
    /// </summary>
    public GlobalPlayer CurrentPlayer { get { return AiPlayer.Player; } }

    public void SetAIPlayer(AIPlayer aiPlayer)
    {
        AiPlayer = aiPlayer;
    }

    /// <summary>
    /// An override that skips this base call leaves AiPlayer unset, and CurrentPlayer then throws.
    /// </summary>
    public virtual void Initialize(AIPlayer aiPlayer)
    {
        SetAIPlayer(aiPlayer);
    }

    /// <summary>
    /// Each AIPlayer gets its own copy, so handler settings and state are not shared between
    /// players.
    /// </summary>
    public abstract ActionHandler GetCopyFor(AIPlayer aiPlayer);

    public abstract void HandleAction();
}
