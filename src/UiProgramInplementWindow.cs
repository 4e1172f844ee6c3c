/*
 * Fills the labels from a program, spy operation, project or refund through one shared label
 * setter, then one of the show methods stores the confirm and decline actions and opens the
 * window, so a load call must come before a show call. Confirm and Decline capture their action,
 * clear both stored actions and hide the window before running it, so an action that loads and
 * shows the window again keeps its new actions. Refund loads pass -1 for time and chance, which
 * hides those labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup that shows the costs of starting a program, spy operation or project, or the refund of
/// cancelling one, and runs the confirm or decline action.
/// </summary>
public class UiProgramInplementWindow : UiBaseWindow
{
	[SerializeField]
	private Text titleLabel;
	[SerializeField]
	private Text descriptionLabel;
	[SerializeField]
	private Text moneyLabel;
	[SerializeField]
	private Text actionPointsLabel;
	[SerializeField]
	private Text timeLabel;
	[SerializeField]
	private Text chanceLabel;
	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private Button confirmButton;
	[SerializeField]
	private string refundTitleKey = "PROGRAM_REFUND";

	private Action onConfirm;
	private Action onDecline;

	public override void OnSpawn()
	{
		UnityUiRoot.Instance.ProgramWindow = this;
	}

	public void LoadProgram(GlobalPlayer owner, GlobalPlayer otherPlayer, Program program, PlayerProvince province)
	{
		// A non-aggression pact takes its chance from the relations probability rounded to the
		// nearest whole number, e.g. 62.7 shows 63%; other programs use their own probability.
		int chance = program.Type == Program.ProgramType.nonAggressionPact
			? Mathf.RoundToInt(GlobalManager.Instance.relations.GetNonAggressionPactSuccessProbability(owner, otherPlayer)) : program.GetProbability();
		SetLabels(program.Name, program.Description, program.IconSprite, program.GetOperationCostMoney(owner, otherPlayer),
			program.GetOperationCostAp(owner, otherPlayer), owner.Programs.GetProjectImplementationTime(program), chance);
	}

	public void LoadSpyOperation(GlobalPlayer owner, GlobalPlayer otherPlayer, SpyOperation spyOperation, PlayerProvince province)
	{
		// The shown chance is the complement of the failure chance, e.g. a failure chance of 30
		// shows 70%.
		SetLabels(spyOperation.Name, spyOperation.Description, spyOperation.IconSprite, spyOperation.GetOperationCostMoney(owner, otherPlayer),
			spyOperation.GetOperationCostAp(owner, otherPlayer), spyOperation.InplementationTime, 100 - spyOperation.GetChanceToFailUseByPlayer(owner));
	}

	public void LoadProject(GlobalPlayer owner, Project project)
	{
		// Projects pass -1 as chance, so only their time is shown.
		SetLabels(project.DisplayName, project.Description, project.IconSprite, project.GetProjectMoneyCost(owner),
			project.GetProjectAPCost(owner), owner.Programs.GetProjectImplementationTime(project), -1);
	}

	/// <summary>
	/// The refund DismistProgram gives: the costs times the program refund multiplier, truncated.
	/// </summary>
	public void LoadProgramRefund(GlobalPlayer owner, GlobalPlayer otherPlayer, Program program, PlayerProvince province)
	{
		float ratio = GlobalManager.Instance.programs.programDissmistRefungMultiply;
		// The localized refund title takes the title label and the program name moves into the
		// description label. The int cast truncates, e.g. a cost of 75 with ratio 0.5 gives 37.5
		// and shows 37.
		SetLabels(LanguageManager.Instance.GetValue(refundTitleKey), program.Name, program.IconSprite,
			(int)(program.GetOperationCostMoney(owner, otherPlayer) * ratio), (int)(program.GetOperationCostAp(owner, otherPlayer) * ratio), -1, -1);
	}

	/// <summary>
	/// A project still implementing is refunded as DismistProgram does; ending an active one
	/// (EndProject) returns nothing.
	/// </summary>
	public void LoadProjectRefund(GlobalPlayer owner, Project project, bool fromNotification)
	{
		// Any state other than Inplementing keeps the ratio at 0, so both refund labels read 0.
		float ratio = 0f;
		if (project.State == Program.ProgramState.Inplementing)
		{
			ratio = GlobalManager.Instance.programs.projectInplementDissmistRefundMultiply;
		}
		SetLabels(LanguageManager.Instance.GetValue(refundTitleKey), project.DisplayName, project.IconSprite,
			(int)(project.GetProjectMoneyCost(owner) * ratio), (int)(project.GetProjectAPCost(owner) * ratio), -1, -1);
	}

	public void LoadUnitsRefund(GlobalPlayer owner, Program buildProgram)
	{
		float ratio = GlobalManager.Instance.programs.unitBuildProgramDissmistRefundMultiply;
		// Build program costs are read with no other player (null).
		SetLabels(LanguageManager.Instance.GetValue(refundTitleKey), buildProgram.Name, buildProgram.IconSprite,
			(int)(buildProgram.GetOperationCostMoney(owner, null) * ratio), (int)(buildProgram.GetOperationCostAp(owner, null) * ratio), -1, -1);
	}

	public void ShowProgramPopup(bool allowConfirm, Action onConfirm, Action onDecline)
	{
		ShowWithActions(allowConfirm, onConfirm, onDecline);
	}

	public void ShowProjectPopup(bool allowConfirm, Action onConfirm, Action onDecline)
	{
		ShowWithActions(allowConfirm, onConfirm, onDecline);
	}

	public void ShowRefundPopup(Action onConfirm, Action onDecline)
	{
		// Refunds always allow confirming; only program and project popups can disable the button.
		ShowWithActions(true, onConfirm, onDecline);
	}

	public void ShowRefundProjectPopup(Action onConfirm, Action onDecline)
	{
		ShowWithActions(true, onConfirm, onDecline);
	}

	/// <summary>
	/// The confirm button's handler: hides the window, then runs the confirm action.
	/// </summary>
	public void Confirm()
	{
		// The action is read before ClearAndHide because that call sets the field to null.
		Action action = onConfirm;
		ClearAndHide();
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// The decline button's handler: hides the window, then runs the decline action.
	/// </summary>
	public void Decline()
	{
		Action action = onDecline;
		ClearAndHide();
		if (action != null)
		{
			action();
		}
	}

	private void ClearAndHide()
	{
		onConfirm = null;
		onDecline = null;
		HideWindow();
	}

	private void ShowWithActions(bool allowConfirm, Action onConfirm, Action onDecline)
	{
		this.onConfirm = onConfirm;
		this.onDecline = onDecline;
		// A disallowed confirm leaves the button visible but not clickable, while Decline still
		// works.
		confirmButton.interactable = allowConfirm;
		Show();
	}

	/// <summary>
	/// A negative time or chance hides its label.
	/// </summary>
	private void SetLabels(string title, string description, Sprite icon, int money, int actionPoints, int days, int chance)
	{
		titleLabel.text = title;
		descriptionLabel.text = description;
		iconImage.sprite = icon;
		moneyLabel.text = money.ToString();
		actionPointsLabel.text = actionPoints.ToString();
		timeLabel.gameObject.SetActive(days >= 0);
		// The text is set even when the label is hidden, so a negative value is written but not
		// seen.
		timeLabel.text = days.ToString();
		chanceLabel.gameObject.SetActive(chance >= 0);
		chanceLabel.text = string.Format("{0}%", chance);
	}
}
