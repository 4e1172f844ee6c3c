using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The AI of one country: runs its normal or war handlers on the timer.
/// </summary>
public class AIPlayer : MonoBehaviour, ITick
{
    private static TimerLoop.Type timerLoopType = TimerLoop.Type.DaylyCountryUpdate;

    public List<ActionHandler> normalActionHandlers = new List<ActionHandler>();
    public List<ActionHandler> warActionHandlers = new List<ActionHandler>();

    public string CountryName { get; set; }

    public GlobalPlayer Player { get; protected set; }

    public string AiSettingName { get; set; }

    public Sprite AiSettingIcon { get; set; }

    public AIPlayer()
    {
    }

    public AIPlayer(GlobalPlayer player)
    {
        Player = player;
    }

    /// <summary>
    /// Without a given player the country is looked up by CountryName; the player found is linked
    /// to this AI. Player stays null when no country has that id.
    /// </summary>
    public void InitializeAI(GlobalPlayer player)
    {
        if (player == null)
        {
            player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(CountryName);
        }
        Player = player;
        if (Player != null)
        {
            Player.AIController = this;
        }
    }

    public void AddToUpdate()
    {
        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
    }

    public void RemoveFromUpdate()
    {
        GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, timerLoopType);
    }

    /// <summary>
    /// The war handlers run while the country is at war, the normal ones otherwise.
    /// </summary>
    public void Tick()
    {
        if (Player == null)
        {
            return;
        }
        List<ActionHandler> handlers = Player.InWar ? warActionHandlers : normalActionHandlers;
        for (int i = 0; i < handlers.Count; i++)
        {
            handlers[i].HandleAction();
        }
    }

    /// <summary>
    /// The first handler of that type, looked for in the normal handlers and then in the war ones.
    /// </summary>
    public ActionHandler GetHandler(ActionHandler.Type type)
    {
        ActionHandler handler = GetHandler(normalActionHandlers, type);
        if (handler == null)
        {
            handler = GetHandler(warActionHandlers, type);
        }
        return handler;
    }

    public ActionHandler GetHandler(List<ActionHandler> handlers, ActionHandler.Type type)
    {
        for (int i = 0; i < handlers.Count; i++)
        {
            if (handlers[i] != null && handlers[i].HandlerType == type)
            {
                return handlers[i];
            }
        }
        return null;
    }
}
