/*
 * Unity UI root that makes itself the static Instance and builds the main, fullscreen and overlay
 * canvases from prefabs in Awake. It keeps their CanvasScalers and takes the UiWindowsManager from
 * the main canvas. It also queues UI elements from DLCs that have a manager, so Start's
 * first-stage spawn includes them. Start then applies mobile scaling, binds the province canvas to
 * the map camera and spawns the first GUI stage; SpawnActualGameGUI spawns the second stage later.
 * Windows register themselves in its many properties, and other code reaches them through
 * Instance, as UiUnitedNationWindow.OnSpawn does with UnityNationsWindow.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnityUiRoot : MonoBehaviour
{
	public const int OK_POPUP_DEPTH = 1000;
	public const int EVENT_WINDOW_DEPTH = 900;

	[SerializeField]
	private Canvas provinceOnMapCanvas; //referencja do canvasa, do ktorego podpinamy wszelakie cyferki na mapie
	private TouchInputModule touchInput;

	public Color unableToActivateProjectsColor;

	[SerializeField]
	private UiSpawner unityUiMainCanvasPrefab; //główny canvas z interfejsem
	[SerializeField]
	private UiFullscreenRoot secondaryCanvasPrefab;
	[SerializeField]
	private Canvas masterCanvasPrefab;

	/// <summary>
	/// Scalers of the main, fullscreen and overlay canvases, in that order; each stays null when
	/// its prefab is unset or has no CanvasScaler, and SetGuiScale skips null ones.
	/// </summary>
	private CanvasScaler firstCanvas;
	private CanvasScaler secondCanvas;
	private CanvasScaler thirthCanvas;

	private UiFullscreenRoot uiFullscreenCanvas;
	/// <summary>
	/// Instance of masterCanvasPrefab, set only in Awake; it is the parent used by
	/// MoveToOverlayCanvas.
	/// </summary>
	public Canvas OverlayCanvas { get; private set; }
	private UiSpawner unityUiMainCanvas;
	/// <summary>
	/// Public so it can be set in the inspector; Awake replaces it only when the spawned main
	/// canvas carries a UiWindowsManager.
	/// </summary>
	public UiWindowsManager windowsManager;

	private RectTransform rectTransform;

	#region okna do odbłokowywania
	private static UnityUiRoot instance; //singleton
	private UiEventWindow eventWindow;
	private UiProgramInplementWindow programWindow;
	private UiBlockIntegrationWindow blockWindow;
	private UiMilitaryUnitWindow militaryUnitWindow;
	private UiStockExchangeWindow stockExchangeWindow;
	private UiStockExchangedCountrySelectView stockExchangeSelectCountry;
	private UiPopup popupWindow;
	#endregion

	#region publique parametry
	public Canvas ProvinceOnMapCanvas
	{
		get { return provinceOnMapCanvas; }
	}

	public CanvasScaler FirstCanvas
	{
		get { return firstCanvas; }
	}

	public CanvasScaler SecondCanvas
	{
		get { return secondCanvas; }
	}

	public CanvasScaler ThirthCanvas
	{
		get { return thirthCanvas; }
	}

	public UiFullscreenRoot UiFullscreenCanvas
	{
		get { return uiFullscreenCanvas; }
	}

	public UiSpawner UnityUiMainCanvas
	{
		get { return unityUiMainCanvas; }
	}

	public UiWindowsManager WindowsManager
	{
		get { return windowsManager; }
	}

	public RectTransform RectTransform
	{
		get { return rectTransform; }
	}

	public static UnityUiRoot Instance
	{
		get { return instance; }
		// The public setter lets other code replace or clear the singleton that Awake assigns.
		set { instance = value; }
	}

	/// <summary>
	/// These window references start null and are filled in by the windows themselves when they
	/// spawn, so reading one before that spawn gives null.
	/// </summary>
	public UiEventWindow EventWindow
	{
		get { return eventWindow; }
		set { eventWindow = value; }
	}

	public UiProgramInplementWindow ProgramWindow
	{
		get { return programWindow; }
		set { programWindow = value; }
	}

	public UiBlockIntegrationWindow BlockWindow
	{
		get { return blockWindow; }
		set { blockWindow = value; }
	}

	public UiMilitaryUnitWindow MilitaryUnitWindow
	{
		get { return militaryUnitWindow; }
		set { militaryUnitWindow = value; }
	}

	public UiProvinceBuildingWindow ProvinceBuildingWindow { get; set; }

	public UiStockExchangeWindow StockExchangeWindow
	{
		get { return stockExchangeWindow; }
		set { stockExchangeWindow = value; }
	}

	public UiStockExchangedCountrySelectView StockExchangeSelectCountry
	{
		get { return stockExchangeSelectCountry; }
		set { stockExchangeSelectCountry = value; }
	}

	public DebugEventStarterWindow DebugEventStarterWindow { get; set; }

	public UiPopup PopupWindow
	{
		get { return popupWindow; }
		set { popupWindow = value; }
	}

	/// <summary>
	/// Read by UiUnitedNationWindow.OnBeforeHideWindow, which checks it for null before cancelling
	/// a visible popup.
	/// </summary>
	public UiResolutionConfirmPopup ResolutionConfirmPopup { get; set; }

	public UiTooltip Tooltip { get; set; }

	public UIContextViewMenu ContextViewMenu { get; set; }

	public UiStatisticsWindow WindowStatistics { get; set; }

	public UiProjectsWindow ProjectsWindow { get; set; }

	public UiScoreRankingEndGame ScoreRankEndgameWindow { get; set; }

	public UiChooseCountriesConfirm ChooseCountriesConfirm { get; set; }

	public UiRunningTheatreView RunningTheatreWindow { get; set; }

	public UiCreateTheatreWindow CreateTheatreWindow { get; set; }

	public UiVotingWindow VotingWindow { get; set; }

	public UiMilitaryUnitBuyWindow UnitBuyWindow { get; set; }

	public UiNuclearWindow NuclearWindow { get; set; }

	public UiFundingWindow FundingWindow { get; set; }

	public UiCountriesSelectorWindow CountriesSelector { get; set; }

	public UiPayDebtWindow PayDabtWindow { get; set; }

	public UiDeclatrateWarWindow DeclarateWarWindow { get; set; }

	public UiProvinceLiberationWindow ProvinceLiberation { get; set; }

	public UiBlockJoinWindow BlockJoiWindow { get; set; }

	public UiTaskWindow TaskWindow { get; set; }

	public UiUnitedNationWindow UnityNationsWindow { get; set; }

	public UiPeaceNegotiationWindow PeaceNegotiationWindow { get; set; }

	public UiPeaceNegotiationProvinceMenu PeaceNegotiationProvinceMenu { get; set; }

	public UiProjectConstraintsWindow ProjectConstraintsWindow { get; set; }

	public UiProjectsWindowDetails ProjectFullscreenWindow { get; set; }

	public UiProjectConstraintsWindow ProjectConstraintsWindowFullscreen { get; set; }

	public UiNuclearAttackResultWindow NuclearAttackResultWindow { get; set; }

	public UiScoreRankingWindow RankingWindow { get; set; }

	public UiChooseCountryMenu ChooseCountryMenu { get; set; }

	public UiSaveWindow SaveWindow { get; set; }

	public UiPauseMenu PauseMenu { get; set; }

	public UiBackgroundBlend BackgroundBlend { get; set; }

	public UiPopupTaskComplete TaskCompletPopup { get; set; }

	public UiSystemModificatorsWindow SystemModificatorsWindow { get; set; }

	public UiOptionsWindow OptionsWindow { get; set; }

	public UiTutorialWindow TutorialWindow { get; set; }

	public UiLobbingResultWindow LobbingResultWindow { get; set; }

	public UiJoinToBockDuringWar JoinToBockDuringWar { get; set; }

	public UiCircleMenuRoot StartCircleRoot { get; set; }

	public UiCircleMenu StartCircleMenu { get; set; }

	public UiCircleMenu BuildingInProvinceCircularMenu { get; set; }

	public UiCircleDeclarateWar CircleDeclarateWarWindow { get; set; }

	public UiAutosSavingFrame AutosSavingFrame { get; set; }

	public UiSeparatismWindow SeparatismWindow { get; set; }

	public UiChangeCountryNameFlagWindow ChangePlayerCountryNameFlagWindow { get; set; }

	public UiCreateLiberatedCountryWindow CreateLiberatedCountryWindow { get; set; }

	public UiBlockChangeNameWindow BlockChangeNameWindow { get; set; }

	public DLC.NGO.UiNgoMainWindow NgoMainWindow { get; set; }

	public DLC.NGO.UiPopupOrganizationTaskComplete NgoTaskCompletePopup { get; set; }

	public UiProvincesList SideMenuProvincesList { get; set; }
	#endregion

	#region metody unity
	void Awake()
	{
		// Assigned before the Instantiate calls, because Unity runs Awake on active spawned
		// objects inside Instantiate, and their code may need Instance.
		instance = this;
		rectTransform = GetComponent<RectTransform>();

		if (unityUiMainCanvasPrefab != null)
		{
			unityUiMainCanvas = Instantiate(unityUiMainCanvasPrefab);
			firstCanvas = unityUiMainCanvas.GetComponent<CanvasScaler>();
		}

		if (secondaryCanvasPrefab != null)
		{
			uiFullscreenCanvas = Instantiate(secondaryCanvasPrefab);
			secondCanvas = uiFullscreenCanvas.GetComponent<CanvasScaler>();
		}

		if (masterCanvasPrefab != null)
		{
			OverlayCanvas = Instantiate(masterCanvasPrefab);
			thirthCanvas = OverlayCanvas.GetComponent<CanvasScaler>();
		}

		if (unityUiMainCanvas != null)
		{
			UiWindowsManager manager = unityUiMainCanvas.GetComponent<UiWindowsManager>();

			if (manager != null)
			{
				windowsManager = manager;
			}
		}

		// DLC elements are added here in Awake so they are already queued when Start calls
		// SpawnFirstStageGui and when SpawnActualGameGUI runs later.
		if (DLC.DlcManager.instance != null && UnityUiMainCanvas != null)
		{
			DLC.DlcElements[] dlcElements = DLC.DlcManager.instance.GetAvailableDlcElements();

			for (int i = 0; i < dlcElements.Length; i++)
			{
				//jezeli dlc nie ma swojego menadżera to przejdz dalej
				if (dlcElements[i].Manager == null)
				{
					continue;
				}

				unityUiMainCanvas.AddFirstStageSpawnElements(dlcElements[i].UiFirstStageElements);
				unityUiMainCanvas.AddSecondStageSpawnElements(dlcElements[i].UiSecondStageElements);
			}
		}
	}

	/// <summary>
	/// Przenosi obiekt do master canvasu - czyli na canvas z maksymalnym marginesem
	/// </summary>
	/// <param name="gameObject"></param>
	public void MoveToOverlayCanvas(GameObject gameObject)
	{
		if (gameObject != null && OverlayCanvas != null)
		{
			// SetParent keeps the world position by default, so the scale is reset to one
			// afterwards to undo any scale change picked up from the new parent.
			gameObject.transform.SetParent(OverlayCanvas.transform);
			gameObject.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Expects uiFullscreenCanvas to exist, which happens only when secondaryCanvasPrefab was set
	/// before Awake ran.
	/// </summary>
	public void MoveWindowToFullscreenCanvas(GameObject gameObject)
	{
		gameObject.transform.SetParent(uiFullscreenCanvas.transform);
		gameObject.transform.localScale = Vector3.one;
	}

	void Start()
	{
		// With no main canvas prefab, the scaler on this object becomes the first canvas, so
		// SetGuiScale still has a target.
		if (firstCanvas == null)
		{
			firstCanvas = this.gameObject.GetComponent<CanvasScaler>();
		}

		// Mobile scaling runs only when GameLayout and GlobalManager both exist and the game
		// reports a mobile device.
		if (GameLayout.Instance != null && GlobalManager.Instance != null && GlobalManager.Instance.IsRunningOnMobile() == true)
		{
			SetGuiScale(GameLayout.Instance.DynamicMobileScaleW, GameLayout.Instance.DynamicMobileScaleH);
		}

		if (provinceOnMapCanvas != null && GlobalManager.Instance.camSelector != null)
		{
			provinceOnMapCanvas.worldCamera = GlobalManager.Instance.camSelector.Cam;
			// In screen-space-camera mode this puts the province canvas one unit in front of the
			// map camera.
			provinceOnMapCanvas.planeDistance = 1;
		}

		if (unityUiMainCanvas != null)
		{
			// Runs in Start, after every Awake, including the DLC registration above; the second
			// stage waits for SpawnActualGameGUI.
			unityUiMainCanvas.SpawnFirstStageGui();
		}
	}

	/// <summary>
	/// Spawnuje właściwy gui gry
	/// </summary>
	public void SpawnActualGameGUI()
	{
		unityUiMainCanvas.SpawnSecondStageGui();
	}
	#endregion

	#region metody publiczne

	/// <summary>
	/// Opens a circular menu only during the actual game stage, with a player selected and no
	/// window visible; the menu type depends on whether the selected player is the local player.
	/// </summary>
	public void TryShowCircularMenu(bool hideMenuBefore)
	{
		GlobalManager gMan = GlobalManager.Instance;

		if (gMan.gameStage == GlobalManager.GameStage.actualyGame && gMan.camSelector.SelectedPlayer != null && WindowsManager.WindowIsVisible == false)
		{
			bool isHumanPlayer = gMan.camSelector.SelectedPlayer == gMan.Player;
			ShowCircularMenu(hideMenuBefore, isHumanPlayer);
		}
	}

	private void ShowCircularMenu(bool hideBeforeOpen, bool isHumanPlayer)
	{
		// Aborts when the camera selector is missing, the background blend is visible, or the
		// selector reports that the pointer hit the UI.
		if (GlobalManager.Instance.camSelector == null || BackgroundBlend.IsWindowVisible == true)
		{
			return;
		}

		if(GlobalManager.Instance.camSelector.IsUIHit == true)
		{
			return;
		}

		if (hideBeforeOpen == true)
		{
			UiCircleMenu.HideAllMenus();
		}

		// The building menu is always hidden first, even when hideBeforeOpen is false, so
		// reopening moves it to the new mouse position.
		BuildingInProvinceCircularMenu.HideMenu();
		Vector3 menuPosition = Input.mousePosition;

		// A selected player other than the local one gets StartCircleMenu; the local player gets
		// BuildingInProvinceCircularMenu.
		if (isHumanPlayer == false)
		{
			StartCircleMenu.ShowMenu(menuPosition);
		}
		else
		{
			BuildingInProvinceCircularMenu.ShowMenu(menuPosition);
		}
	}

	public void SetGuiScale(float scaleW, float scaleH)
	{
		// Negative sizes are clamped to zero.
		scaleW = Mathf.Max(0, scaleW);
		scaleH = Mathf.Max(0, scaleH);

		if (firstCanvas != null)
		{
			// Shrink uses the smaller of the width and height ratios, so the reference area always
			// fits: for 1280x720 on a 1920x1440 screen the ratios are 1.5 and 2, giving a scale of
			// 1.5.
			firstCanvas.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			firstCanvas.referenceResolution = new Vector2(scaleW, scaleH);
			firstCanvas.screenMatchMode = CanvasScaler.ScreenMatchMode.Shrink;
		}

		if (secondCanvas != null)
		{
			secondCanvas.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			secondCanvas.referenceResolution = new Vector2(scaleW, scaleH);
			secondCanvas.screenMatchMode = CanvasScaler.ScreenMatchMode.Shrink;
		}

		if (thirthCanvas != null)
		{
			thirthCanvas.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			thirthCanvas.referenceResolution = new Vector2(scaleW, scaleH);
			thirthCanvas.screenMatchMode = CanvasScaler.ScreenMatchMode.Shrink;
		}
	}
	#endregion
}
