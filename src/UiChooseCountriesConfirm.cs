/*
 * Runs a modal province-picking mode on the map for three actions: adding a core, refusing an
 * owned core, or granting a province to another player. Each Start method does the same setup. It
 * stores the two players and the action, switches the map context and draws the selectable
 * provinces. It then subscribes to the camera's province-selection event, pauses the timer and
 * disables the time controls. OnProvinceSelected toggles the selection through the map view's draw
 * call. ConfirmProvinceAction opens the matching program window and hides this window, whose
 * OnBeforeHideWindow runs EndChoosingProvinceMode to undo the setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiChooseCountriesConfirm : UiBaseWindow
{
	[SerializeField]
	private GameObject confirmButton;

	[SerializeField]
	private Text selectedProvinceText;

	[Space]
	[SerializeField]
	private Text descriptionText;

	[SerializeField]
	private string descriptionKeyForAddCore;

	[SerializeField]
	private string descriptionKeyForRefuseCore;

	[SerializeField]
	private string descriptionKeyForGrantProvince;

	/// <summary>
	/// The two players are passed to every draw call and to the program window opened on confirm;
	/// EndChoosingProvinceMode sets both back to null.
	/// </summary>
	private GlobalPlayer currentInitiator;
	private GlobalPlayer currentTarget;

	/// <summary>
	/// Holds whatever the last draw call returned; null means nothing is picked, which hides the
	/// confirm button and makes ConfirmProvinceAction do nothing.
	/// </summary>
	private PlayerProvince selectedProvince;
	/// <summary>
	/// Context that was active before the mode began, restored when the mode ends.
	/// </summary>
	private MapContextView.ContexView prevView = MapContextView.ContexView.POLITIC;
	/// <summary>
	/// Whether the timer was already paused before the mode began, so ending the mode does not
	/// unpause a game the player had paused.
	/// </summary>
	private bool prevPause = false;

	/// <summary>
	/// Chooses which draw call OnProvinceSelected uses and which window ConfirmProvinceAction
	/// opens.
	/// </summary>
	private SelectType currentType;

	public enum SelectType
	{
		CreateNewCore,
		RefuseOwnedCore,
		GrantTargetPlayerOwnedCoreProvince
	}

	private GlobalManager CurrentGlobalManager
	{
		get 
		{
			return GlobalManager.Instance;
		}
	}

	private MapContextView ContexView
	{
		get
		{
			return CurrentGlobalManager.WorldData.MapContextView;
		}
	}

	private CameraController CameraSelector
	{
		get
		{
			return CurrentGlobalManager.camSelector;
		}
	}

	public override void OnSpawn()
	{
		UnityUiRoot.Instance.ChooseCountriesConfirm = this;
	}

	public void StartChoosingProvinceModeToMakeCore(GlobalPlayer initiatorPlayer, GlobalPlayer targetPlayer)
	{
		currentInitiator = initiatorPlayer;
		currentTarget = targetPlayer;
		currentType = SelectType.CreateNewCore;

		// Read before either SetContext call, so the context restored later is the player's own
		// and not POLITIC.
		prevView = ContexView.CurrentContex;
		ContexView.SetContext(MapContextView.ContexView.POLITIC);
		ContexView.SetContext(MapContextView.ContexView.MAKE_CORE_PROVINCE);

		// Passing null draws the selectable provinces with none of them picked.
		ContexView.DrawCoreProvinceMode(currentInitiator, currentTarget, null);

		// Added on each Start call and removed only in EndChoosingProvinceMode, so each Start must
		// be paired with an end before the next Start.
		CameraSelector.OnSelectProvince += OnProvinceSelected;

		// selectedProvince is null at this point unless a previous mode was left without ending,
		// so the confirm button normally starts hidden.
		ToggleConfirmButton();

		Show();

		// The pause state is saved before pausing; reading it afterwards would always give true.
		prevPause = GlobalManager.Instance.timer.IsPaused;
		GlobalManager.Instance.timer.Pause();
		UiTimeControlView.Instance.SetButtonsActive(false);

		selectedProvinceText.text = string.Empty;
		descriptionText.text = LanguageManager.Instance.GetValue(descriptionKeyForAddCore);
	}

	/// <summary>
	/// Same setup as the add-core mode, but it uses DrawCoreRefuseProvinceMode and the refuse
	/// description.
	/// </summary>
	public void StartChoosingProvinceModeToRefuseOwnedCore(GlobalPlayer initiatorPlayer, GlobalPlayer targetPlayer)
	{
		currentInitiator = initiatorPlayer;
		currentTarget = targetPlayer;
		currentType = SelectType.RefuseOwnedCore;

		prevView = ContexView.CurrentContex;
		ContexView.SetContext(MapContextView.ContexView.POLITIC);
		ContexView.SetContext(MapContextView.ContexView.MAKE_CORE_PROVINCE);

		ContexView.DrawCoreRefuseProvinceMode(currentInitiator, currentTarget, null);

		CameraSelector.OnSelectProvince += OnProvinceSelected;

		ToggleConfirmButton();

		Show();

		prevPause = GlobalManager.Instance.timer.IsPaused;
		GlobalManager.Instance.timer.Pause();
		UiTimeControlView.Instance.SetButtonsActive(false);

		selectedProvinceText.text = string.Empty;
		descriptionText.text = LanguageManager.Instance.GetValue(descriptionKeyForRefuseCore);
	}

	/// <summary>
	/// Same setup, but it uses the GRANT_PROVINCE context and DrawProvinceGrant; the granter is
	/// stored as initiator and the receiver as target.
	/// </summary>
	public void StartChoosingProvinceModeToGrantTargetPlayerOwnedCoreProvince(GlobalPlayer granter, GlobalPlayer receiver)
	{
		currentInitiator = granter;
		currentTarget = receiver;
		currentType = SelectType.GrantTargetPlayerOwnedCoreProvince;

		prevView = ContexView.CurrentContex;
		ContexView.SetContext(MapContextView.ContexView.POLITIC);
		ContexView.SetContext(MapContextView.ContexView.GRANT_PROVINCE);

		ContexView.DrawProvinceGrant(currentInitiator, currentTarget, null);

		CameraSelector.OnSelectProvince += OnProvinceSelected;

		ToggleConfirmButton();

		Show();

		prevPause = GlobalManager.Instance.timer.IsPaused;
		GlobalManager.Instance.timer.Pause();
		UiTimeControlView.Instance.SetButtonsActive(false);

		selectedProvinceText.text = string.Empty;
		descriptionText.text = LanguageManager.Instance.GetValue(descriptionKeyForGrantProvince);
	}

	public void EndChoosingProvinceMode()
	{
		currentInitiator = null;
		currentTarget = null;

		ContexView.SetContext(prevView);
		selectedProvince = null;

		CameraSelector.OnSelectProvince -= OnProvinceSelected;

		// Unpauses only if the game was running when the mode began.
		if(!prevPause)
		{
			GlobalManager.Instance.timer.Unpause();
		}
		UiTimeControlView.Instance.SetButtonsActive(true);
	}

	/// <summary>
	/// Does nothing until a province is selected. The unpause here and the one in
	/// EndChoosingProvinceMode both depend on prevPause, so together they resume only a game that
	/// was running before.
	/// </summary>
	public void ConfirmProvinceAction()
	{
		if(selectedProvince != null)
		{
			if(!prevPause)
			{
				GlobalManager.Instance.timer.Unpause();
			}
			// Window queueing is unblocked before the program window is opened.
			UnityUiRoot.Instance.WindowsManager.BlockWindowsQueqing = false;

			if(currentType == SelectType.CreateNewCore)
			{
				// Creating a core opens a spy operation window, while the other two actions open
				// program windows.
				CurrentGlobalManager.programs.ShowSpyOperationWindow(currentInitiator, currentTarget, Program.ProgramType.spyMakeCoreProvince);
			}
			else if(currentType == SelectType.RefuseOwnedCore)
			{
				CurrentGlobalManager.programs.ShowProgramWindow(currentInitiator, currentTarget, Program.ProgramType.refuseOwnedCoreProvince, -1);
			}
			else if(currentType == SelectType.GrantTargetPlayerOwnedCoreProvince)
			{
				CurrentGlobalManager.programs.ShowProgramWindow(currentInitiator, currentTarget, Program.ProgramType.dipGrantProvince, -1);
			}

			
			// Hiding leads to EndChoosingProvinceMode, which clears the players and selection only
			// after they have been handed to the program window above.
			HideWindow();
		}
	}

	/// <summary>
	/// Clicking a province that differs from the current selection passes it to the draw call, and
	/// clicking the selected one again passes null to deselect it. For example, click A selects A,
	/// click A again clears the selection, and click B selects B. The stored selection is whatever
	/// the draw call returns rather than the clicked province.
	/// </summary>
	public void OnProvinceSelected(ProvinceOnMap selectedMapProvince, bool useContext)
	{
		if(selectedMapProvince != null)
		{
			if(currentType == SelectType.CreateNewCore)
			{
				if(selectedMapProvince.PlayerProv != selectedProvince)
				{
					selectedProvince = ContexView.DrawCoreProvinceMode(currentInitiator, currentTarget, selectedMapProvince.PlayerProv);
				}
				else
				{
					selectedProvince = ContexView.DrawCoreProvinceMode(currentInitiator, currentTarget, null);
				}
			}
			else if(currentType == SelectType.RefuseOwnedCore)
			{
				if(selectedMapProvince.PlayerProv != selectedProvince)
				{
					selectedProvince = ContexView.DrawCoreRefuseProvinceMode(currentInitiator, currentTarget, selectedMapProvince.PlayerProv);
				}
				else
				{
					selectedProvince = ContexView.DrawCoreRefuseProvinceMode(currentInitiator, currentTarget, null);
				}
			}
			else if(currentType == SelectType.GrantTargetPlayerOwnedCoreProvince)
			{
				if(selectedMapProvince.PlayerProv != selectedProvince)
				{
					selectedProvince = ContexView.DrawProvinceGrant(currentInitiator, currentTarget, selectedMapProvince.PlayerProv);
				}
				else
				{
					selectedProvince = ContexView.DrawProvinceGrant(currentInitiator, currentTarget, null);
				}
			}

			ToggleConfirmButton();
		}

		// Runs even when the click hit no province, so the label always matches the current
		// selection.
		if(selectedProvince == null)
		{
			selectedProvinceText.text = string.Empty;
		}
		else
		{
			selectedProvinceText.text = selectedProvince.Prov.interialName;
		}
	}

	protected override void OnBeforeHideWindow()
	{
		EndChoosingProvinceMode();
	}

	/// <summary>
	/// The confirm button is shown only while a province is selected.
	/// </summary>
	private void ToggleConfirmButton()
	{
		confirmButton.SetActive(selectedProvince != null);
	}
}
