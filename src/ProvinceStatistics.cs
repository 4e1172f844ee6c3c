/*
 * Fills a DataGrid with one row per province of every player, or one row per player, depending on
 * statisticsType. It also adds a row of localized header buttons, and each button sorts the grid
 * by its own column. The structure is built lazily on the first UpdateData call, and later calls
 * only refresh the grid. During each refresh the header items are deactivated, then reactivated
 * with a grid reposition on the next FixedUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProvinceStatistics : MonoBehaviour 
{
    public DataGrid grid;
	public StatisticsType statisticsType = StatisticsType.PROVINCE_STATISTICS;
	public List<string> columnNameKeys;
	private bool isInitialized = false;
	public bool IsInitialized
	{
		get
		{
			return isInitialized;
		}
	}

    #region Header

    public UIGrid gridHeader;
    public UIButton buttonPrefab;
    private List<GameObject> headerItems = new List<GameObject>();

    #endregion

    /// <summary>
    /// updates the actual data based on the type of view
    /// </summary>
    public void UpdateData()
    {
		// The structure is built once, so rows are not added or removed if players or provinces
		// change later.
		if (!isInitialized)
		{
			InitializeStructure();
		}

		UpdateStatistics();
    }

    #region Header functions

    void CreateHeader()
    {
        // Without a header grid, no buttons are created and headerItems stays empty, so hiding and
        // showing the header does nothing.
        if (gridHeader != null)
        {
            headerItems.Clear();

            LanguageManager data = LanguageManager.Instance;

            for (int i = 0; i < columnNameKeys.Count; i++)
            {
                string atr = data.GetValue(columnNameKeys[i]);

                GameObject headerItem = NGUITools.AddChild(gridHeader.gameObject, buttonPrefab.gameObject);
                headerItems.Add(headerItem);

                UIButton buttonGo = headerItem.GetComponent<UIButton>();
                GridCell headerCell = headerItem.GetComponent<GridCell>();
                headerCell.HideIcons();

                headerCell.storedData = atr;
                headerCell.UpdateText();

                // The loop index is copied so each lambda keeps its own column number; capturing i
                // directly would make every button use the final value of i.
                int columnNumber = i;
                buttonGo.onBntClick = (string id) =>
                {
                    grid.SortData(columnNumber, headerCell);
                };
            }

            gridHeader.repositionNow = true;
        }
    }

    #endregion 

	private void InitializeStructure()
	{
		isInitialized = true;

		CreateHeader();

		// Any other StatisticsType value gets header buttons but no rows.
		switch (statisticsType)
		{
			case StatisticsType.PROVINCE_STATISTICS:
				{
					InitializeProvinces();
					break;
				}
			case StatisticsType.STATES_STATISTICS:
				{
					InitializeStates();
					break;
				}
		}
	}

	private void InitializeProvinces()
	{
		List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
		for (int i = 0; i < players.Count; i++)
		{
			List<PlayerProvince> provinces = players[i].Provinces;
			for (int j = 0; j < provinces.Count; j++)
			{
				PlayerProvince province = provinces[j];
				// A local copy is required because a list element cannot be passed by ref.
				SingleRowContainer rowContainer = new SingleRowContainer(ref province);
				grid.addRow(rowContainer, SingleRowContainer.ViewType.PROVINCE_STATISTICS);

			}
		}
	}

	private void InitializeStates()
	{
		List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
		for (int i = 0; i < players.Count; i++)
		{
			GlobalPlayer player = players[i];
			SingleRowContainer rowContainer = new SingleRowContainer(ref player);
			grid.addRow(rowContainer, SingleRowContainer.ViewType.STATES_STATISTICS);
		}
	}

	/// <summary>
	/// Set by UpdateStatistics and cleared by FixedUpdate once the header items are active again.
	/// </summary>
	private bool shouldReenableItems = false;
	private void FixedUpdate()
	{
		if (shouldReenableItems)
		{
			SetObjectListActive(headerItems, true);
			gridHeader.repositionNow = true;
			shouldReenableItems = false;
		}
	}

	private void UpdateStatistics()
	{
		// The header is repositioned immediately, then kept hidden until the next fixed step while
		// the grid refreshes its data.
		gridHeader.Reposition();
		SetObjectListActive(headerItems, false);
		shouldReenableItems = true;
		grid.UpdateData();		
	}

	private void SetObjectListActive(List<GameObject> currentObjectList, bool setActive)
	{
		for (int i = 0; i < currentObjectList.Count; i++)
		{
			currentObjectList[i].SetActive(setActive);
		}
	}

	public enum StatisticsType
	{
		PROVINCE_STATISTICS,
		STATES_STATISTICS
	}

}
