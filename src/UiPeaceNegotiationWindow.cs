using System;

/// <summary>
/// Window where peace terms are chosen, or where an AI proposition is shown to the human.
/// </summary>
public class UiPeaceNegotiationWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.PeaceNegotiationWindow = this;
    }

    public void ShowPeaceNegotiationWindow(PeaceNegotiation negotiation)
    {
        throw new NotImplementedException();
    }

    public void ShowPeacePropositionCretedByAIWindow(PeaceNegotiation negotiation)
    {
        throw new NotImplementedException();
    }
}
