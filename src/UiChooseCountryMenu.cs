/*
 * Drives the pre-game screen where the player picks a scenario and a country. OnStart builds one
 * button per scenario and one per country in the current scenario's list. It then selects a
 * country by moving the camera to its capital, and StartGame later reads the camera's selected
 * player. Scenario changes run in a coroutine behind a waiting screen that switches the global
 * scenario and rebuilds the country buttons. StartGame applies tutorial, suggest-list and demo
 * limits and may ask for confirmation for a weak country or a non-leading block member. It then
 * sets the main player, takes it out of its block unless it leads it, and starts the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DLC;
using UnityEngine.UI;

public class UiChooseCountryMenu : UiBaseWindow 
{
    public Transform scenarioRoot;
    public Transform chooseCountryRoot;
    public RectOffset normalPaddingRectOffset;
    public RectOffset expandedPaddingRectOffset;
    public UiStarPositionInEconomy economyStars;
	public UiStarsPostionInMilitary militaryStars;
    public UiScenarioButton scenarioButtonPrefab;
    public UiCountryToChoose chooseCountryPrefab;
	public Button startScenarioButton;

	[Space]
	public GameObject additionalCountriesButton;
	public Text additionalCountriesButtonText;

	[Space]
	public GameObject ngoCountriesButton;
	public Text ngoCountriesButtonText;

	/// <summary>
	/// The grid uses expanded padding and spacing below this count; for example, 4 countries get
	/// expanded layout and 5 get normal layout.
	/// </summary>
	private const int MAX_COUNTRIES_TO_EXPAND = 5;
	/// <summary>
	/// Compared with the mean of the economy and military star counts; for example, 2 and 1 stars
	/// give 1.5, which is below 2.0 and triggers the warning popup.
	/// </summary>
	public float poorCountryAverangeStarsLevel = 2.0f;
	public string poorCountryPopupTitleKey = string.Empty;
	public string poorCountryPopupDescriptionKey = string.Empty;

	public string blockMemberPopupDescriptionKey = string.Empty;

    public float normalSpacing = 4.0f;
    public float expandedSpacing = 29.0f;

	public string countryOutsideListKey = "COUNTRY_OUTSIDE_LIST";

	/// <summary>
	/// Set by ChooseTutorialScenario so that ChooseScenarioCorutine starts the game right after the
	/// switch.
	/// </summary>
	private bool loadTutorial;

    private List<UiCountryToChoose> countrySelectButtons = new List<UiCountryToChoose>();
    private List<UiScenarioButton> scenarioButtons = new List<UiScenarioButton>();

	/// <summary>
	/// The player chosen by StartGame, used afterwards by the strength check and by
	/// StartGameCorutine.
	/// </summary>
	private GlobalPlayer selectedPlayer;

	/// <summary>
	/// Both hold the camera's selected player over two GUI updates, so a change in selection can be
	/// detected.
	/// </summary>
	private GlobalPlayer currSelectedPlayer;
	private GlobalPlayer prevSelectedPlayer;

	private UiScenarioSettings scenarioSettings;

	public override void OnSpawn()
	{
		UnityUiRoot.Instance.ChooseCountryMenu = this;
	}

	protected override void OnStart()
	{
		// Once the real game is running this menu disables itself and builds nothing.
		if(GlobalManager.Instance.gameStage == GlobalManager.GameStage.actualyGame)
		{
			gameObject.SetActive(false);
			return;
		}

		scenarioSettings = GetComponentInChildren<UiScenarioSettings>();

        RectTransform rect = GetComponent<RectTransform>();
        // Zeroing the anchored position and size delta places the rect exactly on its anchors.
        rect.anchoredPosition = Vector2.zero;
        rect.sizeDelta = Vector2.zero;

		GlobalManager.Instance.WorldData.MapContextView.SetContext(MapContextView.ContexView.POLITIC);

		Scenario currentScenario = GlobalManager.Instance.Scenario;

		for(int index = 0; index < GlobalManager.Instance.scenarious.Length; index++)
		{
			AddScenario(GlobalManager.Instance.scenarious[index]);
		}

		SelectScenarioButton(currentScenario);

		// The list is reset before ReloadChoosenCountries builds the country buttons from it.
		currentScenario.ResetCountriesList();
		ReloadChoosenCountries();

		StartCoroutine(CheckStartTutorialPopup());

		loadTutorial = false;
		
		// ReloadChoosenCountries already selected countries[0]. This repeats the selection, and in
		// demo mode it moves to the first country the demo allows, or stays at index 0 if none is
		// allowed.
		List<string> countries = currentScenario.GetCurrentCountriesList();
		if(countries.Count > 0)
		{
			int selectCountryId = 0;

			if(GlobalManager.Instance.DemoOptions.IsDemoMode)
			{
				for(int j = 0; j < countries.Count; j++)
				{
					if(GlobalManager.Instance.DemoOptions.IsCountryAvailable(countries[j], currentScenario.id))
					{
						selectCountryId = j;
						break;
					}
				}
			}

			SelectCountryButton(countries[selectCountryId]);
		}

	}

	/// <summary>
	/// After half a second, asks once whether to start the tutorial; answering yes calls
	/// ChooseTutorialScenario.
	/// </summary>
	private IEnumerator CheckStartTutorialPopup()
	{
		yield return new WaitForSeconds(0.5f);

		if(GlobalManager.Instance.IsFirstTimeGame("FIRST_TIME"))
		{
			string text = LanguageManager.Instance.GetValue(GlobalManager.Instance.tutorials.doYouWantStartTutorialKey);
			UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(ChooseTutorialScenario, null, text, string.Empty, UiPopupSetupManager.PopupType.empty, true);
		}
	}

	/// <summary>
	/// When the camera selection changes, an open rename and flag window is refitted to the new
	/// player and the popup is hidden.
	/// </summary>
	protected override void OnGuiUpdate()
	{
		prevSelectedPlayer = currSelectedPlayer;
		currSelectedPlayer = GlobalManager.Instance.camSelector.SelectedPlayer;

		if(currSelectedPlayer != prevSelectedPlayer)
		{
			if(UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow != null && UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow.IsWindowVisible)
			{
				UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow.ConformWindowToCurrentPlayer();
			}

			if(UnityUiRoot.Instance.PopupWindow != null)
			{
				UnityUiRoot.Instance.PopupWindow.HideWindow();
			}
		}
	}

	/// <summary>
	/// Only in demo mode with a player selected, the start button is tinted white for tutorials or
	/// countries the demo allows and gray otherwise; outside demo mode its colour is left
	/// unchanged.
	/// </summary>
	void FixedUpdate()
	{
		if(GlobalManager.Instance.camSelector != null)
		{
			GlobalPlayer gp = GlobalManager.Instance.camSelector.SelectedPlayer;
			bool playerSelected = gp != null;
			bool demoMode = GlobalManager.Instance.DemoOptions.IsDemoMode;

			if(demoMode && playerSelected)
			{
				if(GlobalManager.Instance.Scenario.isTutorial == true)
				{
					startScenarioButton.targetGraphic.color = Color.white;
				}
				else if(GlobalManager.Instance.DemoOptions.IsCountryAvailable(gp.Country.id, GlobalManager.Instance.Scenario.id))
				{
					startScenarioButton.targetGraphic.color = Color.white;
				}
				else
				{
					startScenarioButton.targetGraphic.color = Color.gray;
				}
			}
		}
	}

	private void AddCountryToChoose(string countryName, Scenario currentScenario)
	{
		Country country = GlobalManager.Instance.Countries.GetCountry(countryName);
        UiCountryToChoose uiObj = GameObject.Instantiate(chooseCountryPrefab);
        uiObj.transform.SetParent(chooseCountryRoot);
        // The scale is reset after reparenting because SetParent keeps world space by default,
        // which can change the local scale.
        uiObj.transform.localScale = Vector3.one;
        uiObj.SetupCountry(country, currentScenario);
        uiObj.ParentMenu = this;

        countrySelectButtons.Add(uiObj);
	}

	/// <summary>
	/// Destroys every country button and empties the list, so the rebuild starts from nothing.
	/// </summary>
	private void ClearChooseCountries()
	{
		for(int i = 0; i <  countrySelectButtons.Count; i++)
		{
			GameObject.Destroy(countrySelectButtons[i].gameObject);
		}

		countrySelectButtons.Clear();
	}


	private void AddScenario(Scenario scenario)
	{
		UiScenarioButton uiObj = GameObject.Instantiate(scenarioButtonPrefab);
		uiObj.transform.SetParent(scenarioRoot);
		uiObj.transform.localScale = Vector3.one;
		uiObj.ParentMenu = this;
		uiObj.SetupScenario(scenario);

		scenarioButtons.Add(uiObj);
	}

	/// <summary>
	/// An id with no player does nothing. Otherwise the capital is selected and centred, which
	/// makes this player the camera's SelectedPlayer that StartGame reads.
	/// </summary>
	public void SelectCountryButton(string countryId)
	{
		CameraController selector = GlobalManager.Instance.camSelector;
		GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(countryId);
		if(player != null)
		{
			selector.SelectProvince(player.CapialProvince);
			selector.SetTarget(player.CapialProvince.Pos);

			Scenario.AdditionalCountriesToChoose val = GlobalManager.Instance.Scenario.GetCurrAdditionalCountriesSettings();
			if(val != null && val.selectFirstSpecialScenario)
			{
				StartCoroutine(SelectFirstAdditional(player));
			}
		}
	}

	/// <summary>
	/// Waits for the end of the frame, then stores the first additional task's manager id on the
	/// country and ticks the first additional toggle in the scenario settings.
	/// </summary>
	private IEnumerator SelectFirstAdditional(GlobalPlayer gp)
	{
		yield return new WaitForEndOfFrame();
		if(gp.Country.AdditionalTasks.Count > 0)
		{
			CountryTaskManager firstTask = gp.Country.GetFirstAdditionalTasks();
			if(firstTask != null)
			{
				gp.Country.AdditionalTasksId = firstTask.ManagerId;

				if(scenarioSettings != null)
				{
					scenarioSettings.ClickAdditionalFirstToggle();
				}
			}
		}
	}

	/// <summary>
	/// Compares country references against those of the current buttons; it returns false when
	/// there are no buttons.
	/// </summary>
	public bool IsCountryInSugestList(Country country)
	{
		if(countrySelectButtons.Count > 0)
		{
			for(int i = 0; i < countrySelectButtons.Count; i++)
			{
				if(countrySelectButtons[i].CurrentCountry == country)
				{
					return true;
				}
			}
		}

		return false;
	}

	public void ChangeCountriesList()
	{
		Scenario currScenario = GlobalManager.Instance.Scenario;
		currScenario.NextCountriesList();
		ReloadChoosenCountries();
	}

	public void RightButtonChangeCountriesList()
	{
		Scenario currScenario = GlobalManager.Instance.Scenario;
		currScenario.SetKoreanCrisisScenario();
		ReloadChoosenCountries();
	}

	/// <summary>
	/// Rebuilds the country buttons for the scenario's current list, lays out the grid by count and
	/// selects the first country. The NGO button needs additional countries, the NGO DLC and NGO
	/// not being disabled. Its label is set only if it is active in the hierarchy.
	/// </summary>
	private void ReloadChoosenCountries()
	{
		Scenario currScenario = GlobalManager.Instance.Scenario;

		ClearChooseCountries();

		additionalCountriesButton.SetActive(currScenario.HaveAdditionalCountries);

		ngoCountriesButton.SetActive(currScenario.HaveAdditionalCountries && DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) && !DLC.NGO.NgoManager.IsNgoDisabled);
		
		if(ngoCountriesButton.activeInHierarchy)
		{
			ngoCountriesButtonText.text = LanguageManager.Instance.GetValue("NORTH_KOREA_SCENARIO");
		}
		

		Scenario.AdditionalCountriesToChoose val = currScenario.GetCurrAdditionalCountriesSettings();
		if(val != null)
		{
			additionalCountriesButtonText.text = val.NameText;
		}
		
		List<string> countries = currScenario.GetCurrentCountriesList();

		for(int i = 0; i < countries.Count; i++)
		{
			AddCountryToChoose(countries[i], currScenario);
		}

        GridLayoutGroup grid = chooseCountryRoot.GetComponent<GridLayoutGroup>();

        if(countries.Count < MAX_COUNTRIES_TO_EXPAND)
        {
            grid.padding = expandedPaddingRectOffset;
            grid.spacing = new Vector2(expandedSpacing, 0.0f);
        }
        else
        {
            grid.padding = normalPaddingRectOffset;
            grid.spacing = new Vector2(normalSpacing, 0.0f);
        }

		if(countries.Count > 0)
		{
			SelectCountryButton(countries[0]);
		}

		// Raises the shared flag so the scenario settings react to the new country list.
		UiScenarioSettings.CountryTaskChanged = true;
	}

	/// <summary>
	/// Picks the first scenario marked as tutorial; if none exists, nothing happens.
	/// </summary>
	private void ChooseTutorialScenario()
	{
		Scenario tutorialScenario = null;
		for(int i = 0; i < GlobalManager.Instance.scenarious.Length; i ++)
		{
			if(GlobalManager.Instance.scenarious[i].isTutorial == true)
			{
				tutorialScenario = GlobalManager.Instance.scenarious[i];
				break;
			}
		}

		if(tutorialScenario != null)
		{
			loadTutorial = true;
			ChooseScenario(tutorialScenario);
		}
	}

	public void ChooseScenario(Scenario newScenario)
	{
		// Fake scenarios are ignored here.
		if(!newScenario.isFakeSceneario)
		{
			StartCoroutine(ChooseScenarioCorutine(newScenario));
		}
	}

	/// <summary>
	/// Does nothing if the scenario is already current. The three end-of-frame waits let the
	/// waiting screen render before the heavy switch. After that it marks the scenario's button,
	/// switches and restarts the world and timer, then rebuilds the country buttons.
	/// </summary>
	private IEnumerator ChooseScenarioCorutine(Scenario newScenario)
	{
		GlobalManager globalManager = GlobalManager.Instance;

		if(GlobalManager.Instance.Scenario != newScenario)
		{
			
			UiWaitingScreen.Instance.Show();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			SelectScenarioButton(newScenario);

			globalManager.SetScenario(newScenario.id);
			globalManager.ChangeScenario(false); 
			globalManager.timer.StartNew();

			Scenario currentScenario = GlobalManager.Instance.Scenario;
			currentScenario.ResetCountriesList();
			ReloadChoosenCountries();

			if(UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow != null && UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow.IsWindowVisible)
			{
				UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow.HideWindow();
			}

			UiWaitingScreen.Instance.Hide();

			// A switch requested by the tutorial prompt goes straight into the game, and the flag
			// is cleared so later switches do not.
			if(loadTutorial == true)
			{
				loadTutorial = false;
				StartGame();
			}
		}
	}

	/// <summary>
	/// Marks only the button of the given scenario as active and all the others as inactive.
	/// </summary>
	public void SelectScenarioButton(Scenario scenario)
	{
		for(int i = 0; i < scenarioButtons.Count; i ++)
		{
			if(scenarioButtons[i].CurrentScenario == scenario)
			{
				scenarioButtons[i].SetToggleState(true);
			}
			else
			{
				scenarioButtons[i].SetToggleState(false);
			}
		}
	}



    /// <summary>
    /// Leaving is blocked while the rename and flag window is open.
    /// </summary>
    public void BackToMenu()
    {
        if (UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow != null && UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow.IsWindowVisible)
        {
            return;
        }
        
        LoadingManager.Instance.GoToMenuScene();
    }

	/// <summary>
	/// Returns without starting while the rename window is open, the country can't be played, no
	/// country is chosen, the country is outside a required suggest list, or the demo forbids it.
	/// Otherwise the strength check decides between starting now and asking first.
	/// </summary>
	public void StartGame()
	{
		if(UnityUiRoot.Instance != null && UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow != null && UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow.IsWindowVisible)
		{
			return;
		}

		selectedPlayer = GlobalManager.Instance.camSelector.SelectedPlayer;
		UiCountryToChoose firstAvailableButton = null;

		if(countrySelectButtons.Count > 0)
		{
			firstAvailableButton = countrySelectButtons[0];
		}

		// Tutorial chosing countries
		if(GlobalManager.Instance.Scenario.CountriesCanBeSelectedOnlyFromSugestList && GlobalManager.Instance.Scenario.isTutorial && firstAvailableButton != null)
		{
			// In a tutorial limited to the suggest list, the first button's country replaces
			// whatever the camera has selected.
			selectedPlayer = GlobalManager.Instance.Countries.GetPlayerFromCountryId(firstAvailableButton.CurrentCountry.id);
		}

		if(selectedPlayer != null && selectedPlayer.Country.cantBePlayed)
		{
			return;
		}

		// Player didn't select a country on the map: select the first country from the list
		if(selectedPlayer == null)
		{
			if(firstAvailableButton != null)
			{
				// This only moves the camera selection; selectedPlayer stays null, so the next
				// check returns and a later call uses the newly selected country.
				firstAvailableButton.SelectCountry();
			}
			else
			{
				return;
			}
		}

		// Player selected country out of suggest list
		if(selectedPlayer == null ||  GlobalManager.Instance.Scenario.CountriesCanBeSelectedOnlyFromSugestList && IsCountryInSugestList(selectedPlayer.Country) == false)
		{
			return;
		}

		// Tutorials skip the demo check, and the demo message is shown only if no popup is already
		// visible.
		if(GlobalManager.Instance.Scenario.isTutorial == false && GlobalManager.Instance.DemoOptions.CanStartGame(selectedPlayer) == false)
		{
			if(UnityUiRoot.Instance.PopupWindow.IsWindowVisible == false)
			{
				UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, GlobalManager.Instance.DemoOptions.NotInDemoString, null);
			}
            return;
		}
	
		// When the check shows a popup, answering yes starts the game through
		// StartWinthPoorCountry.
		if(CheckIfCountryIsStrongEnought())
		{
			StartCoroutine(StartGameCorutine());
		}
		


	}

	/// <summary>
	/// Averages the two star counts and shows one popup for a weak country, a non-leading block
	/// member, or both. For example, 3 and 1 stars give 2.0, which is not below 2.0, so no weak
	/// warning appears. The title always uses the weak-country key, and both texts are joined by
	/// three line breaks.
	/// </summary>
	private bool CheckIfCountryIsStrongEnought()
	{
		float averangeStars = economyStars.StarNr + militaryStars.StarNr;
		averangeStars *= 0.5f;

		bool poorCountryPopup = false;
		bool blockMemberPopup = false;
		if(averangeStars < poorCountryAverangeStarsLevel)
		{
			poorCountryPopup = true;
		}

		if(selectedPlayer.MemberOfBlock != null && selectedPlayer.MemberOfBlock.Leader != selectedPlayer)
		{
			blockMemberPopup = true;
		}

		if(poorCountryPopup || blockMemberPopup)
		{
			string title = LanguageManager.Instance.GetValue(poorCountryPopupTitleKey);
			string text = string.Empty;

			if(poorCountryPopup)
			{
				text += LanguageManager.Instance.GetValue(poorCountryPopupDescriptionKey);
			}

			if(poorCountryPopup && blockMemberPopup)
			{
				text += "\n\n\n";
			}

			if(blockMemberPopup)
			{
				text += LanguageManager.Instance.GetValue(blockMemberPopupDescriptionKey);
			}

			UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(StartWinthPoorCountry, null, title, text, UiPopupSetupManager.PopupType.empty, true);
			return false;
		}
	
		return true;
	}

	private void StartWinthPoorCountry()
	{
		StartCoroutine(StartGameCorutine());
	}

	/// <summary>
	/// Waits three frames behind the waiting screen, makes the chosen player the main player and
	/// removes it from its block unless it leads it, then starts the game. The waiting screen is
	/// hidden even when no player was chosen.
	/// </summary>
	private IEnumerator StartGameCorutine()
	{
		GlobalManager globalManager = GlobalManager.Instance;
		UiWaitingScreen.Instance.Show();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if(selectedPlayer != null)
		{
			GlobalManager.Instance.SetMainPlayer(selectedPlayer);

			Block selectPlayerBlock = selectedPlayer.MemberOfBlock;
			if(selectPlayerBlock != null && selectPlayerBlock.Leader != selectedPlayer)
			{
				GlobalManager.Instance.blocks.LeavePlayerFromBlock(selectedPlayer, selectPlayerBlock, false);
			}

			globalManager.StartActualGame(false);
		}
		UiWaitingScreen.Instance.Hide();
	}
}
