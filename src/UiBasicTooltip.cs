/// <summary>
/// A view whose tooltip is its basic text, shown line by line.
/// </summary>
public class UiBasicTooltip : UiBasicView
{
    protected string[] tooltipLines;

    /// <summary>
    /// Splits TooltipBasicText into the lines the tooltip shows.
    /// </summary>
    public void SplitLines()
    {
        tooltipLines = SplitLines(TooltipBasicText);
    }

    protected override bool SetupTooltip()
    {
        if (tooltipLines == null || tooltipLines.Length == 0 || !ShowBasicTooltip())
        {
            return false;
        }

        CurrTooltip.SetLine(tooltipLines[0]);
        for (int i = 1; i < tooltipLines.Length; i++)
        {
            CurrTooltip.AddLine(tooltipLines[i], null, false);
        }
        return true;
    }
}
