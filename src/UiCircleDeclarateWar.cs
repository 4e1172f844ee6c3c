/// <summary>
/// Circular-menu button that opens the war declaration for the selected country.
/// </summary>
public class UiCircleDeclarateWar : UiCircleMenuButton
{
    protected override void Awake()
    {
        base.Awake();
        UnityUiRoot.Instance.CircleDeclarateWarWindow = this;
    }

    public override void ButtonAction()
    {
        base.ButtonAction();
        if (IsForceDisabled)
        {
            return;
        }
        CurrentGlobalManager.war.ShowDeclarateWarWindow(Player, SelectedPlayer);
        CurrentMenu.HideMenu();
    }

    /// <summary>
    /// Shown for another country the player is not at war with yet.
    /// </summary>
    protected override void UpdateButtonState()
    {
        ShowInMenu = IsPlayerSelected && SelectedPlayer != Player && CurrentGlobalManager.war.CountriesIsInWar(Player, SelectedPlayer) == null;
    }
}
