/*
 * Lists every country from Countries.Gplayers in a recycled scrolling view and keeps it in step
 * with countries created or removed mid-game. InitEvents must be called for that tracking;
 * OnDestroy unsubscribes. Sorting is by name, the only column this list handles.
 */
using System.Collections.Generic;

/// <summary>
/// Sortable, recycled list of every country in the statistics window.
/// </summary>
public class UiCountryStatisticsList : UiScrollingView<GlobalPlayer>
{
    /// <summary>
    /// Countries created or removed during the game join or leave the list.
    /// </summary>
    public void InitEvents()
    {
        CountriesProvider countries = GlobalManager.Instance.Countries;
        // Removing each handler before adding it keeps repeated InitEvents calls from registering
        // it twice.
        countries.OnNewPlayerCreated -= OnNewPlayerCreated;
        countries.OnNewPlayerCreated += OnNewPlayerCreated;
        countries.OnPlayerRemoved -= OnPlayerRemoved;
        countries.OnPlayerRemoved += OnPlayerRemoved;
    }

    protected override void InitializeList()
    {
        List<GlobalPlayer> countryList = GlobalManager.Instance.Countries.Gplayers;
        ValuesList.Clear();
        for (int i = 0; i < countryList.Count; i++)
        {
            // Null entries and countries already listed are skipped, so each country gets one row.
            if (countryList[i] != null && !ValuesList.Contains(countryList[i]))
            {
                AddElement(countryList[i]);
            }
        }

        SortValues(ValuesList, 0, false);
    }

    /// <summary>
    /// Column 0, the one the list opens with, orders the countries by name.
    /// </summary>
    protected override void SortValues(List<GlobalPlayer> valuesToSort, int sortColumn, bool ascending)
    {
        SortAscending = ascending;
        // Any other column stores the direction but leaves the order as it is.
        if (sortColumn == 0)
        {
            valuesToSort.Sort(SortByName);
        }
    }

    private int SortByName(GlobalPlayer country, GlobalPlayer nextCountry)
    {
        return CompareString(country.Country.interialName, nextCountry.Country.interialName);
    }

    private void OnNewPlayerCreated(GlobalPlayer player)
    {
        if (player != null && !ValuesList.Contains(player))
        {
            AddElement(player);
            // A new country is placed by name, keeping whichever direction is currently stored.
            SortValues(0, SortAscending);
        }
    }

    private void OnPlayerRemoved(GlobalPlayer player)
    {
        if (ValuesList.Contains(player))
        {
            RemoveElement(player);
            RefreshViews();
        }
    }

    protected virtual void OnDestroy()
    {
        // GlobalManager may already be gone at teardown, so a missing instance skips
        // unsubscribing.
        CountriesProvider countries = GlobalManager.Instance != null ? GlobalManager.Instance.Countries : null;
        if (countries != null)
        {
            countries.OnNewPlayerCreated -= OnNewPlayerCreated;
            countries.OnPlayerRemoved -= OnPlayerRemoved;
        }
    }
}
