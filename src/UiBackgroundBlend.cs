using System;

/// <summary>
/// Darkened background behind windows; shows and closes are counted, so stacked windows share it.
/// </summary>
public class UiBackgroundBlend : UiBaseWindow
{
    public void ShowStacked()
    {
        throw new NotImplementedException();
    }

    public void CloseStacked()
    {
        throw new NotImplementedException();
    }
}
