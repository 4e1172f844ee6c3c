using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window where the human picks countries, e.g. the targets of a resolution: one toggle per existing
/// country except the excluded ones. Confirming hands the picked countries to the caller; closing
/// either way shows the window the selector was opened from again.
/// </summary>
public class UiCountriesSelectorWindow : UiBaseWindow
{
    [SerializeField]
    private Transform countriesRoot;
    [SerializeField]
    private Toggle countryTogglePrefab;
    [SerializeField]
    private Text limitLabel;
    [SerializeField]
    private string limitKey = "UN_COUNTRIES_SELECTOR_LIMIT";

    private List<Toggle> countryToggles = new List<Toggle>();
    private List<GlobalPlayer> countries = new List<GlobalPlayer>();
    private Action<List<GlobalPlayer>> onSelected;
    private int limit;
    private UiBaseWindow returnWindow;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.CountriesSelector = this;
    }

    /// <summary>
    /// Shows every existing country but those in excludedCountries. A limit of 0 means no limit.
    /// </summary>
    public void EnableSelectorMode(List<GlobalPlayer> excludedCountries, Action<List<GlobalPlayer>> onSelected, int limit, UiBaseWindow returnWindow)
    {
        this.onSelected = onSelected;
        this.limit = limit;
        this.returnWindow = returnWindow;

        countries.Clear();
        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] != null && !players[i].NoneExist && !excludedCountries.Contains(players[i]))
            {
                countries.Add(players[i]);
            }
        }

        for (int i = countryToggles.Count; i < countries.Count; i++)
        {
            Toggle newToggle = Instantiate(countryTogglePrefab);
            newToggle.transform.SetParent(countriesRoot);
            newToggle.transform.localScale = Vector3.one;
            countryToggles.Add(newToggle);
        }

        for (int i = 0; i < countryToggles.Count; i++)
        {
            bool isUsed = i < countries.Count;
            countryToggles[i].gameObject.SetActive(isUsed);
            countryToggles[i].isOn = false;
            if (isUsed)
            {
                countryToggles[i].GetComponentInChildren<Text>(true).text = countries[i].Country.interialName;
            }
        }

        limitLabel.gameObject.SetActive(limit > 0);
        limitLabel.text = string.Format(LanguageManager.Instance.GetValue(limitKey), limit);

        Show();
    }

    /// <summary>
    /// The confirm button: nothing happens until one country, and no more than the limit, is picked.
    /// </summary>
    public void ConfirmSelection()
    {
        List<GlobalPlayer> selected = new List<GlobalPlayer>();
        for (int i = 0; i < countries.Count; i++)
        {
            if (countryToggles[i].isOn)
            {
                selected.Add(countries[i]);
            }
        }

        if (selected.Count == 0 || (limit > 0 && selected.Count > limit))
        {
            return;
        }

        Action<List<GlobalPlayer>> callback = onSelected;
        onSelected = null;
        if (callback != null)
        {
            callback(selected);
        }
        HideWindow();
    }

    /// <summary>
    /// The close button: the selection is dropped.
    /// </summary>
    public void CancelSelection()
    {
        onSelected = null;
        HideWindow();
    }

    protected override void OnBeforeHideWindow()
    {
        base.OnBeforeHideWindow();
        UiBaseWindow windowToShow = returnWindow;
        returnWindow = null;
        if (windowToShow != null)
        {
            windowToShow.Show();
        }
    }
}
