/*
 * Shows the progress of one unit build task and lets the player cancel it. Setup binds the task
 * and fills the icon, the name and a cached localized "days left" suffix. UpdateMe moves the fill
 * bar and the day count. Cancelling opens the program window's refund popup. On confirm, money and
 * action points are refunded, the task is dismissed, and the view is flagged so TaskFinished
 * reports true and its owner destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using static Army;

public class UiUnitBuildTaskProgressView : UiBasicView
{
    [SerializeField]
    private string cancelConfirmKey = "DO_YOU_WANT_CANCEL";
    [SerializeField]
    private string dayLeftKey = "DAYS_LEFT";
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image slider;
    [SerializeField]
    private Text unitName;
    [SerializeField]
    private Text dayLeft;
    [SerializeField]
    private Text unitNumber;

    public BuildUnitTask CurrentTask { get; set;}

    private string dayLeftText;

    /// <summary>
    /// Once set, this latch is never cleared, so a cancelled view keeps reporting finished.
    /// </summary>
    private bool taskFinished = false;

    public override void UpdateMe()
    {
        if(this.CurrentTask != null)
        {
            this.slider.fillAmount = this.CurrentTask.GetProceessStage();
            this.dayLeft.text = string.Format("{0} {1}", this.CurrentTask.GetDayLeft().ToString(), this.dayLeftText);
        }
    }

    public void Setup(BuildUnitTask buildTask)
    {
        this.CurrentTask = buildTask;
        this.icon.sprite = this.CurrentTask.unitDeff.UnitSprite;
        this.unitName.text = this.CurrentTask.unitDeff.interialName;
		
        // The suffix is looked up once and reused across later Setup calls.
        if (this.dayLeftText == null)
        {
		    this.dayLeftText = LanguageManager.Instance.GetValue(this.dayLeftKey);
        }
		
        if(this.unitNumber != null)
        {
            this.unitNumber.text = this.CurrentTask.number.ToString();
        }
    }

    public void StopBuildingUnit()
    {
        if(this.CurrentTask != null)
        {
            var player = PlayerInfo.HumanPlayer;
            UnityUiRoot.Instance.ProgramWindow.LoadUnitsRefund(player, this.CurrentTask.buildProgram);

            // HandleConfirm is the confirm callback, and there is no action on cancel.
            UnityUiRoot.Instance.ProgramWindow.ShowRefundPopup(HandleConfirm, null);
        }
    }

    public bool TaskFinished()
    {
        // Precondition: CurrentTask is set. A stage of 1 or more latches the finished flag.
        float stage = this.CurrentTask.GetProceessStage();
        if(stage >= 1)
        {
            this.taskFinished = true;
        }
        return this.taskFinished; 
    }

    private void HandleConfirm()
    {
        // Return invest to the player
        if (this.CurrentTask != null)
        {
            var unitDeff = this.CurrentTask.unitDeff;
            var humanPlayer = PlayerInfo.HumanPlayer;
            var unitBuildProgramDissmistRefundMultiply = GlobalManager.Instance.programs.unitBuildProgramDissmistRefundMultiply;

            // The cost is truncated per unit before it is multiplied by the count. For example, a
            // cost of 75 with a multiplier of 0.5 gives (int)37.5 = 37, and with 3 units that is
            // 111.
            humanPlayer.Economy.Money.ParameterValue += (int)(unitDeff.GetRecruitmentCost(humanPlayer) * unitBuildProgramDissmistRefundMultiply) * this.CurrentTask.number;
            humanPlayer.ActionPoints.ParameterValue += (int)(unitDeff.recruitmentAPPrice * unitBuildProgramDissmistRefundMultiply) * this.CurrentTask.number;

            // Dismist task
            humanPlayer.Army.DismistUnitBuildTask(this.CurrentTask);
        }

        // Mark that this view is to remove
        this.taskFinished = true;
    }
}
