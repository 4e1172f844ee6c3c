using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The AI of one country: runs its normal or war handlers on the timer.
/// </summary>
public class AIPlayer : MonoBehaviour, ITick
{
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

    public void InitializeAI(GlobalPlayer player)
    {
        throw new NotImplementedException();
    }

    public void AddToUpdate()
    {
        throw new NotImplementedException();
    }

    public void RemoveFromUpdate()
    {
        throw new NotImplementedException();
    }

    public void Tick()
    {
        throw new NotImplementedException();
    }

    public ActionHandler GetHandler(ActionHandler.Type type)
    {
        throw new NotImplementedException();
    }

    public ActionHandler GetHandler(List<ActionHandler> handlers, ActionHandler.Type type)
    {
        throw new NotImplementedException();
    }
}
