using System;

/// <summary>
/// Sortable, recycled list of every country in the statistics window.
/// </summary>
public class UiCountryStatisticsList : UiScrollingView<GlobalPlayer>
{
    public void InitEvents()
    {
        throw new NotImplementedException();
    }
}
