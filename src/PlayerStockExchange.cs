/*
 * Keeps one player's stock exchange: whether it is open, which players fill its member slots,
 * which exchanges the owner has embargoed, and the money and score income that comes from members
 * and modifiers. Opening the exchange charges its costs, adds the owner as a member and registers
 * the exchange with the shared StockExchangeManager. Each update credits the current money
 * estimate to the owner, then RecalculateIncome re-sorts and trims the members, pays members their
 * share, recomputes raw income and notifies listeners. Adding or removing a member keeps three
 * links in step: this exchange's Members list, the slot's CurrentMember, and the member player's
 * own StockExchangeParticipation list. State is saved and loaded through a SerializationInfo pair
 * and a BinaryWriter/BinaryReader pair, and both read fields back in the order they were written.
 */
using deVoid.UIFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// A serializable parameter whose ModifierTypes is IncomeModifiers. Its six ParameterModifier
/// properties are bound by index in OnAfterModifiersCreated and filled with computed amounts in
/// CalculateModificators.
/// </summary>
[Serializable]
public class PlayerStockExchange : BaseParameter
{
	/// <summary>
	/// Observers register and unregister through ManageStockExchangeListeners.
	/// NotifyListenersListChanged calls OnMembersListChanged with this exchange after the member
	/// list or the income changes.
	/// </summary>
	public interface IMembersListChanged
	{
		void OnMembersListChanged(PlayerStockExchange stockExchange);
	}

	/// <summary>
	/// The indices that OnAfterModifiersCreated reads from StaticModificator match these positions:
	/// IncomeFromMembers is 0 and ScoreWorldEconomyModifier is 5.
	/// </summary>
	public enum IncomeModifiers
	{
		IncomeFromMembers,
		EconomicFreedomModifier,
		PersonalFreedomModifier,
		WorldEconomyModifier,
		ScoreIncomeFromMembers,
		ScoreWorldEconomyModifier
	}

	public const string SPY_DISABLE_STOCK = "SpyDisableStock";

	public const string MONEY_MODIFIER = "MoneyIncomeModifier";

	public const string NGO_MONEY_MODIFIER = "NgoMoneyIncomeModifier";

	public const string MONEY_SPY_MODIFIER = "MoneyIncomeSpyModifier";

	private const string IS_STOCK_OPEN = "IS_STOCK_OPEN";

	private const string ADDITIONAL_MEMBER_SLOTS = "ADDITIONAL_MEMBER_SLOTS";

	private const string ATTRACTION_FACTOR_MODIFIER_MEMBERS = "ATTRACTION_FACTOR_MODIFIER_MEMBERS";

	private const string MONEY_INCOME_MODIFIER = "MONEY_INCOME_MODIFIER";

	private const string MONEY_INCOME_SPY_MODIFIER = "MONEY_INCOME_SPY_MODIFIER";

	private const string STOCK_MEMBER = "STOCK_MEMBER_{0}";

	private const string MEMBERS_COUNT = "MEMBERS_COUNT";

	private const string SLOTS_COUNT = "SLOTS_COUNT";

	/// <summary>
	/// Formatted with the slot index to key each serialized slot, so index 2 gives "STOCK_SLOT_2".
	/// </summary>
	private const string STOCK_SLOT = "STOCK_SLOT_{0}";

	private const string EMBARGO_COUNT = "EMBARGO_COUNT";

	/// <summary>
	/// Formatted with the embargo index. Each key holds an owner ID, not the exchange itself.
	/// </summary>
	private const string EMBARGO_PLAYER = "EMBARGO_PLAYER_{0}";

	[SerializeField]
	private bool isStockExchangeOpen;

	/// <summary>
	/// Slots beyond StockManager.BaseMemberSlots. The value may be negative, since
	/// MemberSlotsAmount clamps the sum at zero.
	/// </summary>
	[SerializeField]
	private int additionalMemberSlots;

	/// <summary>
	/// Written only through SetGlobalAttraction.
	/// </summary>
	[SerializeField]
	private float globalStockAttraction;

	[SerializeField]
	private int rawScoreIncome;

	[SerializeField]
	private int estimatedScoreIncome;

	[SerializeField]
	private int estimatedMoneyIncome;

	[SerializeField]
	private int rawMoneyIncome;

	[SerializeField]
	private int estimatedMoneyIncomeForMember;

	/// <summary>
	/// The share of StockManager.WorldGDP covered by the summed member income, set in
	/// CalculateEstimatedIncome. For example, 500 income against a world GDP of 10000 gives 0.05.
	/// </summary>
	[SerializeField]
	private float worldGdpCoverage;

	/// <summary>
	/// Unlike the other three income modifiers, GetObjectData and SaveObject don't write this
	/// value.
	/// </summary>
	private float ngoMoneyIncomeModifier;

	/// <summary>
	/// A buffer reused by GetListOfMissingProjects. It is cleared on every call, so a list a caller
	/// got earlier changes when the method runs again.
	/// </summary>
	[SerializeField]
	private List<string> missingProjects = new List<string>();

	/// <summary>
	/// Stored for the manager's attraction calculation. Only its setter acts on it here, by
	/// triggering a global recalculation.
	/// </summary>
	private float attractionFactorModifierForMembers;

	/// <summary>
	/// A fraction of RawMoneyIncome added in GetMoneyFromModifiers. For example, 0.1 on 200 raw
	/// income adds 20.
	/// </summary>
	private float moneyIncomeModifier;

	private float moneyIncomeSpyModifier;

	/// <summary>
	/// The players in this exchange, with the owner included once the exchange is open.
	/// CalculateMembersList keeps the list sorted by GDP, largest first.
	/// </summary>
	[NonSerialized]
	private List<StockExchangeMember> members = new List<StockExchangeMember>();

	/// <summary>
	/// Has no initializer. The mapping constructor and both load paths create it, so with the
	/// parameterless constructor it stays null until a load; the AdditionalMemberSlots setter
	/// checks for that.
	/// </summary>
	[NonSerialized]
	private List<StockExchangeMemberSlot> stockSlots;

	/// <summary>
	/// Keyed by other exchanges. GetAttractionFactor reads a candidate player's dictionary, using
	/// the inviting exchange as the key.
	/// </summary>
	[NonSerialized]
	private Dictionary<PlayerStockExchange, StockExchangeAttractionContainer> attractionFactors = new Dictionary<PlayerStockExchange, StockExchangeAttractionContainer>();

	/// <summary>
	/// One entry for each exchange this owner belongs to. Each entry is the same
	/// StockExchangeMember object that sits in that other exchange's Members list.
	/// </summary>
	[NonSerialized]
	private List<StockExchangeMember> stockExchangeParticipation = new List<StockExchangeMember>();

	/// <summary>
	/// Pending invitations, built by TogglePlayerSelection and committed by ConfirmSelection or
	/// dropped by CancelSelection.
	/// </summary>
	[NonSerialized]
	private List<GlobalPlayer> futureMembers = new List<GlobalPlayer>();

	[NonSerialized]
	private List<IMembersListChanged> listenersList = new List<IMembersListChanged>();

	/// <summary>
	/// Exchanges this owner has embargoed. They are saved as owner IDs and resolved back to
	/// exchanges on load.
	/// </summary>
	[NonSerialized]
	private List<PlayerStockExchange> embargoList = new List<PlayerStockExchange>();

	public int FutureMembersNr => futureMembers.Count;

	public bool IsStockExchangeOpen
	{
		get
		{
			return isStockExchangeOpen;
		}
		private set
		{
			isStockExchangeOpen = value;
		}
	}

	/// <summary>
	/// Requires that no required project is missing and that the owner has the action points for a
	/// member upgrade. OpenStockExchange also checks ImplementationAPCost separately, unless the
	/// exchange is opened at start.
	/// </summary>
	public bool CanOpenStockExchange
	{
		get
		{
			int count = GetListOfMissingProjects().Count;
			return count == 0 && HaveResourcesToUpgrade();
		}
	}

	/// <summary>
	/// A write-only trigger: assigning any value ends every required project tree through
	/// SpyDisableStockExchange. The assigned number is ignored and the getter returns 0.
	/// </summary>
	public float SpyDisableStock
	{
		private get
		{
			return 0f;
		}
		set
		{
			SpyDisableStockExchange();
		}
	}

	/// <summary>
	/// The same trigger as SpyDisableStock under another name. The assigned value is ignored.
	/// </summary>
	public float DisableStock
	{
		private get
		{
			return 0f;
		}
		set
		{
			SpyDisableStockExchange();
		}
	}

	public List<StockExchangeMember> Members
	{
		get
		{
			return members;
		}
		private set
		{
			members = value;
		}
	}

	public List<StockExchangeMemberSlot> StockSlots
	{
		get
		{
			return stockSlots;
		}
		private set
		{
			stockSlots = value;
		}
	}

	public int AdditionalMemberSlots
	{
		protected get
		{
			return additionalMemberSlots;
		}
		set
		{
			// Recalculates only when the value actually changes and StockSlots exists. During
			// deserialization the value is assigned before StockSlots is created, so there it is
			// only stored.
			bool slotsChanged = value != additionalMemberSlots && StockSlots != null;
			additionalMemberSlots = value;
			if (slotsChanged)
			{
				// Trims excess members or adds missing slots first. ClearUnwantedStockSlots then
				// drops empty slots above the new limit.
				CalculateMembersList();
				ClearUnwantedStockSlots();
				if (Owner != null && Owner.IsHumanPlayer && AchievementsManagerInstance != null)
				{
					AchievementsManagerInstance.CheckAchievementsList<AchievementStockExchangeSlots>(AchievementsManagerInstance.StockSlotsAchievements);
				}
			}
		}
	}

	public int MemberSlotsAmount
	{
		get
		{
			// Base plus additional slots, clamped at 0, plus one more slot. For example, base 4
			// and additional -6 gives 0 + 1 = 1.
			return Mathf.Clamp(StockManager.BaseMemberSlots + AdditionalMemberSlots, 0, int.MaxValue) + 1;
		}
		private set
		{
		}
	}

	public List<StockExchangeMember> StockExchangeParticipation
	{
		get
		{
			return stockExchangeParticipation;
		}
		protected set
		{
			stockExchangeParticipation = value;
		}
	}

	public Dictionary<PlayerStockExchange, StockExchangeAttractionContainer> AttractionFactors
	{
		get
		{
			return attractionFactors;
		}
		private set
		{
			attractionFactors = value;
		}
	}

	public float GlobalStockAttraction
	{
		get
		{
			return globalStockAttraction;
		}
		private set
		{
			globalStockAttraction = value;
		}
	}

	public int RawScoreIncome
	{
		get
		{
			return rawScoreIncome;
		}
		private set
		{
			rawScoreIncome = value;
		}
	}

	public int EstimatedScoreIncome
	{
		get
		{
			if (!IsStockExchangeOpen)
			{
				return 0;
			}
			// Raw score plus the world-economy bonus, scaled by ScoreTimelineMultiplier and
			// rounded up. For example, raw 10 plus bonus 3 at a multiplier of 1.5 gives ceil(19.5)
			// = 20.
			int scoreIncome = RawScoreIncome + GetScoreFromWorldEconomySituation();
			return Mathf.CeilToInt(scoreIncome * GlobalManager.Instance.Countries.ScoreTimelineMultiplier);
		}
	}

	public int EstimatedMoneyIncome
	{
		get
		{
			if (!IsStockExchangeOpen)
			{
				return 0;
			}
			// Computed on every read. Each of the four bonuses is derived from RawMoneyIncome. For
			// example, raw 100, modifiers 10, economic freedom -30, personal freedom -20 and world
			// economy -80 sum to -20, which is returned as 0.
			int moneyIncome = RawMoneyIncome + GetMoneyFromModifiers() + GetMoneyFromEconomyFreedom() + GetMoneyFromPersonalFreedom() + GetMoneyFromWorldEconomySituation();
			return (moneyIncome > 0) ? moneyIncome : 0;
		}
	}

	public int RawMoneyIncome
	{
		get
		{
			return rawMoneyIncome;
		}
		protected set
		{
			rawMoneyIncome = value;
		}
	}

	public int EstimatedMoneyIncomeForMember
	{
		get
		{
			if (!IsStockExchangeOpen || EstimatedMoneyIncome <= 0)
			{
				return 0;
			}
			// The members' share, rounded down. For example, 250 income at
			// IncomePercentageForMember 0.1 gives 25 for each paid member.
			return Mathf.FloorToInt(EstimatedMoneyIncome * StockManager.IncomePercentageForMember);
		}
	}

	public StockExchangeManager StockManager => GlobalManager.Instance.StockExchange;

	public float WorldGdpCoverage
	{
		get
		{
			return worldGdpCoverage;
		}
		private set
		{
			worldGdpCoverage = value;
		}
	}

	public float GlobalStockExchangeValuePercentage
	{
		get
		{
			float globalStockExchangeValue = StockManager.GlobalStockExchangeValue;
			// Guards against dividing by zero. Otherwise the income-to-global-value ratio is
			// clamped to the range 0 to 1.
			if (globalStockExchangeValue == 0f)
			{
				return 0f;
			}
			return Mathf.Clamp01(EstimatedMoneyIncome / globalStockExchangeValue);
		}
	}

	public float AttractionFactorModifierForMembers
	{
		get
		{
			return attractionFactorModifierForMembers;
		}
		set
		{
			attractionFactorModifierForMembers = value;
			// Only human owners trigger the manager-wide recalculation. AI owners just store the
			// value.
			if (Owner != null && Owner.IsHumanPlayer)
			{
				StockManager.RecalculateIncome();
			}
		}
	}

	public float MoneyIncomeModifier
	{
		get
		{
			return moneyIncomeModifier;
		}
		set
		{
			moneyIncomeModifier = value;
			if (Owner != null && Owner.IsHumanPlayer)
			{
				// A local recalculation that doesn't pay members, so changing a modifier never
				// moves money.
				RecalculateIncome(addIncomeToMembers: false);
			}
		}
	}

	public float NgoMoneyIncomeModifier
	{
		get
		{
			return ngoMoneyIncomeModifier;
		}
		set
		{
			ngoMoneyIncomeModifier = value;
			if (Owner != null && Owner.IsHumanPlayer)
			{
				RecalculateIncome(addIncomeToMembers: false);
			}
		}
	}

	public float MoneyIncomeSpyModifier
	{
		get
		{
			return moneyIncomeSpyModifier;
		}
		set
		{
			moneyIncomeSpyModifier = value;
			if (Owner != null && Owner.IsHumanPlayer)
			{
				RecalculateIncome(addIncomeToMembers: false);
			}
		}
	}

	public override Type ModifierTypes => typeof(IncomeModifiers);

	protected List<GlobalPlayer> FutureMembers
	{
		get
		{
			return futureMembers;
		}
		set
		{
			futureMembers = value;
		}
	}

	protected WorldEconomy GlobalEconomy => GlobalManager.Instance.economy;

	/// <summary>
	/// Assigned by index in OnAfterModifiersCreated and written in CalculateModificators only while
	/// the exchange is open.
	/// </summary>
	private ParameterModifier WorldEconomyModifier
	{
		get;
		set;
	}

	private ParameterModifier EconomicFreedomModifier
	{
		get;
		set;
	}

	private ParameterModifier PersonalFreedomModifier
	{
		get;
		set;
	}

	private ParameterModifier IncomeFromMembers
	{
		get;
		set;
	}

	private ParameterModifier ScoreIncomeFromMembers
	{
		get;
		set;
	}

	private ParameterModifier ScoreWorldEconomyModifier
	{
		get;
		set;
	}

	public PlayerStockExchange()
	{
	}

	/// <summary>
	/// Creates MemberSlotsAmount empty slots up front. This is skipped when GlobalManager.Instance
	/// is null, because MemberSlotsAmount reads StockManager through GlobalManager.Instance.
	/// </summary>
	public PlayerStockExchange(ParameterProvider.ParameterMappingType mapping, GlobalPlayer owner)
		: base(mapping, owner)
	{
		base.ParameterValueType = BaseParameter.ValueType.CUSTOM_CLASS;
		StockSlots = new List<StockExchangeMemberSlot>();
		if (GlobalManager.Instance != null)
		{
			for (int i = 0; i < MemberSlotsAmount; i++)
			{
				StockSlots.Add(new StockExchangeMemberSlot());
			}
		}
	}

	/// <summary>
	/// Reads the same keys in the same order that GetObjectData writes them. The modifier setters
	/// run here and can start a recalculation for human owners. Null slots are skipped, so fewer
	/// slots than SLOTS_COUNT can come back.
	/// </summary>
	public PlayerStockExchange(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		IsStockExchangeOpen = info.GetBoolean("IS_STOCK_OPEN");
		AdditionalMemberSlots = (int)info.GetValue("ADDITIONAL_MEMBER_SLOTS", typeof(int));
		AttractionFactorModifierForMembers = info.GetSingle("ATTRACTION_FACTOR_MODIFIER_MEMBERS");
		MoneyIncomeModifier = info.GetSingle("MONEY_INCOME_MODIFIER");
		MoneyIncomeSpyModifier = info.GetSingle("MONEY_INCOME_SPY_MODIFIER");
		StockSlots = new List<StockExchangeMemberSlot>();
		int slotCount = (int)info.GetValue("SLOTS_COUNT", typeof(int));
		for (int i = 0; i < slotCount; i++)
		{
			StockExchangeMemberSlot stockExchangeMemberSlot = (StockExchangeMemberSlot)info.GetValue(string.Format(STOCK_SLOT, i.ToString()), typeof(StockExchangeMemberSlot));
			if (stockExchangeMemberSlot != null)
			{
				StockSlots.Add(stockExchangeMemberSlot);
			}
		}
		// Members are rebuilt by index through DeserializeMe. No slot or participation links are
		// set here.
		int memberCount = (int)info.GetValue("MEMBERS_COUNT", typeof(int));
		Members = new List<StockExchangeMember>();
		for (int j = 0; j < memberCount; j++)
		{
			StockExchangeMember stockExchangeMember = new StockExchangeMember();
			stockExchangeMember.DeserializeMe(j, info);
			Members.Add(stockExchangeMember);
		}
		// Embargoed exchanges are resolved from owner IDs through the Countries provider, which
		// must already be populated. IDs with no matching player are dropped.
		int embargoCount = info.GetInt32("EMBARGO_COUNT");
		CountriesProvider countries = GlobalManager.Instance.Countries;
		embargoList.Clear();
		for (int k = 0; k < embargoCount; k++)
		{
			int playerId = info.GetInt32(string.Format(EMBARGO_PLAYER, k.ToString()));
			GlobalPlayer playerFromId = countries.GetPlayerFromId(playerId);
			if (playerFromId != null)
			{
				embargoList.Add(playerFromId.Economy.StockExchange);
			}
		}
	}

	public void RemoveFromAllStockExchange()
	{
		// Iterates backwards because each RemoveMember call removes the entry from this list.
		// ignoreCooldown leaves the freed slot reusable at once.
		for (int i = StockExchangeParticipation.Count - 1; i >= 0; i--)
		{
			StockExchangeMember stockExchangeMember = StockExchangeParticipation[i];
			stockExchangeMember.CurrentStockExchange.RemoveMember(Owner, ignoreCooldown: true);
		}
	}

	/// <summary>
	/// The counterpart of the deserialization constructor. Key names and order must stay in step
	/// with it. Embargoes are written as the embargoed owner's ID.
	/// </summary>
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("IS_STOCK_OPEN", IsStockExchangeOpen);
		info.AddValue("ADDITIONAL_MEMBER_SLOTS", AdditionalMemberSlots);
		info.AddValue("ATTRACTION_FACTOR_MODIFIER_MEMBERS", AttractionFactorModifierForMembers);
		info.AddValue("MONEY_INCOME_MODIFIER", MoneyIncomeModifier);
		info.AddValue("MONEY_INCOME_SPY_MODIFIER", MoneyIncomeSpyModifier);
		int slotCount = StockSlots.Count;
		info.AddValue("SLOTS_COUNT", slotCount);
		for (int i = 0; i < slotCount; i++)
		{
			info.AddValue(string.Format(STOCK_SLOT, i.ToString()), StockSlots[i]);
		}
		int memberCount = Members.Count;
		info.AddValue("MEMBERS_COUNT", memberCount);
		for (int j = 0; j < memberCount; j++)
		{
			StockExchangeMember stockExchangeMember = Members[j];
			stockExchangeMember.SerializeMe(j, info);
		}
		int embargoCount = embargoList.Count;
		info.AddValue("EMBARGO_COUNT", embargoCount);
		for (int k = 0; k < embargoCount; k++)
		{
			PlayerStockExchange playerStockExchange = embargoList[k];
			info.AddValue(string.Format(EMBARGO_PLAYER, k.ToString()), playerStockExchange.Owner.ID);
		}
	}

	/// <summary>
	/// Must read exactly what SaveObject writes: the open flag, additional slots, three modifier
	/// floats, then count-prefixed slots, members and embargo owner IDs.
	/// </summary>
	internal override void LoadObject(BinaryReader reader)
	{
		base.LoadObject(reader);
		IsStockExchangeOpen = reader.ReadBoolean();
		AdditionalMemberSlots = reader.ReadInt32();
		AttractionFactorModifierForMembers = reader.ReadSingle();
		MoneyIncomeModifier = reader.ReadSingle();
		MoneyIncomeSpyModifier = reader.ReadSingle();
		StockSlots = new List<StockExchangeMemberSlot>();
		int slotCount = reader.ReadInt32();
		for (int i = 0; i < slotCount; i++)
		{
			StockExchangeMemberSlot stockExchangeMemberSlot = new StockExchangeMemberSlot();
			stockExchangeMemberSlot.LoadObject(reader);
			if (stockExchangeMemberSlot != null)
			{
				StockSlots.Add(stockExchangeMemberSlot);
			}
		}
		int memberCount = reader.ReadInt32();
		Members = new List<StockExchangeMember>();
		for (int j = 0; j < memberCount; j++)
		{
			StockExchangeMember stockExchangeMember = new StockExchangeMember();
			stockExchangeMember.LoadObject(reader);
			Members.Add(stockExchangeMember);
		}
		int embargoCount = reader.ReadInt32();
		CountriesProvider countries = GlobalManager.Instance.Countries;
		embargoList.Clear();
		for (int k = 0; k < embargoCount; k++)
		{
			int playerId = reader.ReadInt32();
			GlobalPlayer playerFromId = countries.GetPlayerFromId(playerId);
			if (playerFromId != null)
			{
				embargoList.Add(playerFromId.Economy.StockExchange);
			}
		}
	}

	/// <summary>
	/// Any field added here needs a matching read at the same position in LoadObject, or every
	/// later value is read from the wrong offset.
	/// </summary>
	internal override void SaveObject(BinaryWriter writer)
	{
		base.SaveObject(writer);
		writer.Write(IsStockExchangeOpen);
		writer.Write(AdditionalMemberSlots);
		writer.Write(AttractionFactorModifierForMembers);
		writer.Write(MoneyIncomeModifier);
		writer.Write(MoneyIncomeSpyModifier);
		int slotCount = StockSlots.Count;
		writer.Write(slotCount);
		for (int i = 0; i < slotCount; i++)
		{
			StockSlots[i].SaveObject(writer);
		}
		int memberCount = Members.Count;
		writer.Write(memberCount);
		for (int j = 0; j < memberCount; j++)
		{
			StockExchangeMember stockExchangeMember = Members[j];
			stockExchangeMember.SaveObject(writer);
		}
		int embargoCount = embargoList.Count;
		writer.Write(embargoCount);
		for (int k = 0; k < embargoCount; k++)
		{
			PlayerStockExchange playerStockExchange = embargoList[k];
			writer.Write(playerStockExchange.Owner.ID);
		}
	}

	/// <summary>
	/// Copies state from a player definition's exchange. Slots are copied before members so that
	/// GetAvailableSlot has slots to hand out.
	/// </summary>
	public override void LoadValues(GlobalPlayerDefinition playerSource)
	{
		base.LoadValues(playerSource);
		PlayerStockExchange stockExchange = playerSource.StockExchange;
		IsStockExchangeOpen = stockExchange.IsStockExchangeOpen;
		if (IsStockExchangeOpen)
		{
			// Registered with the manager before the member and modifier values are copied.
			StockManager.AddStockExchangeToList(this);
		}
		AdditionalMemberSlots = stockExchange.AdditionalMemberSlots;
		AttractionFactorModifierForMembers = stockExchange.AttractionFactorModifierForMembers;
		MoneyIncomeModifier = stockExchange.MoneyIncomeModifier;
		MoneyIncomeSpyModifier = stockExchange.MoneyIncomeSpyModifier;
		Members.Clear();
		StockSlots.Clear();
		StockSlots.AddRange(stockExchange.StockSlots);
		List<StockExchangeMember> members = stockExchange.Members;
		// A member is kept only if LoadMember resolves a player and a free slot remains. Later
		// members are dropped when the slots run out.
		for (int i = 0; i < members.Count; i++)
		{
			members[i].LoadMember();
			StockExchangeMemberSlot availableSlot = GetAvailableSlot();
			if (members[i].PlayerMember != null && availableSlot != null)
			{
				members[i].MemberSlot = availableSlot;
				availableSlot.CurrentMember = members[i];
				members[i].PlayerMember.Economy.StockExchange.StockExchangeParticipation.Add(members[i]);
				Members.Add(members[i]);
			}
		}
		embargoList.Clear();
		embargoList.AddRange(stockExchange.GetEmbargoList());
		// Fixes the slot count and order after loading, then refreshes the modifier amounts from
		// the copied values.
		CalculateMembersList();
		CalculateModificators();
	}

	public void CloseStockExchangeIfProjectsMissing()
	{
		if (IsStockExchangeOpen)
		{
			List<string> listOfMissingProjects = GetListOfMissingProjects();
			if (listOfMissingProjects.Count > 0)
			{
				CloseStockExchange();
			}
		}
	}

	public List<PlayerStockExchange> GetEmbargoList()
	{
		return embargoList;
	}

	/// <summary>
	/// Runs on every tick. Each slot's cooldown counts down by one first, even when the exchange is
	/// closed or degrading is turned off.
	/// </summary>
	public void HandleMembersDegrade()
	{
		for (int i = 0; i < StockSlots.Count; i++)
		{
			StockExchangeMemberSlot stockExchangeMemberSlot = StockSlots[i];
			if (stockExchangeMemberSlot != null && stockExchangeMemberSlot.Cooldown > 0)
			{
				stockExchangeMemberSlot.Cooldown--;
			}
		}
		if (!IsStockExchangeOpen || !StockManager.DegradeMembersAfterTime)
		{
			return;
		}
		bool anyDegraded = false;
		// Only the local player's own exchange shows degrade hints and recalculates its income
		// afterwards.
		bool isLocalPlayerExchange = Owner == GlobalManager.Instance.Player;
		NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;
		LanguageManager languageManager = LanguageManager.Instance;
		string degradeText = languageManager.GetValue(StockManager.TextOnMemberDegrade);
		for (int i = Members.Count - 1; i >= 0; i--)
		{
			StockExchangeMember stockExchangeMember = Members[i];
			if (stockExchangeMember != null)
			{
				// The owner's own entry never degrades.
				if (!(stockExchangeMember.PlayerMember == Owner))
				{
					bool degraded = stockExchangeMember.HandleDegrade();
					if (!anyDegraded && degraded)
					{
						anyDegraded = true;
					}
					if (isLocalPlayerExchange && degraded)
					{
						string interialName = stockExchangeMember.PlayerMember.Country.interialName;
						HintNotification notification = new HintNotification(degradeText, interialName, string.Empty);
						notification.DontNeedLocalization = true;
						notificationCenter.PushNotification(notification);
					}
				}
			}
		}
		if (isLocalPlayerExchange)
		{
			RecalculateIncome(addIncomeToMembers: false);
		}
	}

	/// <summary>
	/// Credits the estimate from the previous calculation before recalculating. By default the
	/// recalculation also pays each non-owner member its share.
	/// </summary>
	public void UpdateStockExchange(int worldGdp, bool addIncomeToMembers = true)
	{
		if (IsStockExchangeOpen)
		{
			Owner.Economy.Money.ParameterValue += EstimatedMoneyIncome;
			RecalculateIncome(addIncomeToMembers);
		}
	}

	/// <summary>
	/// Steps run in a fixed order. The member list is trimmed silently, members are paid using the
	/// estimate before raw income is recomputed, then raw income is rebuilt and listeners are
	/// notified once.
	/// </summary>
	public void RecalculateIncome(bool addIncomeToMembers)
	{
		if (IsStockExchangeOpen)
		{
			CalculateMembersList(notifyListeners: false);
			if (addIncomeToMembers)
			{
				HandleMembersIncome();
			}
			CalculateEstimatedIncome();
			NotifyListenersListChanged();
		}
	}

	public void AddMember(GlobalPlayer newMember)
	{
		int addMemberApCost = StockManager.AddMemberApCost;
		// Adding the owner itself costs nothing, which lets OpenStockExchange add the owner
		// without action points.
		bool canPayApCost = newMember == Owner || Owner.ActionPoints.ParameterValue >= addMemberApCost;
		StockExchangeMemberSlot availableSlot = GetAvailableSlot();
		// Rejects a null player, no free slot, too few action points, a full member list, or a
		// player who is already a member. Any of these silently does nothing.
		if (!(newMember != null) || availableSlot == null || !canPayApCost || Members.Count >= MemberSlotsAmount || GetMember(newMember) != null)
		{
			return;
		}
		if (newMember != Owner)
		{
			Owner.ActionPoints.ParameterValue -= addMemberApCost;
		}
		// Links the member and its slot both ways, and adds it to Members and to the new member's
		// participation list, so that RemoveMember can undo every link.
		StockExchangeMember stockExchangeMember = new StockExchangeMember(newMember, this);
		availableSlot.CurrentMember = stockExchangeMember;
		stockExchangeMember.MemberSlot = availableSlot;
		Members.Add(stockExchangeMember);
		if (newMember != Owner)
		{
			// Starts the add-member program against the joining player. RemoveMember stops the
			// same program type.
			StartProgram(StockManager.ProgramToStartAfterAddingMember, newMember);
			if (newMember.IsHumanPlayer)
			{
				NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;
				LanguageManager languageManager = LanguageManager.Instance;
				string interialName = Owner.Country.interialName;
				string invitedText = languageManager.GetValue(notificationCenter.HintsLocalizationKeys.PlayerInvitedUsToStockExchange);
				HintNotification notification = new HintNotification(invitedText, interialName, string.Empty);
				notification.DontNeedLocalization = true;
				notificationCenter.PushNotification(notification);
			}
		}
		newMember.Economy.StockExchange.StockExchangeParticipation.Add(stockExchangeMember);
		CalculateMembersList(notifyListeners: false);
		// After a member joins, the whole manager recalculates, because attraction and income
		// depend on every exchange.
		StockManager.RecalculateIncome();
		StockManager.OnMembersCalculationChanged();
	}

	/// <summary>
	/// A null player or a non-member is ignored. Otherwise the slot gets a cooldown unless
	/// ignoreCooldown is set, and every link set up in AddMember is removed.
	/// </summary>
	public void RemoveMember(GlobalPlayer member, bool ignoreCooldown = false)
	{
		if (member != null)
		{
			StockExchangeMember exchangeMember = GetMember(member);
			if (exchangeMember != null)
			{
				StockExchangeMemberSlot memberSlot = exchangeMember.MemberSlot;
				if (!ignoreCooldown)
				{
					memberSlot.Cooldown = StockManager.CooldownAfterMemberRemoval;
				}
				memberSlot.CurrentMember = null;
				member.Economy.StockExchange.StockExchangeParticipation.Remove(exchangeMember);
				Members.Remove(exchangeMember);
				if (member != Owner)
				{
					StopProgram(StockManager.ProgramToStartAfterAddingMember, member);
				}
				CalculateMembersList(notifyListeners: false);
				CalculateEstimatedIncome();
				// The removed player's own exchange also recomputes, since its participation list
				// changed.
				member.Economy.StockExchange.CalculateEstimatedIncome();
				NotifyListenersListChanged();
				StockManager.OnMembersCalculationChanged();
			}
		}
	}

	/// <summary>
	/// Lists each required project that the owner doesn't have active. An empty result means the
	/// project requirement is met.
	/// </summary>
	public List<string> GetListOfMissingProjects()
	{
		PlayerPrograms programs = Owner.Programs;
		missingProjects.Clear();
		List<string> requiredProjects = StockManager.RequiredProjects;
		for (int i = 0; i < requiredProjects.Count; i++)
		{
			if (!programs.IsProjectActive(requiredProjects[i]))
			{
				missingProjects.Add(requiredProjects[i]);
			}
		}
		return missingProjects;
	}

	/// <summary>
	/// A linear search by player. A null player or a non-member gives null.
	/// </summary>
	public StockExchangeMember GetMember(GlobalPlayer player)
	{
		StockExchangeMember result = null;
		if (player != null)
		{
			result = Members.Find((StockExchangeMember currentMember) => currentMember.PlayerMember == player);
		}
		return result;
	}

	public void ToggleStockExchange(bool openStockExchange)
	{
		if (openStockExchange)
		{
			OpenStockExchange(openOnStart: false);
		}
		else
		{
			CloseStockExchange();
		}
	}

	/// <summary>
	/// Checks only action points against ImplementationAPCost.
	/// </summary>
	public bool HaveResourcesToOpenStockExchange()
	{
		StockExchangeManager stockExchangeManager = StockExchangeManager.Instance;
		return Owner.ActionPoints.ParameterValue >= stockExchangeManager.ImplementationAPCost;
	}

	public void OpenStockExchange(bool openOnStart, bool showNotification = true)
	{
		StockExchangeManager stockExchangeManager = StockExchangeManager.Instance;
		// openOnStart bypasses the resource check and the money and action point charges, but
		// still requires CanOpenStockExchange.
		if (CanOpenStockExchange && !IsStockExchangeOpen && (openOnStart || HaveResourcesToOpenStockExchange()))
		{
			if (!openOnStart)
			{
				Owner.Economy.Money.ParameterValue -= stockExchangeManager.ImplementationMoneyCost;
				Owner.ActionPoints.ParameterValue -= stockExchangeManager.ImplementationAPCost;
			}
			IsStockExchangeOpen = true;
			// The owner takes the first free slot. If no slot is free, the exchange still opens
			// without the owner as a member.
			AddMember(Owner);
			StockManager.AddStockExchangeToList(this);
			CalculateEstimatedIncome();
			GlobalManager.Instance.relations.UpdateRelationsAfterChangeStockExchange(Owner);
			LanguageManager languageManager = LanguageManager.Instance;
			string interialName = Owner.Country.interialName;
			string text = string.Format(languageManager.GetValue(StockManager.HintStockExchangeOpenByPlayer), interialName);
			if (showNotification)
			{
				HintNotification notification = new HintNotification(text, interialName, string.Empty);
				notification.DontNeedLocalization = true;
				GlobalManager.Instance.notificationCenter.PushNotification(notification);
				string stockExchangeTitle = languageManager.GetValue("STOCK_EXCHANGE");
				string popupDescription = string.Format(languageManager.GetValue(StockManager.PopupStockExchangeOpenByPlayer), interialName);
				string focusText = languageManager.GetValue("FOCUS");
				// An AI owner produces a popup whose focus button moves the camera to that owner's
				// capital. A human owner hears the open sound instead.
				if (!Owner.IsHumanPlayer)
				{
					UiWindowsManager.PopupDescription popup = new UiWindowsManager.PopupDescription(stockExchangeTitle, popupDescription, null, delegate
					{
						ScrollToMember(Owner);
					}, displayAsNotification: false, fromNotification: true, null, UiPopupSetupManager.PopupType.stockOpen, null, focusText);
					GlobalManager.Instance.notificationCenter.PushNotification(new PopupNotification(popup, GameNotificationCategory.POPUPS));
				}
				else
				{
					SoundsManager soundManager = GlobalManager.Instance.SoundManager;
					if (soundManager != null)
					{
						soundManager.PlaySound(soundManager.OpenStockButtonSound);
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing if the player, its capital province or the camera controller is missing.
	/// </summary>
	private void ScrollToMember(GlobalPlayer memeber)
	{
		if (memeber != null && memeber.CapialProvince != null)
		{
			CameraController camSelector = GlobalManager.Instance.camSelector;
			if (camSelector != null)
			{
				camSelector.SetTarget(memeber.CapialProvince.Pos);
			}
		}
	}

	public void CloseStockExchange(bool notifyListeners = true)
	{
		if (IsStockExchangeOpen)
		{
			// Iterates backwards because RemoveMember shrinks Members. Null entries are dropped
			// directly. Each removal notifies listeners and the manager separately.
			for (int i = Members.Count - 1; i >= 0; i--)
			{
				StockExchangeMember stockExchangeMember = Members[i];
				if (stockExchangeMember != null)
				{
					RemoveMember(stockExchangeMember.PlayerMember, ignoreCooldown: true);
				}
				else
				{
					Members.RemoveAt(i);
				}
			}
			IsStockExchangeOpen = false;
			StockManager.RemoveStockExchangeFromList(this, notifyListeners);
			GlobalManager.Instance.relations.UpdateRelationsAfterChangeStockExchange(Owner);
			if (Owner.IsHumanPlayer)
			{
				SoundsManager soundManager = GlobalManager.Instance.SoundManager;
				if (soundManager != null)
				{
					soundManager.PlaySound(soundManager.CloseStockButtonSound);
				}
			}
		}
	}

	public void SetGlobalAttraction(float newValue)
	{
		GlobalStockAttraction = newValue;
	}

	public void TogglePlayerSelection(GlobalPlayer player)
	{
		if (player == null)
		{
			return;
		}
		// Toggles the selection: a player already selected is deselected. A new player is added
		// only if space remains after the current selections, the player isn't a member, and that
		// player hasn't embargoed this exchange.
		if (!FutureMembers.Contains(player))
		{
			int availableSpaceForSelection = GetAvailableSpaceForSelection();
			availableSpaceForSelection -= FutureMembersNr;
			if (availableSpaceForSelection > 0 && GetMember(player) == null && !player.Economy.StockExchange.IsEmbargoActive(this))
			{
				FutureMembers.Add(player);
			}
		}
		else
		{
			FutureMembers.Remove(player);
		}
	}

	public bool IsPlayerSelected(GlobalPlayer player)
	{
		return FutureMembers.Contains(player);
	}

	/// <summary>
	/// The smaller of the free slots and the number of invitations the action points can pay for.
	/// For example, 50 points at a cost of 20 gives 2, so three free slots still allow only 2.
	/// </summary>
	public int GetAvailableSpaceForSelection()
	{
		int availableSlotNumber = GetAvailableSlotNumber();
		int affordableSlots = Owner.ActionPoints.ParameterValue / StockManager.AddMemberApCost;
		availableSlotNumber = Mathf.Clamp(availableSlotNumber, 0, affordableSlots);
		return availableSlotNumber;
	}

	/// <summary>
	/// AddMember can still reject a selection, for example when action points ran out. The
	/// selection is cleared either way.
	/// </summary>
	public void ConfirmSelection()
	{
		if (FutureMembers.Count > 0)
		{
			for (int i = 0; i < FutureMembers.Count; i++)
			{
				if (Members.Count < MemberSlotsAmount)
				{
					if (GetMember(FutureMembers[i]) == null)
					{
						AddMember(FutureMembers[i]);
					}
				}
				else
				{
					break;
				}
			}
			FutureMembers.Clear();
		}
	}

	public void CancelSelection()
	{
		FutureMembers.Clear();
	}

	/// <summary>
	/// Reads the candidate's dictionary with this exchange as the key. Returns 0 for a null player
	/// or when no entry exists.
	/// </summary>
	public float GetAttractionFactor(GlobalPlayer player)
	{
		float result = 0f;
		if (player != null)
		{
			PlayerStockExchange stockExchange = player.Economy.StockExchange;
			StockExchangeAttractionContainer value;
			if (stockExchange.AttractionFactors.TryGetValue(this, out value))
			{
				result = value.AttractionFactorValue;
			}
		}
		return result;
	}

	/// <summary>
	/// An exchange already on the list is ignored. Otherwise the owner leaves the target exchange,
	/// and its slot there gets a cooldown.
	/// </summary>
	public void IssueEmbargo(PlayerStockExchange stockExchangeToEmbargo, bool withNegativeRelation)
	{
		if (!embargoList.Contains(stockExchangeToEmbargo))
		{
			stockExchangeToEmbargo.RemoveMember(Owner);
			embargoList.Add(stockExchangeToEmbargo);
			CalculateEstimatedIncome();
			if (withNegativeRelation)
			{
				StartProgram(StockManager.ProgramToStartAfterEmbargo, stockExchangeToEmbargo.Owner);
			}
		}
	}

	/// <summary>
	/// Stops the embargo program only when asked. Removing an exchange that isn't listed has no
	/// effect on the list.
	/// </summary>
	public void RemoveEmbargo(PlayerStockExchange otherStockExchange, bool withNegativeRelation)
	{
		embargoList.Remove(otherStockExchange);
		if (withNegativeRelation)
		{
			StopProgram(StockManager.ProgramToStartAfterEmbargo, otherStockExchange.Owner);
		}
	}

	public bool IsEmbargoActive(PlayerStockExchange otherStockExchange)
	{
		return embargoList.Contains(otherStockExchange);
	}

	public bool HaveResourcesToUpgrade()
	{
		return Owner.ActionPoints.ParameterValue >= StockManager.ActionPointsToUpgradeMember;
	}

	/// <summary>
	/// Upgrades are capped at NumberOfMemberUpgrades and each costs action points. Passing
	/// recalculate false lets callers batch several upgrades before one recalculation.
	/// </summary>
	public void UpgradeMemberAttraction(GlobalPlayer player, bool recalculate)
	{
		StockExchangeMember member = GetMember(player);
		if (member != null && IsStockExchangeOpen)
		{
			bool canUpgrade = member.UpgradeLevel < StockManager.NumberOfMemberUpgrades;
			bool hasActionPoints = Owner.ActionPoints.ParameterValue >= StockManager.ActionPointsToUpgradeMember;
			if (canUpgrade && hasActionPoints)
			{
				member.UpgradeLevel++;
				Owner.ActionPoints.ParameterValue -= StockManager.ActionPointsToUpgradeMember;
				if (recalculate)
				{
					StockManager.HandlePlayerAttractionFactors(player);
					RecalculateIncome(addIncomeToMembers: false);
					StockManager.OnMembersCalculationChanged();
				}
			}
		}
	}

	/// <summary>
	/// Unlike an upgrade, this has no action point cost and no lower bound on UpgradeLevel.
	/// </summary>
	public void DegradeMemberAttraction(GlobalPlayer player, bool recalculate)
	{
		StockExchangeMember member = GetMember(player);
		if (member != null && IsStockExchangeOpen)
		{
			member.UpgradeLevel--;
			if (recalculate)
			{
				StockManager.HandlePlayerAttractionFactors(player);
				RecalculateIncome(addIncomeToMembers: false);
				StockManager.OnMembersCalculationChanged();
			}
		}
	}

	/// <summary>
	/// A closed exchange keeps its previous raw values. Each member's money income is clamped at 0,
	/// and its score is ceil(participation × GdpPercentageToScore); for example, 0.12 × 50 gives 6.
	/// </summary>
	public void CalculateEstimatedIncome()
	{
		if (IsStockExchangeOpen)
		{
			RawScoreIncome = 0;
			RawMoneyIncome = 0;
			float gdpPercentageToScore = StockManager.GdpPercentageToScore;
			float totalMoneyIncome = 0f;
			for (int i = Members.Count - 1; i >= 0; i--)
			{
				StockExchangeMember stockExchangeMember = Members[i];
				float globalParticipationPercentage = stockExchangeMember.GlobalParticipationPercentage;
				int moneyIncome = Mathf.Clamp(stockExchangeMember.IncomeFromMember, 0, int.MaxValue);
				int scoreIncome = Mathf.Clamp(Mathf.CeilToInt(globalParticipationPercentage * gdpPercentageToScore), 0, int.MaxValue);
				RawScoreIncome += scoreIncome;
				RawMoneyIncome += moneyIncome;
				totalMoneyIncome += moneyIncome;
			}
			int worldGDP = StockManager.WorldGDP;
			// A world GDP of zero yields zero coverage instead of dividing by it.
			if (worldGDP != 0)
			{
				WorldGdpCoverage = totalMoneyIncome / worldGDP;
			}
			else
			{
				WorldGdpCoverage = 0f;
			}
		}
	}

	public int GetMoneyFromWorldEconomySituation()
	{
		// Negative world growth gives a negative amount. For example, raw 200 at growth 0.1 and
		// factor 0.5 gives floor(10) = 10.
		float multiplier = GlobalEconomy.WorldGrow * StockManager.WorldEconomySituationToIncome;
		return Mathf.FloorToInt(RawMoneyIncome * multiplier);
	}

	public int GetMoneyFromOrganizations(float modifierValue)
	{
		return Mathf.FloorToInt(modifierValue * RawMoneyIncome);
	}

	public int GetMoneyFromModifiers()
	{
		// The regular and NGO modifiers are summed and floored together, and the spy part is
		// floored separately. For example, raw 100 at 0.15 + 0.1 gives 25, and spy -0.05 adds -5,
		// for 20.
		int modifierIncome = Mathf.FloorToInt((MoneyIncomeModifier + NgoMoneyIncomeModifier) * RawMoneyIncome);
		return modifierIncome + Mathf.FloorToInt(MoneyIncomeSpyModifier * RawMoneyIncome);
	}

	public int GetMoneyFromEconomyFreedom()
	{
		// Evaluates the curve at the owner's clamped economy control value and scales it by raw
		// income.
		float freedomModifier = StockManager.EconomicFreedomIncomeModifier.Evaluate(Owner.EconomyControl.ParameterValueClamped);
		return Mathf.FloorToInt(freedomModifier * RawMoneyIncome);
	}

	public int GetMoneyFromPersonalFreedom()
	{
		// Uses the same EconomicFreedomIncomeModifier curve, but evaluates it at the owner's
		// Control value.
		float freedomModifier = StockManager.EconomicFreedomIncomeModifier.Evaluate(Owner.Control.ParameterValueClamped);
		return Mathf.FloorToInt(freedomModifier * RawMoneyIncome);
	}

	public int GetScoreFromWorldEconomySituation()
	{
		int rawScoreIncome = RawScoreIncome;
		float multiplier = GlobalEconomy.WorldGrow * StockManager.WorldEconomySituationToScoreIncome;
		return Mathf.FloorToInt(rawScoreIncome * multiplier);
	}

	/// <summary>
	/// A null listener is ignored. Adding twice or removing an absent listener has no effect.
	/// </summary>
	public void ManageStockExchangeListeners(IMembersListChanged listener, bool addNew = true)
	{
		if (listener == null)
		{
			return;
		}
		if (addNew)
		{
			if (!listenersList.Contains(listener))
			{
				listenersList.Add(listener);
			}
		}
		else if (listenersList.Contains(listener))
		{
			listenersList.Remove(listener);
		}
	}

	/// <summary>
	/// Pushes the computed amounts into the six display modifiers. While the exchange is closed,
	/// they keep their last values.
	/// </summary>
	public override void CalculateModificators()
	{
		if (IsStockExchangeOpen)
		{
			SetModifierValue(GetMoneyFromPersonalFreedom(), PersonalFreedomModifier);
			SetModifierValue(GetMoneyFromEconomyFreedom(), EconomicFreedomModifier);
			SetModifierValue(GetMoneyFromWorldEconomySituation(), WorldEconomyModifier);
			SetModifierValue(RawMoneyIncome, IncomeFromMembers);
			SetModifierValue(RawScoreIncome, ScoreIncomeFromMembers);
			SetModifierValue(GetScoreFromWorldEconomySituation(), ScoreWorldEconomyModifier);
		}
	}

	public StockExchangeMemberSlot GetAvailableSlot()
	{
		// Returns the first slot that is empty and out of cooldown, or null when none is.
		return StockSlots.Find((StockExchangeMemberSlot slot) => slot.CurrentMember == null && slot.Cooldown <= 0);
	}

	public int GetAvailableSlotNumber()
	{
		int availableSlots = 0;
		for (int i = 0; i < StockSlots.Count; i++)
		{
			if (StockSlots[i].CurrentMember == null && StockSlots[i].Cooldown <= 0)
			{
				availableSlots++;
			}
		}
		return availableSlots;
	}

	/// <summary>
	/// Ends every required project tree, so GetListOfMissingProjects becomes non-empty. The
	/// exchange closes only when CloseStockExchangeIfProjectsMissing runs. For AI owners, the
	/// project handlers in both handler lists recount implemented projects.
	/// </summary>
	public void SpyDisableStockExchange()
	{
		List<string> requiredProjects = GlobalManager.Instance.StockExchange.RequiredProjects;
		PlayerPrograms programs = Owner.Programs;
		for (int i = 0; i < requiredProjects.Count; i++)
		{
			string pName = requiredProjects[i];
			programs.EndProjectTree(pName);
		}
		AIPlayer aIController = Owner.AIController;
		if (aIController != null)
		{
			RecalculateProjectsForAI(aIController, aIController.normalActionHandlers);
			RecalculateProjectsForAI(aIController, aIController.warActionHandlers);
		}
	}

	private void RecalculateProjectsForAI(AIPlayer aiPlayer, List<ActionHandler> handlersList)
	{
		ActionHandler handler = aiPlayer.GetHandler(handlersList, ActionHandler.Type.ProjectHandler);
		if (handler is ProjectHandler)
		{
			ProjectHandler projectHandler = handler as ProjectHandler;
			projectHandler.RecalculateImplementedProjects();
		}
	}

	/// <summary>
	/// Does nothing if the target is null or no program of that type exists.
	/// </summary>
	protected void StartProgram(Program.ProgramType programType, GlobalPlayer target)
	{
		if (target != null)
		{
			ProgramManager programs = GlobalManager.Instance.programs;
			Program program = programs.GetProgram(programType);
			if (program != null)
			{
				Owner.Programs.ImplementProgram(program, target);
			}
		}
	}

	/// <summary>
	/// Ends the running program and its cooldown, then queues it for removal instead of removing it
	/// during iteration elsewhere.
	/// </summary>
	protected void StopProgram(Program.ProgramType programType, GlobalPlayer target)
	{
		if (target != null)
		{
			PlayerPrograms programs = Owner.Programs;
			ProgramInProcess runningProgram = programs.GetRunningProgram(programType, target);
			if (runningProgram != null)
			{
				runningProgram.OnEnd();
				runningProgram.OnCooldownEnd();
				programs.AddProgramToRemove(runningProgram);
			}
		}
	}

	/// <summary>
	/// Removes up to the surplus count of empty slots, taking the first empty slot each time.
	/// Occupied slots stay, so 7 slots with one empty against a limit of 5 leaves 6.
	/// </summary>
	protected void ClearUnwantedStockSlots()
	{
		int count = StockSlots.Count;
		int surplusSlots = count - MemberSlotsAmount;
		for (int i = 0; i < surplusSlots; i++)
		{
			int emptySlotIndex = StockSlots.FindIndex((StockExchangeMemberSlot slot) => slot.CurrentMember == null);
			if (emptySlotIndex > -1 && StockSlots.Count > emptySlotIndex)
			{
				StockSlots.RemoveAt(emptySlotIndex);
			}
		}
	}

	protected void CalculateMembersList(bool notifyListeners = true)
	{
		// Sorting by GDP, largest first, means the trimming below drops the members with the
		// smallest GDP.
		Members.Sort(ComparePlayersGDP);
		// Positive excessMembers is how many members exceed the slot limit; positive missingSlots is
		// how many slots are missing. Example: 7 members, 5 allowed, 6 slots gives excessMembers 2
		// and missingSlots -1.
		int excessMembers = Members.Count - MemberSlotsAmount;
		int missingSlots = MemberSlotsAmount - StockSlots.Count;
		if (excessMembers > 0)
		{
			int removedCount = 0;
			// Walks from the end of the sorted list. The owner counts toward the limit but is
			// never removed here.
			for (int i = Members.Count - 1; i >= 0; i--)
			{
				if (removedCount >= excessMembers)
				{
					break;
				}
				StockExchangeMember stockExchangeMember = Members[i];
				if (stockExchangeMember == null)
				{
					Members.RemoveAt(i);
					removedCount++;
				}
				else if (stockExchangeMember.PlayerMember != Owner)
				{
					Members.RemoveAt(i);
					// The removed member's slot is deleted outright instead of being emptied, and
					// no cooldown applies.
					StockSlots.Remove(stockExchangeMember.MemberSlot);
					stockExchangeMember.PlayerMember.Economy.StockExchange.StockExchangeParticipation.Remove(stockExchangeMember);
					removedCount++;
				}
			}
		}
		else if (missingSlots > 0)
		{
			for (int i = 0; i < missingSlots; i++)
			{
				StockSlots.Add(new StockExchangeMemberSlot());
			}
		}
		if (notifyListeners)
		{
			NotifyListenersListChanged();
		}
	}

	/// <summary>
	/// Each non-owner member receives the same share. The owner's income is credited separately in
	/// UpdateStockExchange.
	/// </summary>
	protected void HandleMembersIncome()
	{
		for (int i = Members.Count - 1; i >= 0; i--)
		{
			StockExchangeMember stockExchangeMember = Members[i];
			GlobalPlayer playerMember = stockExchangeMember.PlayerMember;
			if (playerMember != null && playerMember != Owner)
			{
				playerMember.Economy.Money.ParameterValue += EstimatedMoneyIncomeForMember;
			}
		}
	}

	private int ComparePlayersGDP(StockExchangeMember currentPlayer, StockExchangeMember nextPlayer)
	{
		int currentGdp = currentPlayer.PlayerMember.Economy.GDP.ParameterValue;
		int nextGdp = nextPlayer.PlayerMember.Economy.GDP.ParameterValue;
		// Compares in reverse to sort largest first. Against GDP 500 and 800, this gives
		// 800.CompareTo(500) = 1, so 800 comes first. Every member must have a non-null
		// PlayerMember.
		return nextGdp.CompareTo(currentGdp);
	}

	protected void NotifyListenersListChanged()
	{
		// Iterates backwards so that removing null listeners doesn't skip an entry.
		for (int i = listenersList.Count - 1; i >= 0; i--)
		{
			IMembersListChanged membersListChanged = listenersList[i];
			if (membersListChanged != null)
			{
				membersListChanged.OnMembersListChanged(this);
			}
			else
			{
				listenersList.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Binds each modifier by its IncomeModifiers index, so reordering that enum breaks this
	/// mapping.
	/// </summary>
	protected override void OnAfterModifiersCreated()
	{
		PersonalFreedomModifier = StaticModificator[2];
		EconomicFreedomModifier = StaticModificator[1];
		WorldEconomyModifier = StaticModificator[3];
		IncomeFromMembers = StaticModificator[0];
		ScoreWorldEconomyModifier = StaticModificator[5];
		ScoreIncomeFromMembers = StaticModificator[4];
	}
}
