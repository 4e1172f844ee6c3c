using System;

/// <summary>
/// Circular-menu button that opens the war declaration for the selected country.
/// </summary>
public class UiCircleDeclarateWar : UiCircleMenuButton
{
    public override void ButtonAction()
    {
        throw new NotImplementedException();
    }
}
