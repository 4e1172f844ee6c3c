using UnityEngine.UI;

/// <summary>
/// Window that shows the cost of declaring war and lets the player confirm it.
/// </summary>
public class UiDeclatrateWarWindow : UiBaseWindow
{
    public Text countryName;
    public Text moneyCost;
    public Text apCost;
    public Text warmonger;
    public Button declareButton;

    GlobalPlayer attacker;
    GlobalPlayer defender;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.DeclarateWarWindow = this;
    }

    /// <summary>
    /// The war passed in is a not yet started one, used for distance-based costs.
    /// </summary>
    public void ShowDeclarateWarWindow(GlobalPlayer attackPlayer, GlobalPlayer defendPlayer, War war)
    {
        WarManager warManager = GlobalManager.Instance.war;
        attacker = attackPlayer;
        defender = defendPlayer;

        int money = warManager.GetWarCreateCostInMoney(war);
        int ap = warManager.GetWarCreateCostInAP(war);
        countryName.text = defendPlayer.Country.interialName;
        CheckAndSetLabel(moneyCost, money);
        CheckAndSetLabel(apCost, ap);
        CheckAndSetLabel(warmonger, warManager.GetWarmongerForStartWar(attackPlayer, defendPlayer));

        // The theatre charges the action points at once, so they must be there (as
        // TheatreOfWar.IsPlayerHaveApToStartTheatre checks).
        declareButton.interactable = warManager.CountryCanDeclarateWarToOther(attackPlayer, defendPlayer)
            && attackPlayer.ActionPoints.ParameterValue >= ap;
        Show();
    }

    /// <summary>
    /// The declare button: the war starts and the player's theatre is set up (its window follows).
    /// </summary>
    public void DeclareWar()
    {
        if (!declareButton.interactable)
        {
            return;
        }
        WarManager warManager = GlobalManager.Instance.war;
        if (warManager.CreateWar(attacker, defender, true) != null)
        {
            warManager.CheckAndFinishCreatingPlayerWar();
        }
        HideWindow();
    }
}
