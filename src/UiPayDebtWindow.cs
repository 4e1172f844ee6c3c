/*
 * Lets the player pick with a slider how much of a debt to pay, up to a maximum read when the
 * window opens, and pays that amount on confirm. Opening and closing the window also show and
 * close a stacked background blend.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPayDebtWindow : UiBaseWindow
{
    public Text debtValue;
    public Slider debtSlider;

    int max;
    int pay;

    GlobalPlayer currPlayer;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.PayDabtWindow = this;        
    }
    
    protected override void OnBeforeHideWindow()
    {
        ResetSlider();
        UnityUiRoot.Instance.BackgroundBlend.CloseStacked();
    }

    protected override void OnBeforeShowWindow()
    {
        UnityUiRoot.Instance.BackgroundBlend.ShowStacked();        
    }

    public void SetPayValue(float val)
    {
        // Converts the slider fraction to an amount, rounded up: with max 250, 0.5 pays 125, and
        // any fraction above zero pays at least 1.
        pay = Mathf.CeilToInt(max * val);
        UpdateValue();
    }

    public void ConfirmPay()
    {
        if (currPlayer != null)
        {
            currPlayer.Economy.Debt.PayDebt(pay);
        }
        HideWindow();
    }

    public void ShowPayDebt(GlobalPlayer player)
    {
        currPlayer = player;
        max = currPlayer.Economy.Debt.GetMaximumPay();
        pay = 0;
        debtSlider.value = 0;
        UpdateValue();
        Show();
    }

    private void UpdateValue()
    {
        debtValue.text = string.Format("{0}/{1}", pay, max);
    }

    void ResetSlider()
    {
        pay = 0;
        debtSlider.value = 0;
    }
}
