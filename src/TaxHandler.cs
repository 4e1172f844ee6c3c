using UnityEngine;

/// <summary>
/// Keeps the tax rate at the profile's rate every handlerInterval days; the rate is kept inside the
/// limits economy control sets, as any change of it is.
/// </summary>
public class TaxHandler : ActionHandler
{
    public float taxRate = 0.3f;
    public int handlerInterval = 30;

    public TaxHandler()
    {
        handlerName = "Tax Handler";
        HandlerType = ActionHandler.Type.TaxHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        TaxHandler copy = handlerObject.AddComponent<TaxHandler>();

        copy.taxRate = taxRate;
        copy.handlerInterval = handlerInterval;

        copy.Initialize(aiPlayer);

        return copy;
    }

    public override void HandleAction()
    {
        if (GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval))
        {
            CurrentPlayer.Economy.TaxRate.FloatValue = taxRate;
        }
    }
}
