using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Base class for Circular Menu buttons
/// </summary>
public class UiCircleMenuButton : UiBasicView {
	#region Variables

	/// <summary>
	/// Does this button show in the menu atm - does not clear when menu hides, so doesn't actually indicate whether it's showing in the menu
	/// </summary>
	public bool ShowInMenu { get; protected set; }

	/// <summary>
	/// Flag indicating whether this button is functional; not displayed if it's not, either
	/// </summary>
	bool isEnabled = true;
	public bool IsEnabled { 
		get {
			// The force-disable flag overrides the stored value, so setting IsEnabled to true
			// cannot re-enable a force-disabled button.
			return isEnabled && !IsForceDisabled;
		}
		set {
			isEnabled = value;
		}
	}

	/// <summary>
	/// Reference to the global manager
	/// </summary>
	protected GlobalManager CurrentGlobalManager;

	/// <summary>
	/// Currently selected player
	/// </summary>
	protected GlobalPlayer Player {
		get {
			return CurrentGlobalManager.Player;
		}
	}

	/// <summary>
	/// Is SelectedPlayer not null?
	/// </summary>
	protected bool IsPlayerSelected {
		get {
			return SelectedPlayer != null;
		}
	}

	/// <summary>
	/// Currently selecte player to operate on, through clicking or otherwise
	/// </summary>
	protected GlobalPlayer SelectedPlayer {
		get {
			return CurrentGlobalManager.camSelector.SelectedPlayer;
		}
	}

	/// <summary>
	/// Currently selected province to operate on, through clicking or otherwise
	/// </summary>
	protected ProvinceOnMap SelectedProvince {
		get {
			return CurrentGlobalManager.camSelector.SelectedProvince;
		}
	}

	/// <summary>
	/// The icon of this button
	/// </summary>
	[SerializeField]
	protected Image icon;

	public Button CurrButton {
		get {
			return this.button;
		}
	}

	/// <summary>
	/// When this is enabled, you can't aclick the button
	/// </summary>
	/// <value><c>true</c> if this instance is force disabled; otherwise, <c>false</c>.</value>
	public bool IsForceDisabled { get; set; }

	/// <summary>
	/// Circular menu this button is a part of
	/// </summary>
	public UiCircleMenu CurrentMenu { get; set; }

	/// <summary>
	/// Circular mneu's button
	/// </summary>
	[SerializeField]
	Button button;

	protected SoundsManager soundManager;

	TweenScale tweenScale;
	EventDelegate onAnimationFinish;
	/// <summary>
	/// Flag indicating whether a HideButton command is in progress
	/// </summary>
	bool hideMe;

	#endregion

	#region Methods

	/// <summary>
	/// When awakened, call any init functions
	/// </summary>
	protected override void Awake() {
		base.Awake();

		CurrentGlobalManager = GlobalManager.Instance;
		IsEnabled = true;
		ShowInMenu = true;
		// The tween is optional; without it, show and hide fall back to toggling the GameObject
		// directly.
		tweenScale = gameObject.GetComponent<TweenScale>();
		if (tweenScale != null)
		{
			// The finish callback fires for both forward and reverse plays, so HideSelf checks
			// hideMe before deactivating.
			onAnimationFinish = new EventDelegate(HideSelf);
			tweenScale.SetOnFinished(onAnimationFinish);
		}
		
	}

	/// <summary>
	/// Every frame, update visual end any other thing that has to be done regulary
	/// </summary>
	protected override void Update() {
		base.Update();
		// State is refreshed before the tint so the colour reflects this frame's IsEnabled.
		UpdateButtonState();
		
		ToggleEnabled();
	}
	/// <summary>
	/// setup tooltip to current settings
	/// </summary>
	protected override bool SetupTooltip() {
		CurrTooltip.Clear();
		CurrTooltip.SetLine(null, null);
		CurrTooltip.AddLine(TooltipBasicText, null, false);
		
		UpdateButtonTooltip();
		return true;
	}

	/// <summary>
	/// Buttons may have additional information when hovered with mouse
	/// </summary>
	protected virtual void UpdateButtonTooltip() {

	}

	/// <summary>
	/// Overridable method defining any action when the button gets pressed
	/// </summary>
	public virtual void ButtonAction() {
		// The sound manager is fetched lazily because it may not exist yet during Awake; a null
		// result just skips the sound.
		if(soundManager == null) {
			soundManager = GlobalManager.Instance.SoundManager;
		}

		if(soundManager != null) {
			// A disabled button still plays a click, but a different one, so the player hears that
			// the press was rejected.
			if(IsEnabled) {
				soundManager.PlayCirculatMenuClick();
			}
			else {
				soundManager.PlayCirculatInactiveMenuClick();
			}
		}
	}

	public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (soundManager == null)
		{
			soundManager = GlobalManager.Instance.SoundManager;
		}
		if (soundManager != null)
		{
			soundManager.PlayCircularHoverMenuClick();
		}
	}


	/// <summary>
	/// Update button state - if it should be activated, etc.
	/// </summary>
	protected virtual void UpdateButtonState() {

	}

	/// <summary>
	/// Sets state of buttons again; used when the menu reopens after the processing
	/// </summary>
	public void RefreshButtonState() {
		UpdateButtonState();
	}

	/// <summary>
	/// Shows the button by resizing it with a tween effect
	/// </summary>
	public void ShowButton() {
		if (tweenScale != null)
		{
			// Clearing hideMe first stops a pending reverse tween from deactivating the button
			// once it finishes.
			hideMe = false;
			gameObject.SetActive(true);
			// The tint is applied before the scale-up so the button never appears with a stale
			// colour.
			ToggleEnabled();
			tweenScale.PlayForward();
		}
		else
		{
			gameObject.SetActive(true);
		}
		
	}

	/// <summary>
	/// Hides the button using a tween effect
	/// </summary>
	public void HideButton() {
		if (tweenScale != null)
		{
			hideMe = true;
			tweenScale.PlayReverse();

		}
		else
		{
			gameObject.SetActive(false);
		}
		
	}

	/// <summary>
	/// Deactivates the gameobject in the hierarchy;
	/// used with tween effects to disable the element after the hiding animation finishes
	/// </summary>
	public void HideSelf() {
		// Only deactivate when a hide was requested; the same callback also runs at the end of a
		// forward show.
		if (hideMe)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Changes button activity
	/// </summary>
	protected void ToggleEnabled() {
		// Assumes the button has a target graphic; a missing one throws every frame from Update.
		if(IsEnabled) {
			button.targetGraphic.color = Color.white;
			
		}else {

			button.targetGraphic.color = Color.gray;
			
		}
	}
	#endregion
}
