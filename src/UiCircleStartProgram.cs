using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button used in the circle menu to start programs - should be modified to any program you need
/// </summary>
public class UiCircleStartProgram : UiCircleMenuButton {

	/// <summary>
	/// Text object for showing date when this program will be ready to be started again
	/// </summary>
	[SerializeField]
	protected Text dateLabel;

	/// <summary>
	/// Type of program this is going to create
	/// </summary>
	[SerializeField]
	protected Program.ProgramType programToStart;

	//to be disabled after having used another diplomatic program
	[SerializeField]
	protected Program.ProgramType blockProgramBy;

	/// <summary>
	/// Text object for showing the probability of success of this program
	/// </summary>
	[SerializeField]
	protected Text probabilityLabel;

	[SerializeField]
	protected string noAPKey = "NO_ACTION_POINTS";

	[SerializeField]
	protected Sprite noAPIcon;

	protected Program currProgram;

	public Program CurrProgram {
		get {
			if (currProgram == null)
			{
				// Cached on first access; a null result is retried on every access.
				currProgram = GlobalManager.Instance.programs.GetProgram(programToStart);
			}
			return currProgram;
		}
	}

	/// <summary>
	/// Set the button's icon to act according to the program
	/// </summary>
	protected override void Awake() {
		base.Awake();
		if (CurrProgram != null)
		{
			icon.sprite = CurrProgram.IconSprite;
		}
	}

	/// <summary>
	/// Use the program
	/// </summary>
	public override void ButtonAction() {
        base.ButtonAction();
		if (IsForceDisabled)
		{
			return;
		}
        if (IsPlayerSelected && IsEnabled) {
			// These two program types start a province-picking mode instead of opening the program
			// window.
			if(programToStart == Program.ProgramType.refuseOwnedCoreProvince) {
				UnityUiRoot.Instance.ChooseCountriesConfirm.StartChoosingProvinceModeToRefuseOwnedCore(Player, SelectedPlayer);
			}else if(programToStart == Program.ProgramType.dipGrantProvince) {
				UnityUiRoot.Instance.ChooseCountriesConfirm.StartChoosingProvinceModeToGrantTargetPlayerOwnedCoreProvince(Player, SelectedPlayer);
			}else {
				//otherwise open the program window for the selected country
				CurrentGlobalManager.programs.ShowProgramWindow(Player, SelectedPlayer, programToStart);
			}
			CurrentMenu.HideMenu();
		}
    }

	/// <summary>
	/// Update label with probability of success of this program
	/// </summary>
	protected override void UpdateButtonState() {
		
		if(CurrProgram == null) {
			ShowInMenu = false;
			return;
		}
		bool showOption = true;


		// Bloc-only programs are hidden and disabled unless both players are in the same bloc.
		if(CurrProgram.ShowOnlyForBlockMembers) {
			//this kind of programs can currently be only created by players within the same block
			var playerBlock = Player.MemberOfBlock;
			bool show = playerBlock != null && SelectedPlayer != null && SelectedPlayer.MemberOfBlock == playerBlock;

			ShowInMenu = show;
			IsEnabled = show;

			if (!show)
			{
				return;
			}
		}

		//If current player is entitled to start this program
		IsEnabled = Player.Programs.CanImplementProgram(SelectedPlayer, CurrProgram);

		// Visibility is reset here, so the province checks below may hide it again after the bloc
		// check showed it.
		ShowInMenu = showOption;

		if (programToStart == Program.ProgramType.refuseOwnedCoreProvince)
		{
			// Refusing a core needs at least one own core province, and one lying in the selected
			// country.
			if (Player.Country.coreProvinces.Count == 0)
			{
				ShowInMenu = false;
			}
			else
			{
				ShowInMenu = Player.Country.HaveCoreProvinceInOtherCountry(SelectedPlayer);
			}
		}
		else if(programToStart == Program.ProgramType.dipGrantProvince) {

			if (SelectedPlayer.Country.coreProvinces.Count == 0)
			{
				ShowInMenu = false;
			}
			else
			{
				ShowInMenu = CurrentGlobalManager.WorldData.MapContextView.CanGrantAnyProvince(Player, SelectedPlayer);
			}
		}


		//If program can be recalled again (after its finished), draw a date then it can be acc	omplished again
		if(IsEnabled) {
			dateLabel.gameObject.SetActive(false);
        }else {
			// The pact button writes its own cooldown label in UiCircleNonAggressionPact, so it is
			// skipped here.
			if(programToStart != Program.ProgramType.nonAggressionPact) {
				dateLabel.gameObject.SetActive(true);

				dateLabel.text = GetProgramEndDate();
			}
            
			
			
			
		}

		if (probabilityLabel != null)
		{
			if (programToStart != Program.ProgramType.nonAggressionPact)
			{
				var currProgram = CurrentGlobalManager.programs.GetProgram((int)programToStart);
				// The percentage is shown only for programs that can fail.
				bool show = currProgram.ChanceToFail > 0;
				probabilityLabel.gameObject.SetActive(show);
				if (show)
				{
					probabilityLabel.text = string.Format("{0}%", currProgram.GetProbability().ToString());
				}
			}
		}
	}

	protected override void UpdateButtonTooltip()
	{
		var program = CurrentGlobalManager.programs.GetProgram((int)programToStart);
		var localizer = LanguageManager.Instance;
		if(ShowInMenu && !IsEnabled) {
			// The tooltip explains a disabled state only when it is caused by missing action
			// points, as "current / cost".
			if(Player.ActionPoints.ParameterValue < program.GetOperationCostAp(Player, SelectedPlayer)) { 
				CurrTooltip.AddLine(string.Format("{0} {1} / {2}", localizer.GetValue(noAPKey), Player.ActionPoints.ParameterValue.ToString(), program.GetOperationCostAp(Player, SelectedPlayer).ToString()), noAPIcon, true);
			}
		
		}
	}

	/// <summary>
	/// Gets the date of given program's end, if it was already started
	/// </summary>
	/// <returns>The program end date.</returns>
	private string GetProgramEndDate() {
		var runningProgram = Player.Programs.GetRunningProgram(programToStart, SelectedPlayer);
		if (runningProgram != null)
		{
			return runningProgram.GetEndDate();
		}
		else {
			//for example for block programs where you're not a member of
            runningProgram = CurrentGlobalManager.programs.GetRunningProgram(Player, SelectedPlayer, (int) blockProgramBy);
            if (runningProgram != null)
            {
                return runningProgram.GetEndDate();
            }
		}
			
		return string.Empty;
	}
}
