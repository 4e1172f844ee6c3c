/// <summary>
/// Side notification for a stock exchange member that currently yields no income to its player;
/// clicking it opens the stock exchange window.
/// </summary>
public class NoIncomeFromStockMemberNotification : GameNotification
{
    public StockExchangeMember StockMember { get; private set; }

    public NoIncomeFromStockMemberNotification(StockExchangeMember member) : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.INTERNAL_INFO, IconNotificationType.STOCK_EXCHANGE_NO_MEMBER_INCOME)
    {
        StockMember = member;
        TargetPlayer = StockMember.PlayerMember;
        NotificationAction = new NoIncomeFromStockMemberAction();
    }

    public override void UpdateState()
    {
        // Expires when the member, its player or its slot occupant is gone, when the player no
        // longer exists, or as soon as any positive income arrives.
        HasExpired = StockMember == null || StockMember.PlayerMember == null || StockMember.PlayerMember.NoneExist || StockMember.MemberSlot.CurrentMember == null || StockMember.IncomeFromMember > 0;
    }

    public class NoIncomeFromStockMemberAction : BaseAction
    {
        public NoIncomeFromStockMemberAction() { }

        public override void Execute()
        {
            // Shows the window only if it is hidden, so clicking again never reopens or resets a
            // window that is already open.
            UiStockExchangeWindow stockExchangeWindow = UnityUiRoot.Instance.StockExchangeWindow;

            if (!stockExchangeWindow.IsWindowVisible)
            {
                stockExchangeWindow.Show();
            }
        }
    }
}
