using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window of a running global funding, where the player pays into it. Once the funding has ended
/// it shows the player's final position instead.
/// </summary>
public class UiFundingWindow : UiBaseWindow
{
	[SerializeField] private Image fundingIcon;
	[SerializeField] private Text fundingName;
	[SerializeField] private Text fundingText;
	[SerializeField] private Text endDateLabel;
	[SerializeField] private Text moneyCostLabel;
	[SerializeField] private Text actionPointsCostLabel;
	[SerializeField] private Text participationLabel;
	[SerializeField] private Button fundButton;
	[SerializeField] private Text fundButtonLabel;
	[SerializeField] private string participationFormat = "{0}/{1}";
	[SerializeField] private string cooldownKey = "DAYS_WHEN_BE_READY";
	[SerializeField] private string finalPositionKey = "FUNDING_FINAL_POSITION";

	public GlobalFunding CurrentFunding { get; private set; }

	public override void OnSpawn()
	{
		UnityUiRoot.Instance.FundingWindow = this;
	}

	public void LoadFunding(GlobalFunding funding)
	{
		CurrentFunding = funding;
		fundingIcon.sprite = funding.IconSprite;
		fundingName.text = funding.FundingName;
		fundingText.text = funding.FundingText;
		endDateLabel.text = funding.DateWhenEndString;
		CheckAndSetLabel(moneyCostLabel, funding.FundingMoneyCost);
		CheckAndSetLabel(actionPointsCostLabel, funding.FundingActionPointsCost);
		UpdateState();
	}

	/// <summary>
	/// The pay-in button: the human player funds once, if not on cooldown and able to afford it.
	/// </summary>
	public void FundButton()
	{
		if (CurrentFunding == null || CurrentFunding.FundingFinished)
		{
			return;
		}

		CurrentFunding.GetFunder(HumanPlayer).Fund();
		UpdateState();
	}

	protected override void OnGuiUpdate()
	{
		if (CurrentFunding != null)
		{
			UpdateState();
		}
	}

	/// <summary>
	/// The player's payments over all payments, and what the button allows: paying while the
	/// funding runs, the days of cooldown left, or the final position once it has ended.
	/// </summary>
	private void UpdateState()
	{
		Funder funder;
		CurrentFunding.FundersDictionary.TryGetValue(HumanPlayer, out funder);
		int timesFunded = funder != null ? funder.TimesFunded : 0;
		participationLabel.text = string.Format(participationFormat, timesFunded, CurrentFunding.GlobalFunds);

		LanguageManager language = LanguageManager.Instance;
		if (CurrentFunding.FundingFinished)
		{
			fundButton.interactable = false;
			int position = funder != null ? funder.FinalPosition : 0;
			fundButtonLabel.text = string.Format("{0} {1}", language.GetValue(finalPositionKey), position > 0 ? position.ToString() : "-");
		}
		else if (funder != null && funder.IsOnCooldown())
		{
			fundButton.interactable = false;
			fundButtonLabel.text = string.Format("{0} {1}", funder.CurrentCooldown, language.GetValue(cooldownKey));
		}
		else
		{
			fundButton.interactable = HumanPlayer.ActionPoints.ParameterValue >= CurrentFunding.FundingActionPointsCost;
			fundButtonLabel.text = CurrentFunding.ConfirmButtonText;
		}
	}
}
