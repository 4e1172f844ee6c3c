/*
 * Scrollable table of every country's provinces with eight sortable columns. InitializeList
 * rebuilds the rows from all countries when the view is first enabled, InitEvents subscribes to
 * province unlocks so newly unlocked provinces are appended, and SortValues records the chosen
 * column and direction so later insertions reuse them. Each comparator orders by one province
 * value through the base class's direction-aware Compare helpers and falls back to the province
 * name on ties.
 */
using System.Collections.Generic;
using System;

public class UiProvinceStatisticsList : UiScrollingView<PlayerProvince>
{
  [UnityEngine.SerializeField]
  private bool useOnProvinceAddEvent = true;

	public UiProvinceStatisticsList()
	{
	}

  private int CurrentSortColumn { get; set; }

  public bool UseOnProvinceAddEvent { get { return useOnProvinceAddEvent; } }

  /// <summary>
  /// Removing before adding keeps a single subscription even if InitEvents is called more than
  /// once.
  /// </summary>
  public virtual void InitEvents()
  {
    CountriesProvider countries = GlobalManager.Instance.Countries;
    countries.OnNewProvinceUnlocked -= OnNewProvinceUnlocked;
    countries.OnNewProvinceUnlocked += OnNewProvinceUnlocked;
  }

  protected override void InitializeList()
  {
    List<GlobalPlayer> countryList = GlobalManager.Instance.Countries.Gplayers;
    // Clearing first means a repeated call rebuilds the list instead of appending the same
    // provinces again; null countries are skipped.
    if (ValuesList != null &&
        ValuesList.Count > 0)
    {
      ValuesList.Clear();
    }

    for (int i = 0; i < countryList.Count; i++)
    {
      GlobalPlayer country = countryList[i];
      if (country != null)
      {
        for (int f = 0; f < country.Provinces.Count; f++)
        {
          AddElement(country.Provinces[f]);
        }
      }
    }

    SortValues(ValuesList, 0, false);
  }

  protected override void SortValues(
    List<PlayerProvince> valuesToSort, int sortColumn, bool ascending)
  {
    // Direction and column are stored before sorting because the Compare helpers read
    // SortAscending and OnNewProvinceUnlocked reuses both; a column outside 0 to 7 is still
    // recorded but leaves the list order unchanged.
    SortAscending = ascending;
    CurrentSortColumn = sortColumn;
    switch (sortColumn)
    {
      case 0:
        {
          valuesToSort.Sort(SortByName);
          break;
        }
      case 1:
        {
          valuesToSort.Sort(SortByGdp);
          break;
        }
      case 2:
        {
          valuesToSort.Sort(SortByPopulation);
          break;
        }
      case 3:
        {
          valuesToSort.Sort(SortByCulture);
          break;
        }
      case 4:
        {
          valuesToSort.Sort(SortByScore);
          break;
        }
      case 5:
        {
          valuesToSort.Sort(SortByUnhappy);
          break;
        }
      case 6:
        {
          valuesToSort.Sort(SortByResources);
          break;
        }
      case 7:
        {
          valuesToSort.Sort(SortByCountry);
          break;
        }
    }
  }

  private int SortByResources(
    PlayerProvince province, PlayerProvince nextProvince)
  {
    int provinceResources = province.Resources;
    int nextProvResources = nextProvince.Resources;
    // With SortAscending false the natural order applies, e.g. resources 3 and 7 put 3 first; with
    // true the comparison is reversed and 7 comes first.
    int result = CompareInt(provinceResources, nextProvResources);
    if (result == 0)
    {
      result = SortByNameConstant(province, nextProvince);
    }

    return result;
  }

  private int SortByUnhappy(
    PlayerProvince province, PlayerProvince nextProvince)
  {
    float provinceUnhappy = province.CurrentUnhappy;
    float nextUnhappy = nextProvince.CurrentUnhappy;
    int result = CompareFloat(provinceUnhappy, nextUnhappy);
    if (result == 0)
    {
      result = SortByNameConstant(province, nextProvince);
    }

    return result;
  }

  private int SortByScore(
    PlayerProvince province, PlayerProvince nextProvince)
  {
    int provinceScore = province.Prov.scorePoints;
    int nextProvScore = nextProvince.Prov.scorePoints;
    int result = CompareInt(provinceScore, nextProvScore);
    if (result == 0)
    {
      result = SortByNameConstant(province, nextProvince);
    }

    return result;
  }

  private int SortByCulture(
    PlayerProvince province, PlayerProvince nextProvince)
  {
    string cultureName = province.Prov.CurrentCulture.interialName;
    string nextCulture = nextProvince.Prov.CurrentCulture.interialName;
    int result = CompareString(cultureName, nextCulture);
    if (result == 0)
    {
      result = SortByNameConstant(province, nextProvince);
    }

    return result;
  }

  private int SortByPopulation(
    PlayerProvince province, PlayerProvince nextProvince)
  {
    float provincePopulation = province.Population;
    float nextProvPopulation = nextProvince.Population;
    int result = CompareFloat(provincePopulation, nextProvPopulation);
    if (result == 0)
    {
      result = SortByNameConstant(province, nextProvince);
    }

    return result;
  }

  private int SortByGdp(
    PlayerProvince province, PlayerProvince nextProvince)
  {
    float provinceGdp = province.GDP;
    float nextProvGdp = nextProvince.GDP;
    int result = CompareFloat(provinceGdp, nextProvGdp);
    if (result == 0)
    {
      result = SortByNameConstant(province, nextProvince);
    }

    return result;
  }

  /// <summary>
  /// The name column has no tie-breaker; it follows the direction flag like the other columns.
  /// </summary>
  private int SortByName(PlayerProvince province, PlayerProvince nextProvince)
  {
    string provinceName = province.Prov.interialName;
    string nextProvName = nextProvince.Prov.interialName;
    return CompareString(provinceName, nextProvName);
  }

  /// <summary>
  /// Tie-breaker that ignores SortAscending, so provinces with equal values end up in
  /// string.CompareTo name order whatever the chosen direction.
  /// </summary>
  private int SortByNameConstant(
    PlayerProvince province, PlayerProvince nextProvince)
  {
    string provinceName = province.Prov.interialName;
    string nextProvName = nextProvince.Prov.interialName;
    return provinceName.CompareTo(nextProvName);
  }

  private int SortByCountry(
    PlayerProvince province, PlayerProvince nextProvince)
  {
    GlobalPlayer provinceOwner = province.Owner;
    GlobalPlayer nextProvOwner = nextProvince.Owner;

    // If either province has no owner the pair compares as equal, so unowned provinces get no
    // fixed position relative to the others.
    if (provinceOwner != null && nextProvOwner != null)
    {
      int result = CompareString(
        provinceOwner.Country.interialName, nextProvOwner.Country.interialName);

      if (result == 0)
      {
        result = SortByNameConstant(province, nextProvince);
      }

      return result;
    }

    return 0;
  }

  protected virtual void OnDestroy()
  {
    CountriesProvider countries = GlobalManager.Instance.Countries;
    if (countries != null)
    {
      countries.OnNewProvinceUnlocked -= OnNewProvinceUnlocked;
    }
  }

  private void OnNewProvinceUnlocked(PlayerProvince province)
  {
    // Provinces already listed, matched by Prov.id or by reference, are ignored; a new one is
    // appended and the public SortValues re-sorts with the stored column and direction, raising
    // OnSortEnd and forcing the visible rows to reload.
    if (province != null && province.Prov != null)
    {
      string provinceId = province.Prov.id;
      if (ValuesList.Find(obj => obj.Prov.id == provinceId || obj == province) == null)
      {
        AddElement(province);
        SortValues(CurrentSortColumn, SortAscending);
      }
    }
  }
}
