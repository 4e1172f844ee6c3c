/*
 * Shows the human player's stock exchange: incomes, global value, opening cost, slots, missing
 * projects and the open or close button. While shown, the window is registered as a members-list
 * listener on the exchange, so a member change rebuilds the views. OnBeforeShowWindow registers
 * and OnBeforeHideWindow unregisters, so the two must stay paired. Each GUI update refreshes only
 * the labels; the open panel and the member list change only through UpdateViews.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window of the player's stock exchange and its members.
/// </summary>
public class UiStockExchangeWindow : UiBaseWindow, PlayerStockExchange.IMembersListChanged
{
	[SerializeField]
	private Text moneyIncomeText;

	[SerializeField]
	private Text scoreIncomeText;

	[SerializeField]
	private Text globalValueText;

	[SerializeField]
	private Text costText;

	[SerializeField]
	private Text missingProjectsText;

	[SerializeField]
	private Text slotsText;

	[SerializeField]
	private Button toggleButton;

	[SerializeField]
	private Text toggleButtonText;

	[SerializeField]
	private string openKey = string.Empty;

	[SerializeField]
	private string closeKey = string.Empty;

	[SerializeField]
	private GameObject openPanel;

	[SerializeField]
	private StockExchangeMembersView membersView;

	private PlayerStockExchange CurrentStockExchange
	{
		// Read on each access, so it always follows the human player's current exchange.
		get { return HumanPlayer.Economy.StockExchange; }
	}

	public override void OnSpawn()
	{
		UnityUiRoot.Instance.StockExchangeWindow = this;
	}

	protected override void OnBeforeShowWindow()
	{
		// Registration comes before the first UpdateViews, so no member change between them is
		// missed.
		CurrentStockExchange.ManageStockExchangeListeners(this, true);
		UpdateViews();
	}

	protected override void OnBeforeHideWindow()
	{
		CurrentStockExchange.ManageStockExchangeListeners(this, false);
	}

	protected override void OnGuiUpdate()
	{
		UpdateLabels();
	}

	public void OnMembersListChanged(PlayerStockExchange stockExchange)
	{
		UpdateViews();
	}

	/// <summary>
	/// The open or close button: opening needs the required projects and the action points and
	/// costs the implementation money and action points; closing removes every member.
	/// </summary>
	public void ToggleStockExchange()
	{
		PlayerStockExchange stockExchange = CurrentStockExchange;
		// The flipped open state is requested, and the refresh afterwards shows whatever state the
		// exchange ends in.
		stockExchange.ToggleStockExchange(!stockExchange.IsStockExchangeOpen);
		UpdateViews();
	}

	public void UpdateViews()
	{
		UpdateLabels();
		PlayerStockExchange stockExchange = CurrentStockExchange;
		openPanel.SetActive(stockExchange.IsStockExchangeOpen);
		membersView.UpdateMembers(stockExchange);
	}

	private void UpdateLabels()
	{
		PlayerStockExchange stockExchange = CurrentStockExchange;
		StockExchangeManager manager = stockExchange.StockManager;
		LanguageManager language = LanguageManager.Instance;
		bool isOpen = stockExchange.IsStockExchangeOpen;

		moneyIncomeText.text = stockExchange.EstimatedMoneyIncome.ToString();
		scoreIncomeText.text = stockExchange.EstimatedScoreIncome.ToString();
		// The percentage is a fraction, so 0.456 becomes 45.6, rounds to 46 and shows as "46%".
		globalValueText.text = string.Format("{0}%", Mathf.RoundToInt(stockExchange.GlobalStockExchangeValuePercentage * 100f));
		costText.text = string.Format("{0} / {1}", manager.ImplementationMoneyCost, manager.ImplementationAPCost);
		// While closed, the owner's own slot is free but kept for the owner on opening.
		slotsText.text = string.Format("{0}/{1}", stockExchange.GetAvailableSlotNumber() - (isOpen ? 0 : 1), stockExchange.MemberSlotsAmount - 1);

		List<string> missingProjects = stockExchange.GetListOfMissingProjects();
		List<string> projectNames = new List<string>();
		// Each missing project id is shown by its display name when the player has that project,
		// and as the raw id otherwise.
		for (int i = 0; i < missingProjects.Count; i++)
		{
			Project project = HumanPlayer.Programs.GetProject(missingProjects[i]);
			projectNames.Add(project != null ? project.DisplayName : missingProjects[i]);
		}
		missingProjectsText.text = isOpen ? string.Empty : string.Join(", ", projectNames.ToArray());

		toggleButtonText.text = language.GetValue(isOpen ? closeKey : openKey);
		// While open the button stays clickable so the exchange can be closed; while closed it
		// needs both the opening conditions and the resources.
		toggleButton.interactable = isOpen || (stockExchange.CanOpenStockExchange && stockExchange.HaveResourcesToOpenStockExchange());
	}
}
