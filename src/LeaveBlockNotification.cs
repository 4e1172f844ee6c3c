/// <summary>
/// Internal-info side notification warning that a non-human member of the human player's block may
/// leave it. UpdateState keeps it alive only while that player is still in the same block as the
/// human, is not the block leader, and the leave chance from the block manager reaches the
/// configured threshold. Each update refreshes CurrentRelation and CurrentChanceToLeaveBlock so the
/// UI can show them. Clicking it moves the camera to the player's capital.
/// </summary>
public class LeaveBlockNotification : GameNotification
{
    public Block CurrentBlock { get; private set; }
    public GlobalPlayer CurrentPlayer { get; private set; }
    public float CurrentRelation { get; protected set; }
    public float CurrentChanceToLeaveBlock { get; protected set; }
    protected GlobalPlayer HumanPlayer { get; private set; }
    protected BlockManager CurrentBlockManager { get; private set; }
    protected RelationManager CurrentRelationManager { get; private set; }

    private NotificationCenter notificationCentre;

    public LeaveBlockNotification(GlobalPlayer player, Block block) : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.INTERNAL_INFO, IconNotificationType.LEAVE_BLOCK)
    {
        notificationCentre = GlobalManager.Instance.notificationCenter;
        CurrentBlock = block;
        CurrentPlayer = player;
        CurrentRelation = 0.0f;
        HumanPlayer = GlobalManager.Instance.Player;
        CurrentBlockManager = GlobalManager.Instance.blocks;
        CurrentRelationManager = GlobalManager.Instance.relations;
        // The camera action keeps its own reference to the player, so it still targets the same
        // country after the notification expires.
        NotificationAction = new MoveOverCountryAction(CurrentPlayer);
    }

    public override void UpdateState()
    {
        // The notice only applies to an AI player still in the block it was raised for. If the
        // player has switched or left blocks, the notice expires at once.
        if (CurrentPlayer != HumanPlayer && CurrentBlock != null && CurrentBlock == CurrentPlayer.MemberOfBlock)
        {
            GlobalPlayer blockLeader = CurrentBlock.Leader;
            if (CurrentPlayer == blockLeader)
            {
                HasExpired = true;
            }
            else if (HumanPlayer.MemberOfBlock == null || CurrentBlock != HumanPlayer.MemberOfBlock)
            {
                HasExpired = true;
            }
            else if (CurrentPlayer == null)
            {
                HasExpired = true;
            }
            else
            {
                // The relation is taken between the block leader and the player, and the block
                // manager turns it into a leave chance. For example, a chance of 0.3 against a
                // threshold of 0.5 expires the notice, while 0.6 keeps it.
                float leavingRelationPercentForNotification = notificationCentre.Conditions.LeaveBlockRelationPercent;

                CurrentRelation = CurrentRelationManager.GetPlayerRelation(blockLeader, CurrentPlayer);
                CurrentChanceToLeaveBlock = CurrentBlockManager.ChanceToLeaveBlock(CurrentBlock, CurrentRelation);
                HasExpired = CurrentChanceToLeaveBlock < leavingRelationPercentForNotification;
            }
        }
        else
        {
            HasExpired = true;
        }
    }

    /// <summary>
    /// Selects the target player's capital province and centres the camera on its position. It does
    /// nothing if the player or the capital is null.
    /// </summary>
    private class MoveOverCountryAction : BaseAction
    {
        private GlobalPlayer TargetPlayer { get; set; }

        public MoveOverCountryAction(GlobalPlayer player)
        {
            TargetPlayer = player;
        }

        public override void Execute()
        {
            if (TargetPlayer != null)
            {
                CameraController cameraController = GlobalManager.Instance.camSelector;
                ProvinceOnMap targetProvince = TargetPlayer.CapialProvince;
                if (targetProvince != null)
                {
                    cameraController.SelectProvince(targetProvince);
                    cameraController.SetTarget(targetProvince.Pos);
                }
            }
        }
    }
}
