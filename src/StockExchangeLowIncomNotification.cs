/// <summary>
/// Side notification about low stock exchange income that stays alive only while a supplied
/// condition returns true, and whose action opens the stock exchange window.
/// </summary>
public class StockExchangeLowIncomNotification : GameNotification
{
    /// <summary>
    /// Created this way it has no condition and no action, so the first UpdateState expires it and
    /// ExecuteAction does nothing.
    /// </summary>
    public StockExchangeLowIncomNotification()
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.INTERNAL_INFO, IconNotificationType.STOCK_EXCHANGE_LOW_PERCENTAGE)
    {
    }
    private NotificationHandlerBase.CheckCondition checkContion = null;

    public StockExchangeLowIncomNotification(NotificationHandlerBase.CheckCondition condition)
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.INTERNAL_INFO, IconNotificationType.STOCK_EXCHANGE_LOW_PERCENTAGE)
    {
        checkContion = condition;
        NotificationAction = new LowPercentInStockAction();
    }

    public override void UpdateState()
    {
        // Re-evaluated on every update, so the notification becomes unexpired again if the
        // condition turns true.
        if (checkContion != null && checkContion() == true)
        {
            HasExpired = false;
        }
        else
        {
            HasExpired = true;
        }
    }

    public class LowPercentInStockAction : BaseAction
    {
        public LowPercentInStockAction()
            : base()
        {
        }

        public override void Execute()
        {
            UiStockExchangeWindow window = UnityUiRoot.Instance.StockExchangeWindow;

            // The window is shown only when hidden; a click while it is open does nothing.
            if (!window.IsWindowVisible)
            {
                window.Show();
            }
        }
    }
}
