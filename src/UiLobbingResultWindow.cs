using System;

/// <summary>
/// Window showing which members a lobbying won over.
/// </summary>
public class UiLobbingResultWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.LobbingResultWindow = this;
    }

    public void ShowResults(ResolutionProposition proposition)
    {
        throw new NotImplementedException();
    }
}
