using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days opens the country's stock exchange once it can, as the stock exchange
/// window's open button does; an open exchange takes the other countries as members, as far as the
/// member selection allows, and confirms them as the selection window does.
/// </summary>
public class StockExchangeHandler : ActionHandler
{
    public int handlerInterval = 10;

    public StockExchangeHandler()
    {
        handlerName = "Stock Exchange Handler";
        HandlerType = ActionHandler.Type.StockExchangeHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        StockExchangeHandler copy = handlerObject.AddComponent<StockExchangeHandler>();

        copy.handlerInterval = handlerInterval;

        copy.Initialize(aiPlayer);

        return copy;
    }

    public override void HandleAction()
    {
        if (GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval) == false)
        {
            return;
        }

        PlayerStockExchange stockExchange = CurrentPlayer.Economy.StockExchange;
        if (stockExchange.IsStockExchangeOpen == false)
        {
            if (stockExchange.CanOpenStockExchange)
            {
                stockExchange.ToggleStockExchange(true);
            }
            return;
        }

        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        for (int i = 0; i < players.Count; i++)
        {
            GlobalPlayer other = players[i];
            if (other != null && other != CurrentPlayer && other.IsTemporaryPlayer == false && other.NoneExist == false && stockExchange.IsPlayerSelected(other) == false)
            {
                stockExchange.TogglePlayerSelection(other);
            }
        }
        stockExchange.ConfirmSelection();
    }
}
