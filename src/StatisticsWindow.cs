/*
 * Popup that switches between two scrollable statistics tables, one for provinces and one for
 * states, each with its own grid header and tab button. Opening the popup hides both tabs, shows
 * the province table, and raises a flag that the next FixedUpdate consumes to bring the tabs back
 * and refresh both scroll views' scrollbars. ShowProvinceStatistics and ShowStatesStatistics each
 * activate one table and header and deactivate the other, rebuild its data, reset the shared
 * scroll bar to 0 and mark the matching tab active.
 */
using UnityEngine;

public class StatisticsWindow : PopupWidget
{
	public UIScrollView provinceStatisticsRoot;
	public UIScrollView statesStatisticsRoot;
	public ProvinceStatistics provinceStatistics;
	public ProvinceStatistics statesStatistics;
	public UIScrollBar scrollBar;

	public TabButton provinceTab;
	public TabButton nationsTab;

	private bool shouldReactivateTabs;

	public override void OnSpawn(MainMenu mainMenu)
	{
		mainMenu.StatisticsWindow = this;
	}

    public override void Show(System.Action YesAction, System.Action NoAction, string text)
	{
		base.Show(YesAction, NoAction, text);

		provinceTab.gameObject.SetActive(false);
		nationsTab.gameObject.SetActive(false);

		shouldReactivateTabs = true;

		ShowProvinceStatistics();
	}

	void Start () 
	{
		OnStart();
		provinceTab.Active = true;
	}

	/// <summary>
	/// Refreshes both tables' data, but only the province scroll view recomputes its scrollbars
	/// here.
	/// </summary>
	public void UpdateData()
	{
		provinceStatistics.UpdateData();
		statesStatistics.UpdateData();
		provinceStatisticsRoot.UpdateScrollbars();
	}

	public void HideContentOnPanel()
	{
		statesStatisticsRoot.gameObject.SetActive(false);
		statesStatistics.gridHeader.gameObject.SetActive(false);	

		provinceStatisticsRoot.gameObject.SetActive(false);
		provinceStatistics.gridHeader.gameObject.SetActive(false);

		provinceTab.gameObject.SetActive(false);
		nationsTab.gameObject.SetActive(false);
	}

	public void ShowProvinceStatistics()
	{
		statesStatisticsRoot.gameObject.SetActive(false);
		statesStatistics.gridHeader.gameObject.SetActive(false);

		provinceStatisticsRoot.gameObject.SetActive(true);
		provinceStatistics.gridHeader.gameObject.SetActive(true);
		provinceStatistics.UpdateData();

		scrollBar.value = 0.0f;

		provinceTab.Active = true;
		nationsTab.Active = false;

		provinceStatisticsRoot.UpdateScrollbars();
	}

	public void ShowStatesStatistics()
	{
		statesStatisticsRoot.gameObject.SetActive(true);
		statesStatistics.gridHeader.gameObject.SetActive(true);

		provinceStatisticsRoot.gameObject.SetActive(false);
		provinceStatistics.gridHeader.gameObject.SetActive(false);
		statesStatistics.UpdateData();

		scrollBar.value = 0.0f;

		provinceTab.Active = false;
		nationsTab.Active = true;

		statesStatisticsRoot.UpdateScrollbars();
	}

	void FixedUpdate()
	{
		// The flag is cleared first, so each Show re-enables the tabs on a single fixed step.
		if (shouldReactivateTabs)
		{
			shouldReactivateTabs = false;

			provinceTab.gameObject.SetActive(true);
			nationsTab.gameObject.SetActive(true);

			statesStatisticsRoot.UpdateScrollbars();
			provinceStatisticsRoot.UpdateScrollbars();
		}
	}
}
