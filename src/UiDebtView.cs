/*
 * Shows the checked player's debt and manages the pay-debt button. The button is hidden at zero
 * debt; otherwise it is shown and interactable only while money is above zero. While the tutorial
 * lock on the button is active, the button is only made non-interactable and its visibility stays
 * as it was. PayDebt opens the pay-debt window for the GlobalManager player when that player's
 * debt is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDebtView : UiBasicView 
{
	public Text debt;
	public Button payDebtButton;

    [SerializeField]
    private string payDebtKey = "PAY_DEBT";

    private UiTutorialButton tutorialButton;

    private void Start()
    {
        if (payDebtButton != null)
        {
            // Cached once; it stays null when the button has no UiTutorialButton, which skips the
            // lock check.
            tutorialButton = payDebtButton.GetComponent<UiTutorialButton>();
        }
    }

    public override void UpdateMe ()
    {   
        if (debt == null || payDebtButton == null)
        {
            return;
        }
        int debtValue = PlayerInfo.GetPlayerDebt(checkForHumanPlayer);
        debt.text = debtValue.ToString();

        if (tutorialButton != null && tutorialButton.CurrentButtonUnlocked == false)
        {
            payDebtButton.interactable = false;
            return;
        }

        if (debtValue == 0)
        {
            payDebtButton.gameObject.SetActive(false);
        }
        else
        {
            int playerMoney = PlayerInfo.GetPlayerMoney(checkForHumanPlayer);
            bool interactiveButton = playerMoney > 0;

            payDebtButton.gameObject.SetActive(true);
            if (payDebtButton.interactable != interactiveButton)
            {
                payDebtButton.interactable = interactiveButton;
            }         
        }        
	}

    public void PayDebt()
    {
        // Uses GlobalManager's player, not the player chosen by checkForHumanPlayer.
        GlobalPlayer player = GlobalManager.Instance.Player;
        UiPayDebtWindow payDebtWindow = UnityUiRoot.Instance.PayDabtWindow;
        
        if (player.Economy.Debt.ParameterValue > 0)
        {
            payDebtWindow.ShowPayDebt(player);
        }
    }
}
