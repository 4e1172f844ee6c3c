using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button for spy operations in the circle menu - should be overriden to produce the needed result
/// </summary>
public class UiCircleStartSpyOperation : UiCircleMenuButton {

	/// <summary>
	/// Operation to start
	/// </summary>
	[SerializeField]
	Program.ProgramType programToStart;

	/// <summary>
	/// Reference to the operation's name label
	/// </summary>
	[SerializeField]
	Text buttonLabel;

	[SerializeField]
	Text dateLabel;

	[SerializeField]
	string noAPKey = "NO_ACTION_POINTS";
	[SerializeField]
	Sprite noAPIcon;


	public int ProgramToStartId {
		get {
			// Spy operation ids are offset by ProgramManager.SpyOpertionOffset (1500) from the program
			// type value, e.g. type 3 gives id 1503.
			return ProgramManager.SpyOpertionOffset + (int)programToStart;
		}
	}

	public SpyOperation CurrSpy { 
		get {
			if(currSpy == null) {
				currSpy = GlobalManager.Instance.programs.GetSpyOperation(programToStart);
			}
			return currSpy;
		}
	}

	SpyOperation currSpy;

	private GlobalPlayer overridedSelectedPLayer;
	

	/// <summary>
	/// Sets the icon to the operation's icon
	/// </summary>
	protected override void Awake() {
		base.Awake();
        // Unlike the program button, CurrSpy is not null-checked here, so a missing operation
        // throws in Awake.
        icon.sprite = CurrSpy.IconSprite;
		

    }

	/// <summary>
	/// Starts the program
	/// </summary>
	public override void ButtonAction() {
		base.ButtonAction();
		if (IsForceDisabled)
		{
			return;
		}
        if (IsPlayerSelected && IsEnabled) {
			
			if (programToStart == Program.ProgramType.spyMakeCoreProvince)
			{
				UnityUiRoot.Instance.ChooseCountriesConfirm.StartChoosingProvinceModeToMakeCore(Player, SelectedPlayer);
			}
			else {
				// For riot support the window targets the bloc member that has a riot rather than
				// the selected player.
				GlobalPlayer playerWithRiot = GetPlayerWithRiot(SelectedPlayer);
				CurrentGlobalManager.programs.ShowSpyOperationWindow(Player, playerWithRiot, programToStart);
			}
			CurrentMenu.HideMenu();
		}
    }

	/// <summary>
	/// Changes state of this button
	/// Hiden when of different bloc or inside one
	/// When playe can use this one, shows success rate bar
	/// </summary>
	protected override void UpdateButtonState() {
		//visibility flags
		if (CurrSpy == null || SelectedPlayer == null)
		{
			ShowInMenu = false;
			IsEnabled = false;
			return;
		}

		var selectedBlock = SelectedPlayer.MemberOfBlock;
		bool isInsideBloc = selectedBlock != null && selectedBlock == Player.MemberOfBlock;

		// Army morale operations only work against bloc leaders or unaligned countries.
		if(CurrSpy.Type == Program.ProgramType.spyLoseArmyMorale 
		   && (selectedBlock != null && selectedBlock.Leader != SelectedPlayer)) {
			//show only for block leaders, for others no effects are active
			ShowInMenu = false;
			IsEnabled = false;
			return;
		}
		// Within one's own bloc only political influence operations are allowed.
		if (isInsideBloc && CurrSpy.Type != Program.ProgramType.spyInfluencePolitic)
		{
			ShowInMenu = false;
			IsEnabled = false;
			return;
		}
		//blokowanie, yby program mozna uruchomic tylko, gdy gracz ma dostep do informacji
		if(CurrSpy.Type == Program.ProgramType.spyStockExchangeSpecialForHumanPlayer) {
			if (SelectedPlayer == null || !SelectedPlayer.Economy.StockExchange.IsStockExchangeOpen)
			{
				ShowInMenu = false;
				IsEnabled = false;
				return;
			}
		}
		if (CurrSpy.Type == Program.ProgramType.spyNuclearPotential)
		{
			if (SelectedPlayer == null || !SelectedPlayer.NuclearPotential.IsNuclearPotentialActive || SelectedPlayer.NuclearPotential.WarheadsNumber == 0 )
			{
				ShowInMenu = false;
				IsEnabled = false;
				return;
			}
		}
		if (CurrSpy.ShowOnlyForBlockMembers)
		{
			if (SelectedPlayer == null || SelectedPlayer.MemberOfBlock == null)
			{
				ShowInMenu = false;
				IsEnabled = false;
				return;
			}
		}

		// Riot support has its own visibility rules and returns early, skipping the shared logic
		// below.
		if(CurrSpy.Type == Program.ProgramType.spySupportRiot) {
			bool showInMenu;
			bool isUseable;
			var riotPlayerInBloc = GetPlayerWithRiot(SelectedPlayer);

			var runningProgram = SetVisibilityForSupportRiot(out showInMenu, out isUseable);

			var currSpyOperation = CurrentGlobalManager.programs.GetSpyOperation(programToStart);
			
			ShowInMenu = showInMenu;
			IsEnabled = isUseable;
			// Being usable also requires resources for the bloc member with the riot, not the
			// selected player.
			if (riotPlayerInBloc != null && !currSpyOperation.HaveResources(Player, riotPlayerInBloc))
            {
				IsEnabled = false;
			}
			if (ShowInMenu)
			{
				
				// While a riot program is running and unusable, its completion time replaces the
				// chance label.
				if (runningProgram != null && !IsEnabled)
				{
					dateLabel.text = runningProgram.GetStringWhenDone();
					SetObjectActive(dateLabel.gameObject, true);
					SetObjectActive(buttonLabel.gameObject, false);
				}
				else
				{
					buttonLabel.text = string.Format("{0}%", CurrentGlobalManager.programs.GetSpyOperationChance((int)programToStart, Player).ToString());
					SetObjectActive(buttonLabel.gameObject, true);
					SetObjectActive(dateLabel.gameObject, false);
				}
			}
			return;
            
		}

		// Cleared every frame so a target left over from a previous riot check never redirects
		// this operation.
		overridedSelectedPLayer = null;

		bool showOption = true;

		if (CurrSpy.Type == Program.ProgramType.spyBlockRelation) {
			Block relationBlock = SelectedPlayer.MemberOfBlock;
			showOption = relationBlock != null && relationBlock.Leader == SelectedPlayer;
		}else if(CurrSpy.Type == Program.ProgramType.spyNuclearPotential) {
			if(SelectedPlayer != null) {
				showOption = SelectedPlayer.NuclearPotential.IsNuclearPotentialActive;
			}
			
		}

		if(CurrSpy.Type == Program.ProgramType.spyMakeCoreProvince) {
			//mark program for making core possible
			var canMakeCore = SetVisibilityForMakeCore();

			// With no valid province, ShowInMenu was already cleared by SetVisibilityForMakeCore,
			// so stop here.
			if(!canMakeCore) {
				return;
			}
			
		}


		GlobalPlayer operatingPlayer = SelectedPlayer;

		if (overridedSelectedPLayer != null) {
			operatingPlayer = overridedSelectedPLayer;
		}
		//Assign spy operation to players
		IsEnabled = Player.Programs.CanImplementSpyOperation(operatingPlayer, CurrSpy);
		ShowInMenu = showOption;

		if(programToStart == Program.ProgramType.spyMakeCoreProvince) {

			//make this probable when there's no running program of this type and the player has resources
			if(!Player.Programs.IsProgramRunning(SelectedPlayer, CurrSpy.Type) && Player.Programs.HaveResources(CurrSpy, CurrentPlayer)) {
				IsEnabled = true;
			}
		}

		buttonLabel.text = string.Format("{0}%", CurrentGlobalManager.programs.GetSpyOperationChance((int)programToStart, Player).ToString());

		if(IsEnabled) {
			dateLabel.gameObject.SetActive(false);
		}else {
			dateLabel.text = GetProgramEndDate(operatingPlayer);
			dateLabel.gameObject.SetActive(true);
		}
	}

	protected override void UpdateButtonTooltip() {
		var currSpyOperation = CurrentGlobalManager.programs.GetSpyOperation((int)programToStart);
		var localizer = LanguageManager.Instance;
		if (ShowInMenu&& !IsEnabled)
		{
			var opPlayer = SelectedPlayer;
			if (CurrSpy.Type == Program.ProgramType.spySupportRiot)
			{
				opPlayer = GetPlayerWithRiot(SelectedPlayer);
			}

			if (Player.ActionPoints.ParameterValue < currSpyOperation.GetOperationCostAp(Player, opPlayer))
			{
				CurrTooltip.AddLine(string.Format("{0} {1} / {2}", localizer.GetValue(noAPKey), Player.ActionPoints.ParameterValue.ToString(), currSpyOperation.GetOperationCostAp(Player, opPlayer).ToString()), noAPIcon, true);
			}
		}
	}

	/// <summary>
	/// Sets the visibility for make core spy operation.
	/// </summary>
	/// <returns><c>true</c>, if for make core was set, <c>false</c> otherwise.</returns>
	bool SetVisibilityForMakeCore() {
		if(SelectedPlayer == null) {
			ShowInMenu = false;
			return false;
		}
		//poszukujemy czy jest jakas prowincja, w ktoej gracz moze uruchomic
		var clickPlayer = GlobalManager.Instance.Player;
		var clickPlayersProvinces = clickPlayer.GetProvincesAdjacentTo(SelectedPlayer);
		// Counts adjacent provinces that are not already core to the clicking player; any one such
		// province allows the operation.
		if(clickPlayersProvinces.Count > 0) {
			int numberOfProvinces = 0;
			//jest taka prowinja, zliczamy czy jest mozliwa do uruchomienia
            for (int i = 0; i < clickPlayersProvinces.Count; i++)
            {
                var currProvince = clickPlayersProvinces[i];
                if ( currProvince != null)
                {
					if (! clickPlayer.Country.ProvinceInCountryCore(currProvince.Prov.id)) {
						numberOfProvinces++;
					}
                }
            }
			if(numberOfProvinces > 0) {
				ShowInMenu = true;
				return true;
			}
        }
		//jesli nie mozna uruchomic programu, wstrzymaj go tu
		ShowInMenu = false;
		return false;
	}

	/// <summary>
	/// Sets the visibility for support the riot operation.
	/// </summary>
	/// <returns><c>true</c>, if for support riot was set, <c>false</c> otherwise.</returns>
	/// <param name="showInMenu">set to <c>true</c> if show option flag should be raised</param>
	/// <param name="isEnabled">set to  <c>true</c> if the program is ready to start.</param>
	ProgramInProcess SetVisibilityForSupportRiot(out bool showInMenu, out bool isEnabled) {
		showInMenu = false;
		isEnabled = false;
		ProgramInProcess runningProgram = null;

		overridedSelectedPLayer = null;

		if(SelectedPlayer == null) {
			return null;
		}

		// Unaligned countries count as their own leaders, so riot support is offered for them as
		// well.
		bool isSelectedPlayerBlockLeader = SelectedPlayer.MemberOfBlock == null || SelectedPlayer.MemberOfBlock.Leader == SelectedPlayer;

		if(!isSelectedPlayerBlockLeader) {
			return runningProgram;
		}

		GlobalPlayer playerWithRiot = null;
		//Check if there's a player with embedded liberation movement in this block
		PlayerPrograms playerPrograms = Player.Programs;
		List<GlobalPlayer> playersInBlock = SelectedPlayer.PlayersInBlock;
		// Only the first bloc member with a riot is used; later ones are ignored.
		for(int i = 0; i<playersInBlock.Count; i++) {

			GlobalPlayer currPlayer = playersInBlock[i];
			if (currPlayer.RiotPlayer != null) {
				playerWithRiot = currPlayer.RiotPlayer;
				//is this program running
				runningProgram = playerPrograms.GetRunningProgram(Program.ProgramType.spySupportRiot, currPlayer);

				break;
			}
		}

		if (playerWithRiot == null) {
			return runningProgram;
		}

		//show only if the player I took this with dont't own these provinces and if the war is happening
		if (playerWithRiot.RunningWars.Count > 0) {

			// Only the riot player's first running war is inspected.
			var war = playerWithRiot.RunningWars[0];
			var warTheatre = war.Theatre;
			//if the theatre is not null, check if player is the attacker or the defender
			//if the defender - selected player should be the city liberator - change this to resource give
			//if an attacker can be used spy operation
			if (warTheatre != null)
			{
				TheatreParticipator currParticipator = warTheatre.GetParticipator(playerWithRiot);
				if (currParticipator != null)
				{
					// Hidden when a human already controls the riot; enabled only if also no riot
					// program is running.
					showInMenu = !currParticipator.IsRiotControlledByHuman;
					isEnabled = !currParticipator.IsRiotControlledByHuman && runningProgram == null;
					// Later capability checks then target the liberator instead of the selected
					// player.
					overridedSelectedPLayer = playerWithRiot.PlayerLiberator;
				}
			}
		}
		return runningProgram;
	}

	string GetProgramEndDate(GlobalPlayer currPlayer) {
		var runningProgram = Player.Programs.GetRunningProgram(programToStart, currPlayer);
		if (runningProgram != null)
		{
			return runningProgram.GetEndDate();
		}
		return string.Empty;
	}

	/// <summary>
	/// Gets the player with riot in it's block if can be found.
	/// </summary>
	/// <returns>The player with riot.</returns>
	/// <param name="selectedPlayer">Selected player.</param>
	GlobalPlayer GetPlayerWithRiot(GlobalPlayer selectedPlayer) {
		if (programToStart != Program.ProgramType.spySupportRiot) {
			return selectedPlayer;
		}
		// Assumes selectedPlayer is not null; returns null when no bloc member has a riot.
		for (int i = 0; i < selectedPlayer.PlayersInBlock.Count; i++)
		{
			if (selectedPlayer.PlayersInBlock[i].RiotPlayer != null)
			{
				return selectedPlayer.PlayersInBlock[i];
			}
		}
		return null;
	}
}
