/*
 * Province table limited to human players' provinces: rows are loaded in InitEvents rather than on
 * enable and, when the serialized flag allows, kept current by the local player's province gain
 * and loss events.
 */
using System.Collections.Generic;

public class UiProvincePlayerStatisticsList : UiProvinceStatisticsList
{
	public UiProvincePlayerStatisticsList()
	{
	}

  /// <summary>
  /// Only sizes the content rect from rows already added; unlike the base class it neither clears
  /// nor fills the list.
  /// </summary>
  protected override void InitializeList()
  {
    RecalculateRectSize();
  }

  public override void InitEvents()
  {
    List<GlobalPlayer> countryList = GlobalManager.Instance.Countries.Gplayers;

    for (int i = 0; i < countryList.Count; i++)
    {
      GlobalPlayer country = countryList[i];
      if (country != null && country.IsHumanPlayer == true)
      {
        for (int f = 0; f < country.Provinces.Count; f++)
        {
          AddElement(country.Provinces[f]);
        }
      }
    }

    if (UseOnProvinceAddEvent == true)
    {
      GlobalManager.Instance.Player.OnProvinceGet += OnProvinceAdd;
      GlobalManager.Instance.Player.OnProvinceGive += OnProvinceRemove;
    }

    // The three-argument overload sorts in place by name with SortAscending false, without raising
    // OnSortEnd or resetting the scroll.
    SortValues(ValuesList, 0, false);
  }

  protected override void OnDestroy()
  {
    GlobalManager.Instance.Player.OnProvinceGet -= OnProvinceAdd;
    GlobalManager.Instance.Player.OnProvinceGive -= OnProvinceRemove;
  }

  protected virtual void OnProvinceAdd(PlayerProvince province)
  {
    if (province == null)
    {
      return;
    }

    string provinceId = province.Prov.id;
    if (ValuesList.Find(obj => obj.Prov.id == provinceId) != null)
    {
      return;
    }

    AddElement(province);
    RefreshViews();
    SortValues(ValuesList, 0, false);
  }

  private void OnProvinceRemove(PlayerProvince province)
  {
    RemoveElement(province);
    RefreshViews();
    SortValues(ValuesList, 0, false);
  }
}
