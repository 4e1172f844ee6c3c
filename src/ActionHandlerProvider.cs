/*
 * Builds an AI action handler of a requested kind: it clones the given empty prefab, attaches the
 * handler component class that matches the enum value, and names the clone after that handler. The
 * switch maps each listed ActionHandler.Type to one concrete component. The returned handler has
 * not had Initialize called here, so the caller must set it up for its AI player before use.
 */
using UnityEngine;

public class ActionHandlerProvider : MonoBehaviour {
    public static ActionHandler GetActionHandler(ActionHandler.Type type, GameObject emptyPrefab) {
        // Each call creates a fresh instance of the prefab in the scene, and the handler component
        // is added to that clone rather than to the prefab asset.
        GameObject newHandler = Instantiate(emptyPrefab);
        ActionHandler handler = null;
        // A type with no case below leaves handler null, and the naming step after the switch then
        // throws, so every value passed in needs a matching case.
        switch (type) {
            case ActionHandler.Type.OperationHandlerNeutral:
                handler = newHandler.AddComponent<OperationHandlerNeutral>();
                break;
            case ActionHandler.Type.UnitHandlerPeaceDefault:
                handler = newHandler.AddComponent<UnitHandlerPeaceDefault>();
                break;
            case ActionHandler.Type.UnitHandlerWarDefault:
                handler = newHandler.AddComponent<UnitHandlerWarDefault>();
                break;
            case ActionHandler.Type.WarDeclarationHandler:
                handler = newHandler.AddComponent<WarDeclarationHandler>();
                break;
            case ActionHandler.Type.BlockBehaviour:
                handler = newHandler.AddComponent<BlockBehavior>();
                break;
            case ActionHandler.Type.PeaceNegotiationsDumbHandler:
                handler = newHandler.AddComponent<PeaceNegotiationsDumbHandler>();
                break;
            case ActionHandler.Type.PeaceNegotiationsHandler:
                handler = newHandler.AddComponent<PeaceNegotiationsHandler>();
                break;
            case ActionHandler.Type.SpyActionsHandler:
                handler = newHandler.AddComponent<SpyActionsHandler>();
                break;
            case ActionHandler.Type.DebtHandler:
                handler = newHandler.AddComponent<DebtHandler>();
                break;
            case ActionHandler.Type.ProjectHandler:
                handler = newHandler.AddComponent<ProjectHandler>();
                break;
            case ActionHandler.Type.NuclearArsenalHandler:
                handler = newHandler.AddComponent<NuclearArsenalHandler>();
                break;
            case ActionHandler.Type.NuclearAttackHandler:
                handler = newHandler.AddComponent<NuclearAttackHandler>();
                break;
            case ActionHandler.Type.IndustryProfileHandler:
                handler = newHandler.AddComponent<IndustryProfileHandler>();
                break;
            case ActionHandler.Type.StockExchangeHandler:
                handler = newHandler.AddComponent<StockExchangeHandler>();
                break;
            case ActionHandler.Type.FundingHandler:
                handler = newHandler.AddComponent<FundingHandler>();
                break;
            case ActionHandler.Type.ElectionsHandler:
                handler = newHandler.AddComponent<ElectionsHandler>();
                break;
            case ActionHandler.Type.TaxHandler:
                handler = newHandler.AddComponent<TaxHandler>();
                break;
        }
        // Setting a component's name renames its GameObject, so the clone carries the handler's
        // own name (for example "Debt handler") instead of the default name it got from
        // instantiation.
        handler.name = handler.HandlerName;
        return handler;
    }
}
