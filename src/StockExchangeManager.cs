using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scenario settings of the stock exchanges and the list of open exchanges with their world
/// totals.
/// </summary>
public class StockExchangeManager : MonoBehaviour
{
	[Header("Opening")]
	[SerializeField]
	private List<string> requiredProjects = new List<string>();
	[SerializeField]
	private int implementationAPCost;
	[SerializeField]
	private int implementationMoneyCost;
	[SerializeField]
	private int actionPointsCosts;

	[Header("Members")]
	[SerializeField]
	private int baseMemberSlots;
	[SerializeField]
	private int addMemberApCost;
	[SerializeField]
	private int actionPointsToUpgradeMember;
	[SerializeField]
	private int numberOfMemberUpgrades;
	[SerializeField]
	private float attractionFactorModifierPerMemberUpgrade;
	[SerializeField]
	private bool degradeMembersAfterTime;
	[SerializeField]
	private int daysToDecreaseMembersUpgrade;
	[SerializeField]
	private int cooldownAfterMemberRemoval;
	[SerializeField]
	private Program.ProgramType programToStartAfterAddingMember;
	[SerializeField]
	private Program.ProgramType programToStartAfterEmbargo;

	[Header("Income")]
	[SerializeField]
	private float gdpParticipationToMoney;
	[SerializeField]
	private float gdpPercentageToScore;
	[SerializeField]
	private float incomePercentageForMember;
	[SerializeField]
	private float worldEconomySituationToIncome;
	[SerializeField]
	private float worldEconomySituationToScoreIncome;
	[SerializeField]
	private AnimationCurve economicFreedomIncomeModifier;

	[Header("Spy")]
	[SerializeField]
	private AnimationCurve spyDisableStockExchangeProbability;
	[SerializeField]
	private AnimationCurve spyDisableStockExchangeProbabilityVsPlayer;

	[Header("Text keys")]
	[SerializeField]
	private string textOnMemberDegrade = string.Empty;
	[SerializeField]
	private string hintStockExchangeOpenByPlayer = string.Empty;
	[SerializeField]
	private string popupStockExchangeOpenByPlayer = string.Empty;
	[SerializeField]
	private string playerStockExchangeClosedBySpyTitle = string.Empty;
	[SerializeField]
	private string playerStockExchangeClosedBySpyText = string.Empty;
	[SerializeField]
	private string aiStockExchangeClosedBySpyTitle = string.Empty;

	private List<PlayerStockExchange> openStockExchanges = new List<PlayerStockExchange>();

	public static StockExchangeManager Instance { get; private set; }

	public List<string> RequiredProjects { get { return requiredProjects; } }
	public int ImplementationAPCost { get { return implementationAPCost; } }
	public int ImplementationMoneyCost { get { return implementationMoneyCost; } }
	public int ActionPointsCosts { get { return actionPointsCosts; } }
	public int BaseMemberSlots { get { return baseMemberSlots; } }
	public int AddMemberApCost { get { return addMemberApCost; } }
	public int ActionPointsToUpgradeMember { get { return actionPointsToUpgradeMember; } }
	public int NumberOfMemberUpgrades { get { return numberOfMemberUpgrades; } }
	public float AttractionFactorModifierPerMemberUpgrade { get { return attractionFactorModifierPerMemberUpgrade; } }
	public bool DegradeMembersAfterTime { get { return degradeMembersAfterTime; } }
	public int DaysToDecreaseMembersUpgrade { get { return daysToDecreaseMembersUpgrade; } }
	public int CooldownAfterMemberRemoval { get { return cooldownAfterMemberRemoval; } }
	public Program.ProgramType ProgramToStartAfterAddingMember { get { return programToStartAfterAddingMember; } }
	public Program.ProgramType ProgramToStartAfterEmbargo { get { return programToStartAfterEmbargo; } }
	public float GdpParticipationToMoney { get { return gdpParticipationToMoney; } }
	public float GdpPercentageToScore { get { return gdpPercentageToScore; } }
	public float IncomePercentageForMember { get { return incomePercentageForMember; } }
	public float WorldEconomySituationToIncome { get { return worldEconomySituationToIncome; } }
	public float WorldEconomySituationToScoreIncome { get { return worldEconomySituationToScoreIncome; } }
	public AnimationCurve EconomicFreedomIncomeModifier { get { return economicFreedomIncomeModifier; } }
	public AnimationCurve SpyDisableStockExchangeProbability { get { return spyDisableStockExchangeProbability; } }
	public AnimationCurve SpyDisableStockExchangeProbabilityVsPlayer { get { return spyDisableStockExchangeProbabilityVsPlayer; } }
	public string TextOnMemberDegrade { get { return textOnMemberDegrade; } }
	public string HintStockExchangeOpenByPlayer { get { return hintStockExchangeOpenByPlayer; } }
	public string PopupStockExchangeOpenByPlayer { get { return popupStockExchangeOpenByPlayer; } }
	public string PlayerStockExchangeClosedBySpyTitle { get { return playerStockExchangeClosedBySpyTitle; } }
	public string PlayerStockExchangeClosedBySpyText { get { return playerStockExchangeClosedBySpyText; } }
	public string AiStockExchangeClosedBySpyTitle { get { return aiStockExchangeClosedBySpyTitle; } }

	/// <summary>
	/// World totals that the exchanges' income formulas divide by.
	/// </summary>
	public int WorldGDP { get; private set; }

	public float GlobalStockExchangeValue { get; private set; }

	public void OnStart()
	{
		Instance = this;
	}

	public void ReleaseManager()
	{
		openStockExchanges.Clear();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// A new game opens, free and without notifications, the exchange of every country that
	/// already has the required projects; a loaded game keeps the exchanges of the save.
	/// </summary>
	public void OpenDefaultStock(bool isLoadGame)
	{
		if (isLoadGame)
		{
			return;
		}
		List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
		for (int i = 0; i < players.Count; i++)
		{
			players[i].Economy.StockExchange.OpenStockExchange(true, false);
		}
	}

	public void AddStockExchangeToList(PlayerStockExchange stockExchange)
	{
		if (!openStockExchanges.Contains(stockExchange))
		{
			openStockExchanges.Add(stockExchange);
		}
	}

	public void RemoveStockExchangeFromList(PlayerStockExchange stockExchange, bool notifyListeners)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Every open exchange estimates its income again (members are not paid here).
	/// </summary>
	public void RecalculateIncome()
	{
		for (int i = 0; i < openStockExchanges.Count; i++)
		{
			openStockExchanges[i].RecalculateIncome(false);
		}
	}

	public void HandlePlayerAttractionFactors(GlobalPlayer player)
	{
		throw new NotImplementedException();
	}

	public void OnMembersCalculationChanged()
	{
		throw new NotImplementedException();
	}
}
