/*
 * Pays down an AI country's debt on a fixed day interval, one installment at a time, without
 * spending money below a reserve tied to GDP. Initialize caches the timer and economy objects that
 * HandleAction and GetAvailableFunds later read, so it must run with the global manager and player
 * present before the handler acts.
 */
using UnityEngine;

public class DebtHandler : ActionHandler {
    public float moneyGdpPercentageReserve = 0.1f;
    public float singleInstallmentGPDPercentage = 0.2f;
    public float singleInstallmentIncomePercentage = 0.2f;
    public int handlerInterval = 10;

    protected Timer GameTimer { get; set; }

    protected GlobalPlayerEconomy PlayerEconomy { get; set; }

    protected PlayerGDP CurrentGDP { get; set; }

    protected PlayerDebt CurrentDebt { get; set; }

    protected int HandlerInterval {
        get {
            return handlerInterval;
        }
    }

    protected float MoneyGdpPercentageReserve {
        get {
            return moneyGdpPercentageReserve;
        }
    }

    protected bool ShouldHandle {
        get {
            bool shouldHandle = true;
            return GameTimer.IsIntervalueHit(HandlerInterval) == shouldHandle;
        }
    }

    public DebtHandler() {
        handlerName = "Debt handler";
        HandlerType = Type.DebtHandler;
    }

    public override void Initialize(AIPlayer aiPlayer) {
        SetAIPlayer(aiPlayer);
        // If either is missing, the cached references stay null.
        if (GlobalManager.Instance != null && CurrentPlayer != null) {
            GameTimer = GlobalManager.Instance.timer;
            PlayerEconomy = CurrentPlayer.Economy;
            CurrentGDP = CurrentPlayer.Economy.GDP;
            CurrentDebt = CurrentPlayer.Economy.Debt;
        }
    }

    public override void HandleAction() {
        if (ShouldHandle) {
            int currentDebt = CurrentDebt.ParameterValue;
            if (currentDebt > 0) {
                int monthlyIncome = CurrentPlayer.Economy.Money.GetTotalMonthyIncome();
                int singleInstallment;
                // With no positive income, the installment falls back to a share of GDP (20% by
                // default); otherwise it is a share of monthly income, for example 100 from an
                // income of 500.
                if (monthlyIncome <= 0) {
                    singleInstallment = Mathf.FloorToInt(CurrentGDP.ParameterValue * singleInstallmentGPDPercentage);
                } else {
                    singleInstallment = Mathf.FloorToInt(monthlyIncome * singleInstallmentIncomePercentage);
                }

                int availableFunds = GetAvailableFunds(singleInstallment);
                CurrentDebt.PayDebt(availableFunds);
            }
        }
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer) {
        GameObject handlerObject = new GameObject();
        DebtHandler copy = handlerObject.AddComponent<DebtHandler>();

        copy.moneyGdpPercentageReserve = moneyGdpPercentageReserve;
        copy.handlerInterval = handlerInterval;
        copy.singleInstallmentGPDPercentage = singleInstallmentGPDPercentage;
        copy.singleInstallmentIncomePercentage = singleInstallmentIncomePercentage;

        copy.Initialize(aiPlayer);

        return copy;
    }

    /// <summary>
    /// Returns the money above the reserve, capped at the installment. For example, GDP 1000 sets a
    /// reserve of 100, so money of 160 leaves 60, and with an installment of 100 the payment is 60.
    /// Money at or below the reserve gives 0.
    /// </summary>
    private int GetAvailableFunds(int singleInstallment) {
        int moneyThreshold = Mathf.FloorToInt(CurrentGDP.ParameterValue * MoneyGdpPercentageReserve);
        int currentFunds = PlayerEconomy.Money.ParameterValue;

        int availableFunds = 0;

        if (currentFunds > moneyThreshold) {
            availableFunds = currentFunds - moneyThreshold;
        }

        availableFunds = Mathf.Clamp(availableFunds, 0, singleInstallment);
        return availableFunds;
    }
}
