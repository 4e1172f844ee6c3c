using UnityEngine;

/// <summary>
/// Links one country (the member) to another country's stock exchange; only IDs, upgrade level and
/// days to degrade are saved, and LoadMember must run after loading to turn the IDs back into
/// object references.
/// </summary>
public class StockExchangeMember : ICustomSerializable {
	// ///////////////////////////////////////////
	// CONSTS
	// ///////////////////////////////////////////
	private const string PLAYER_ID = "STOCK_MEMBER_ID_{0}";

	private const string STOCK_OWNER_ID = "STOCK_OWNER_ID_{0}";

	private const string UPGRADE_LEVEL = "UPGRADE_LEVEL_{0}";

	private const string DAYS_TO_DEGRADE = "DAYS_TO_DEGRADE_{0}";


	[System.NonSerialized] GlobalPlayer playerMember;
	[System.NonSerialized] PlayerStockExchange currentStock;
	[System.NonSerialized] StockExchangeMemberSlot memberSlot;
	[System.NonSerialized] StockExchangeAttractionContainer attractionFactorContainer;

	int upgradeLevel;

	[SerializeField] float attractionFactor;

	/// <summary>
	/// Gets the no income notification for this member
	/// </summary>
	public NoIncomeFromStockMemberNotification NoIncomeNotification {
		get;
		private set;
	}

	/// <summary>
	/// Gets the days to degrade.
	/// </summary>
	public int DaysToDegrade {
		get;
		private set;	
	}

	/// <summary>
	/// Gets or sets the player member.
	/// </summary>
	/// <value>The player member.</value>
	public GlobalPlayer PlayerMember {
		get {
			return playerMember;
		}
		// A new member gets a fresh notification marked expired, so it is pushed only after income
		// drops to zero, not at once.
		private set {
			if (value != playerMember) {
				NoIncomeNotification = new NoIncomeFromStockMemberNotification(this);
				NoIncomeNotification.HasExpired = true;
			}
			playerMember = value;
		}
	}

	/// <summary>
	/// Gets or sets the member slot.
	/// </summary>
	public StockExchangeMemberSlot MemberSlot {
		get {
			return memberSlot;
		}
		set {
			memberSlot = value;
		}
	}

	/// <summary>
	/// Gets or sets the attraction factor.
	/// </summary>
	public float AttractionFactor {
		get {
			return attractionFactor;
		}
		set {
			attractionFactor = value;
		}
	}

	/// <summary>
	/// Gets or sets the attraction factor container.
	/// </summary>
	public StockExchangeAttractionContainer AttractionFactorContainer {
		get {
			return attractionFactorContainer;
		}
		set {
			attractionFactorContainer = value;
		}
	}

	/// <summary>
	/// Gets the current stock exchange.
	/// </summary>
	/// <value>The current stock exchange.</value>
	public PlayerStockExchange CurrentStockExchange {
		get {
			return currentStock;
		}
		private set {
			currentStock = value;
		}
	}

	/// <summary>
	/// Gets the income from member.
	/// </summary>
	/// <value>The incom from member.</value>
	public int IncomeFromMember {
		get {
			return CalculateIncomeFromMember();
		}
	}

	/// <summary>
	/// Gets or sets the level of stock upgrade.
	/// </summary>
	/// <value>The level of stock upgrade.</value>
	public int UpgradeLevel {
		get {
			return upgradeLevel;
		}
		set {
			SetUpgradeLevel(value);
		}
	}

	/// <summary>
	/// Gets the global participation percentage.
	/// </summary>
	public float GlobalParticipationPercentage {
		get {
			// Share of this member's attraction in the member's global attraction; yields 0
			// instead of dividing by zero when the total is 0.
			float globalParticipation = PlayerMember.Economy.StockExchange.GlobalStockAttraction;
			float globalPercentage = 0;
			if (globalParticipation != 0) {
				globalPercentage = AttractionFactor / globalParticipation;
			}
			return globalPercentage;
		}
	}
	/// <summary>
	/// Gets the global GDP percentage.
	/// </summary>
	public float GlobalGDPPercentage {
		get {
			int incomeFromStock = IncomeFromMember;
			int worldGDP = CurrentStockExchange.StockManager.WorldGDP;
			// Income as a fraction of world GDP, e.g. 500 income over 10000 world GDP gives 0.05;
			// 0 when world GDP is 0.
			float globalParticipationPercentage = (worldGDP != 0 ? (incomeFromStock/(float)worldGDP) : 0);
			return globalParticipationPercentage;
		}
	}

	/// <summary>
	/// Gets the current stock manager.
	/// </summary>
	private StockExchangeManager CurrentStockManager {
		get {
			return CurrentStockExchange.StockManager;
		}
	}

	private int PlayerID {
		get;
		set;
	}

	private int StockOwnerId {
		get;
		set;
	}

	#region ICustomSerializable implementation
	public void DeserializeMe (int index, System.Runtime.Serialization.SerializationInfo info)
	{
		string keyIndex = index.ToString ();
		PlayerID = info.GetInt32 (string.Format (PLAYER_ID, keyIndex));
		StockOwnerId = info.GetInt32 (string.Format (STOCK_OWNER_ID, keyIndex));
		// Goes through SetUpgradeLevel, which leaves the level unclamped here because
		// CurrentStockExchange is not set yet; DaysToDegrade is read after it and so keeps the
		// saved value.
		UpgradeLevel = info.GetInt32 (string.Format (UPGRADE_LEVEL, keyIndex));
		DaysToDegrade = info.GetInt32 (string.Format (DAYS_TO_DEGRADE, keyIndex));
	}

	/// <summary>
	/// Returns early and leaves the member unbound if either country ID cannot be resolved, so
	/// callers must not assume PlayerMember is set afterwards.
	/// </summary>
	public void LoadMember() {
		if (GlobalManager.Instance == null || GlobalManager.Instance.Countries == null) {
			return;
		}
		CountriesProvider countryProvider = GlobalManager.Instance.Countries;
		GlobalPlayer playerMemberValue = countryProvider.GetPlayerFromId(PlayerID);
		if (playerMemberValue == null) {
			return;
		}
		GlobalPlayer stockOwnerPlayer = countryProvider.GetPlayerFromId(StockOwnerId);
		if (stockOwnerPlayer == null) {
			return;
		}
		this.PlayerMember = playerMemberValue;
		CurrentStockExchange = stockOwnerPlayer.Economy.StockExchange;
		
		// set attraction factor to proper value
		PlayerStockExchange stockExchg = playerMemberValue.Economy.StockExchange;
		if (stockExchg.AttractionFactors.ContainsKey(CurrentStockExchange)) {
			AttractionFactor = stockExchg.AttractionFactors[CurrentStockExchange].AttractionFactorValue;
		} else {
			AttractionFactor = 0;
		}
	}

	public void SerializeMe (int index, System.Runtime.Serialization.SerializationInfo info)
	{
		string keyIndex = index.ToString ();
		info.AddValue (string.Format (PLAYER_ID, keyIndex), PlayerMember.ID);
		info.AddValue (string.Format (STOCK_OWNER_ID, keyIndex), CurrentStockExchange.Owner.ID);
		info.AddValue (string.Format (UPGRADE_LEVEL, keyIndex), UpgradeLevel);
		info.AddValue (string.Format (DAYS_TO_DEGRADE, keyIndex), DaysToDegrade);
	}
	#endregion

	/// <summary>
	/// Read order must match SaveObject exactly: member ID, owner ID, upgrade level, days to
	/// degrade.
	/// </summary>
	internal void LoadObject (System.IO.BinaryReader reader)
	{
		PlayerID = reader.ReadInt32();
		StockOwnerId = reader.ReadInt32();
		// Same as in DeserializeMe: DaysToDegrade is read after the level so the setter's reset
		// does not overwrite it.
		UpgradeLevel = reader.ReadInt32();
		DaysToDegrade = reader.ReadInt32();
	}

	internal void SaveObject (System.IO.BinaryWriter writer)
	{
		// Requires PlayerMember and CurrentStockExchange to be set; an unbound member cannot be
		// saved.
		writer.Write(PlayerMember.ID);
		writer.Write(CurrentStockExchange.Owner.ID);
		writer.Write(UpgradeLevel);
		writer.Write(DaysToDegrade);
	}

	public StockExchangeMember() {
	}

	public StockExchangeMember(GlobalPlayer player, PlayerStockExchange stockExchange) {
		PlayerMember = player;
		CurrentStockExchange = stockExchange;

		PlayerStockExchange stockExchg = player.Economy.StockExchange;
		if (stockExchg.AttractionFactors.ContainsKey(CurrentStockExchange)) {
			AttractionFactor = stockExchg.AttractionFactors[CurrentStockExchange].AttractionFactorValue;
		} else {
			AttractionFactor = 0;
		}
	}

	/// <summary>
	/// Handles the days degrade.
	/// </summary>
	/// <returns><c>true</c>, if degrade was handled, <c>false</c> otherwise.</returns>
	public bool HandleDegrade() {
		if (UpgradeLevel > 0) {
			if (DaysToDegrade <= 0) {
				CurrentStockExchange.DegradeMemberAttraction (PlayerMember, true);
				return true;
			} else {
				DaysToDegrade--;
			}
		}
		return false;
	}

	/// <summary>
	/// Calculates the income from the member for the stock exchange owner
	/// </summary>
	/// <returns>The income from member.</returns>
	private int CalculateIncomeFromMember() {
		int incomeFromMember = 0;
		float globalParticipation = GlobalParticipationPercentage;
		float gdpParticipationToMoney = CurrentStockExchange.StockManager.GdpParticipationToMoney;
		int partecipantGDP = PlayerMember.Economy.GDP.ParameterValue;
		// Income is GDP times attraction share times the manager's conversion rate, e.g. 2000 *
		// 0.25 * 0.1 = 50, floored and kept non-negative.
		incomeFromMember = Mathf.FloorToInt(partecipantGDP*globalParticipation*gdpParticipationToMoney);
		incomeFromMember = Mathf.Clamp(incomeFromMember, 0, int.MaxValue);

		// handle no income notification
		bool hasNoPartecipations = incomeFromMember <= 0 && PlayerMember != CurrentStockExchange.Owner;
		if (CurrentStockExchange != null && CurrentStockExchange.Owner != null && CurrentStockExchange.Owner.IsHumanPlayer) {
			// HasExpired works as a latch: the notification is pushed once when income falls to
			// zero and re-armed when income returns, so it is not pushed again every time income
			// is read.
			if (hasNoPartecipations && NoIncomeNotification.HasExpired) {
				NoIncomeNotification.HasExpired = false;
				GlobalManager.Instance.notificationCenter.PushNotification(NoIncomeNotification);
			} else if (!hasNoPartecipations && !NoIncomeNotification.HasExpired) {
				NoIncomeNotification.HasExpired = true;
			}
		}

		return incomeFromMember;
	}

	/// <summary>
	/// Sets the upgrade level.
	/// </summary>
	/// <param name="newValue">New value.</param>
	private void SetUpgradeLevel(int newValue) {
		int clampMax;
		if (CurrentStockExchange != null) {
			clampMax = CurrentStockManager.NumberOfMemberUpgrades;
			DaysToDegrade = CurrentStockManager.DaysToDecreaseMembersUpgrade;
		} else {
			clampMax = newValue;
		}
		upgradeLevel = Mathf.Clamp(newValue, 0, clampMax);
	}

	/// <summary>
	/// Gets the strings representation of the member
	/// </summary>
	public override string ToString () {
		string membersText = string.Empty;
		if (PlayerMember != null) {
			membersText = string.Format("{0} member of {1} stock exchange, attraction {2}",
			                                PlayerMember.Country.interialName,
			                                CurrentStockExchange.Owner.Country.interialName,
			                                AttractionFactor.ToString());
		}
		return membersText;
	}

	/// <summary>
	/// Gets the member attractionFactor modifier.
	/// </summary>
	/// <returns>The attraction factor modifier.</returns>
	public float GetAttractionFactorModifier() {
		float currentModfier = 1;
		if (upgradeLevel > 0) {
			// Each level adds a fixed step to a base of 1, e.g. a step of 0.1 at level 3 gives
			// 1.3.
			currentModfier += CurrentStockManager.AttractionFactorModifierPerMemberUpgrade * upgradeLevel;
		}
		return currentModfier;
	}

	/// <summary>
	/// Checks if member can be upgraded
	/// </summary>
	/// <returns></returns>
	public bool CanBeUpgraded() {
		// The highest level allowed here is NumberOfMemberUpgrades - 1, one below the setter's
		// clamp maximum.
		return upgradeLevel < CurrentStockManager.NumberOfMemberUpgrades - 1;
	}

	/// <summary>
	/// Checks if member can be downgraded
	/// </summary>
	/// <returns></returns>
	public bool CanBeDegraded() {
		return upgradeLevel > 0;
	}
}
