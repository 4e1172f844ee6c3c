/// <summary>
/// Circle menu button for the theatre of the war between the player and the selected player.
/// UpdateButtonState stores that war in runningWar on each refresh, and ButtonAction uses the
/// stored value. If the war has no theatre yet, it starts one as attacker; if the theatre has been
/// started, it opens the running theatre window.
/// </summary>
public class UiCircleWarTheatre : UiCircleMenuButton {

    private War runningWar;

    public override void ButtonAction() {
        base.ButtonAction();
		if (IsForceDisabled)
		{
			return;
		}
        if(runningWar != null) {
            TheatreOfWar war = runningWar.Theatre;
            if(war == null) {
                //this is the first theatre
                runningWar.StartTheatre(TheatreOfWar.ConflictSide.Attacker);
            }else if(war.TheatreState == TheatreOfWar.State.WasStarted) {
                UnityUiRoot.Instance.RunningTheatreWindow.Show(war);
            }
        }
    }

    protected override void UpdateButtonState() {
        runningWar = CurrentGlobalManager.war.CountriesIsInWar(Player, SelectedPlayer);

        if(runningWar != null) {
            if(runningWar.Theatre!= null) {
                //dont show when the war has ended
                ShowInMenu = runningWar != null && !(runningWar.Theatre.TheatreState == TheatreOfWar.State.WasEnded);
            }
            else {
                //its not there yet
                ShowInMenu = false;
            }
        }
        else {
            ShowInMenu = false;
        }
    }
}
