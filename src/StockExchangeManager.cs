using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scenario settings of the stock exchanges and the list of open exchanges with their world
/// totals.
/// </summary>
public class StockExchangeManager : MonoBehaviour, ITick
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

	/// <summary>
	/// Registers the manager for its daily work; the timer's loops exist only from here on, as the
	/// manager is first made during the GlobalManager's own awakening.
	/// </summary>
	private void Start()
	{
		GlobalManager.Instance.timer.AddObjectToUpdate(this, TimerLoop.Type.DailyUpdate);
	}

	public void ReleaseManager()
	{
		openStockExchanges.Clear();
		GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, TimerLoop.Type.DailyUpdate);
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Daily: slot cooldowns and member degrading of every exchange. On the last day of a month
	/// each open exchange pays its owner and members, then the incomes are estimated again.
	/// </summary>
	public void Tick()
	{
		List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
		for (int i = 0; i < players.Count; i++)
		{
			players[i].Economy.StockExchange.HandleMembersDegrade();
		}
		if (GlobalManager.Instance.timer.CurrDayIsLastInTheMonth)
		{
			List<PlayerStockExchange> exchanges = new List<PlayerStockExchange>(openStockExchanges);
			for (int i = 0; i < exchanges.Count; i++)
			{
				exchanges[i].UpdateStockExchange(WorldGDP);
			}
			RecalculateIncome();
			OnMembersCalculationChanged();
		}
	}

	/// <summary>
	/// A new game opens, free and without notifications, the exchange of every country that
	/// already has the required projects; a loaded game keeps the exchanges of the save, whose
	/// incomes, not saved, are estimated again. The list holds only this game's players'
	/// exchanges, as the manager outlives the games.
	/// </summary>
	public void OpenDefaultStock(bool isLoadGame)
	{
		List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
		openStockExchanges.Clear();
		if (isLoadGame)
		{
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].Economy.StockExchange.IsStockExchangeOpen)
				{
					AddStockExchangeToList(players[i].Economy.StockExchange);
				}
			}
			RecalculateIncome();
			return;
		}
		for (int i = 0; i < players.Count; i++)
		{
			players[i].Economy.StockExchange.OpenStockExchange(true, false);
		}
	}

	/// <summary>
	/// An opened exchange joins the list; every open exchange's income, as they share the world's
	/// attraction, is estimated again.
	/// </summary>
	public void AddStockExchangeToList(PlayerStockExchange stockExchange)
	{
		if (!openStockExchanges.Contains(stockExchange))
		{
			openStockExchanges.Add(stockExchange);
		}
		RecalculateIncome();
		OnMembersCalculationChanged();
	}

	/// <summary>
	/// A closed exchange leaves the list; with notifyListeners the other exchanges' incomes, which
	/// shared the world's attraction with it, are estimated again.
	/// </summary>
	public void RemoveStockExchangeFromList(PlayerStockExchange stockExchange, bool notifyListeners)
	{
		openStockExchanges.Remove(stockExchange);
		if (notifyListeners)
		{
			RecalculateIncome();
			OnMembersCalculationChanged();
		}
	}

	/// <summary>
	/// World GDP, every country's attraction to the open exchanges, then each open exchange's
	/// estimated income and their sum, the global stock exchange value.
	/// </summary>
	public void RecalculateIncome()
	{
		List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
		int worldGdp = 0;
		for (int i = 0; i < players.Count; i++)
		{
			worldGdp += players[i].Economy.GDP.ParameterValue;
		}
		WorldGDP = worldGdp;
		for (int i = 0; i < players.Count; i++)
		{
			HandlePlayerAttractionFactors(players[i]);
		}
		for (int i = 0; i < openStockExchanges.Count; i++)
		{
			openStockExchanges[i].RecalculateIncome(addIncomeToMembers: false);
		}
		CalculateGlobalStockExchangeValue();
	}

	private void CalculateGlobalStockExchangeValue()
	{
		float globalValue = 0f;
		for (int i = 0; i < openStockExchanges.Count; i++)
		{
			globalValue += openStockExchanges[i].EstimatedMoneyIncome;
		}
		GlobalStockExchangeValue = globalValue;
	}

	/// <summary>
	/// The player's attraction to each open exchange: one, raised by the exchange owner's modifier
	/// for members and, while the player is a member, by its upgrade level; none to an exchange the
	/// player has an embargo on. The player's members take their exchange's value and the sum is
	/// its global attraction, which its GDP is shared by.
	/// </summary>
	public void HandlePlayerAttractionFactors(GlobalPlayer player)
	{
		PlayerStockExchange playerExchange = player.Economy.StockExchange;
		Dictionary<PlayerStockExchange, StockExchangeAttractionContainer> factors = playerExchange.AttractionFactors;
		List<PlayerStockExchange> known = new List<PlayerStockExchange>(factors.Keys);
		for (int i = 0; i < known.Count; i++)
		{
			if (!openStockExchanges.Contains(known[i]))
			{
				factors.Remove(known[i]);
			}
		}
		float globalAttraction = 0f;
		for (int i = 0; i < openStockExchanges.Count; i++)
		{
			PlayerStockExchange exchange = openStockExchanges[i];
			StockExchangeAttractionContainer container;
			if (!factors.TryGetValue(exchange, out container))
			{
				container = new StockExchangeAttractionContainer();
				factors.Add(exchange, container);
			}
			float value = 0f;
			if (!playerExchange.IsEmbargoActive(exchange))
			{
				value = 1f + exchange.AttractionFactorModifierForMembers;
				StockExchangeMember member = exchange.GetMember(player);
				if (member != null)
				{
					value *= member.GetAttractionFactorModifier();
				}
			}
			container.AttractionFactorValue = Mathf.Max(0f, value);
			globalAttraction += container.AttractionFactorValue;
		}
		List<StockExchangeMember> participation = playerExchange.StockExchangeParticipation;
		for (int i = 0; i < participation.Count; i++)
		{
			StockExchangeAttractionContainer container;
			factors.TryGetValue(participation[i].CurrentStockExchange, out container);
			participation[i].AttractionFactorContainer = container;
			participation[i].AttractionFactor = (container != null) ? container.AttractionFactorValue : 0f;
		}
		playerExchange.SetGlobalAttraction(globalAttraction);
	}

	/// <summary>
	/// Members or their attraction changed: every open exchange, as its members share their GDP
	/// among the exchanges, estimates its income again, and the open exchange window shows them.
	/// </summary>
	public void OnMembersCalculationChanged()
	{
		for (int i = 0; i < openStockExchanges.Count; i++)
		{
			openStockExchanges[i].CalculateEstimatedIncome();
		}
		CalculateGlobalStockExchangeValue();
		UiStockExchangeWindow window = UnityUiRoot.Instance.StockExchangeWindow;
		if (window != null && window.IsWindowVisible)
		{
			window.UpdateViews();
		}
	}
}
