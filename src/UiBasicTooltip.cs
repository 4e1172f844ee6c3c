using System;

/// <summary>
/// A view whose tooltip is its basic text, shown line by line.
/// </summary>
public class UiBasicTooltip : UiBasicView
{
    /// <summary>
    /// Splits TooltipBasicText into the lines the tooltip shows.
    /// </summary>
    public void SplitLines()
    {
        throw new NotImplementedException();
    }
}
