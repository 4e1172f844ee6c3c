using System;
using System.Collections.Generic;

/// <summary>
/// The human's choice of own provinces to release as new countries.
/// </summary>
public class ProvinceLiberation
{
    private List<PlayerProvince> selectedProvinces = new List<PlayerProvince>();

    public List<PlayerProvince> SelectedProvinces { get { return selectedProvinces; } }

    public void ShowLiberationOptions(GlobalPlayer player)
    {
        throw new NotImplementedException();
    }

    public bool CheckIfProvinceCanBeSelected(PlayerProvince province)
    {
        throw new NotImplementedException();
    }

    public int GetWarmongerPoints()
    {
        throw new NotImplementedException();
    }

    public void Confirm()
    {
        throw new NotImplementedException();
    }

    public void Clear()
    {
        throw new NotImplementedException();
    }
}
