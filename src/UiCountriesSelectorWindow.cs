using System;
using System.Collections.Generic;

/// <summary>
/// Window where the human picks countries, e.g. the targets of a resolution.
/// </summary>
public class UiCountriesSelectorWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.CountriesSelector = this;
    }

    public void EnableSelectorMode(List<GlobalPlayer> countries, Action<List<GlobalPlayer>> onSelected, int limit, UiBaseWindow returnWindow)
    {
        throw new NotImplementedException();
    }
}
