using System.Collections.Generic;

/// <summary>
/// The human's choice of own provinces to release as new countries. While it is shown, the map
/// colours the provinces that can be released and selecting one on the map adds or removes it.
/// </summary>
public class ProvinceLiberation
{
    private List<PlayerProvince> selectedProvinces = new List<PlayerProvince>();
    private GlobalPlayer player;
    private MapContextView.ContexView previousContext = MapContextView.ContexView.POLITIC;

    public List<PlayerProvince> SelectedProvinces { get { return selectedProvinces; } }

    public void ShowLiberationOptions(GlobalPlayer player)
    {
        this.player = player;
        selectedProvinces.Clear();

        GlobalManager manager = GlobalManager.Instance;
        MapContextView contextView = manager.WorldData.MapContextView;
        previousContext = contextView.CurrentContex;
        contextView.ProvinceLiberator = this;
        contextView.SetContext(MapContextView.ContexView.LIBERATE);

        manager.camSelector.OnSelectProvince -= OnSelectProvince;
        manager.camSelector.OnSelectProvince += OnSelectProvince;
    }

    /// <summary>
    /// Any own province but the capital can be released.
    /// </summary>
    public bool CheckIfProvinceCanBeSelected(PlayerProvince province)
    {
        return player != null && province != null && province.Owner == player && !province.IsCapitalProvince;
    }

    /// <summary>
    /// The warmonger change the release brings: the liberation value per province.
    /// </summary>
    public int GetWarmongerPoints()
    {
        return selectedProvinces.Count * GlobalManager.Instance.relations.WarmongerForProvinceLiberation;
    }

    /// <summary>
    /// Each selected province becomes a new country liberated by the player, and the window
    /// naming the new countries follows.
    /// </summary>
    public void Confirm()
    {
        Queue<Country> liberatedCountries = new Queue<Country>();
        CountriesProvider countries = GlobalManager.Instance.Countries;
        for (int i = 0; i < selectedProvinces.Count; i++)
        {
            if (!CheckIfProvinceCanBeSelected(selectedProvinces[i]))
            {
                continue;
            }
            GlobalPlayer newPlayer = countries.CreateNewCountry(selectedProvinces[i], player, player, null, true, true, false, false);
            if (newPlayer != null)
            {
                liberatedCountries.Enqueue(newPlayer.Country);
            }
        }

        if (liberatedCountries.Count > 0 && UnityUiRoot.Instance.CreateLiberatedCountryWindow != null)
        {
            UnityUiRoot.Instance.CreateLiberatedCountryWindow.ShowLiberatedCountries(liberatedCountries);
        }
    }

    public void Clear()
    {
        selectedProvinces.Clear();

        GlobalManager manager = GlobalManager.Instance;
        manager.camSelector.OnSelectProvince -= OnSelectProvince;
        MapContextView contextView = manager.WorldData.MapContextView;
        if (contextView.ProvinceLiberator == this)
        {
            contextView.ProvinceLiberator = null;
            contextView.SetContext(previousContext);
        }
        player = null;
    }

    private void OnSelectProvince(ProvinceOnMap province, bool applyContext)
    {
        PlayerProvince playerProvince = province != null ? province.PlayerProv : null;
        if (!CheckIfProvinceCanBeSelected(playerProvince))
        {
            return;
        }
        if (selectedProvinces.Contains(playerProvince))
        {
            selectedProvinces.Remove(playerProvince);
        }
        else
        {
            selectedProvinces.Add(playerProvince);
        }
        GlobalManager.Instance.WorldData.MapContextView.DrawContext();
    }
}
