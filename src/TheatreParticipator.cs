/*
 * Models one side of a theatre of war: its player, conflict side, theatre army, current operation,
 * won operations, per-player upkeep shares and riot support. State is saved and restored in two
 * parallel forms: SerializationInfo through GetObjectData and the serialization constructor, and a
 * raw binary stream through SaveObject and LoadObject. Each form writes the same fields with the
 * same conditional parts. Every constructor and LoadObject ends with BlockChanges, which rebuilds
 * the upkeep table from the player's block and replaces the stored player with the block leader.
 * Operation choice runs through CanStart, GetAvailableOperations and GetBestOperationToStart.
 * TheatreRiotSupport copies its settings from TheatreRiotSupportSettings, derives costs from army
 * size, rolls for success and adds units to both the player's army and the theatre army.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class TheatreParticipator : ISerializable 
{
	/* Static */
	private const string PLAYER_ID						= "PLAYER_ID";
	private const string PLAYER_IS_TEMPORARY			= "PLAYER_IS_TEMPORARY";
	private const string IS_RIOT_CONTORLLED_BY_HUMAN	= "IS_RIOT_CONTORLLED_BY_HUMAN";
	private const string CONFLICT_SIDE					= "CONFLICT_SIDE";
	private const string ARMY							= "ARMY";
	private const string OPERATIONS_COUNT				= "OPERATIONS_COUNT";
	/// <summary>
	/// Format pattern for won operations, filled with the index: entry 0 is "OPERATION_0", entry 1
	/// is "OPERATION_1", up to OPERATIONS_COUNT minus one.
	/// </summary>
	private const string OPERATION						= "OPERATION_{0}";
	private const string IS_OPERATION_SET				= "IS_OPERATION_SET";
	private const string CURRENT_OPERATION				= "CURRENT_OPERATION";
	private const string SUPPORT_RIOT_COOLDOWN			= "SUPPORT_RIOT_COOLDOWN";
	/* End of Static */

	[NonSerialized]
	private GlobalPlayer player;
	[NonSerialized]
	private TheatreOfWar warTheatre;
	private TheatreOfWar.ConflictSide conflictSide;
	[NonSerialized]
	private TheatreParticipator opponent;
	[NonSerialized]
	private TheatreArmy theatreArmy;
	[NonSerialized]
	private OperationOfWar currentOperation;
	private bool isRiotControlledByHuman;
	/// <summary>
	/// Written out as operation names and resolved back through WarManager.GetOperation on load, so
	/// only operations the manager still knows survive a round trip.
	/// </summary>
	[NonSerialized]
	private List<Operation> operationsWon = new List<Operation>();
	/*Unkeep cost block*/
	//< player, value of the unkeep >
	public Dictionary<GlobalPlayer, FloatInClass> unkeepCostForPlayers = new Dictionary<GlobalPlayer, FloatInClass>();
	/* end of Unkeep cost block */
	private TheatreRiotSupport riotSupport = new TheatreRiotSupport();
	/// <summary>
	/// Reused buffer returned by GetAvailableOperations; every call clears and refills this same
	/// instance, so a caller holding the list sees it change.
	/// </summary>
	private List<Operation> aviableOperations = new List<Operation> ();

	/// <summary>
	/// Reference wrapper for a float, so UpdateUnitsUnkeepCost can write each new total through
	/// pair.Value while enumerating the dictionary without reassigning entries.
	/// </summary>
	public class FloatInClass {
		public float value;
		public FloatInClass(float startVal) {
			value = startVal;
		}
	}

	/// <summary>
	/// Leaves player, theatre and army unset; CurrentArmy stays null until LoadObject or other code
	/// fills it.
	/// </summary>
	public TheatreParticipator() { }

	/// <summary>
	/// player must not be null, because its temporary flag is read directly. The army is created
	/// with this as owner, and BlockChanges runs last so it sees the player just stored.
	/// </summary>
	public TheatreParticipator(GlobalPlayer player, TheatreOfWar warTheatre) {
		this.player = player;
		this.warTheatre= warTheatre;
		this.IsTemporaryPlayer = player.IsTemporaryPlayer;
		this.theatreArmy = new TheatreArmy(this);
		LoadRiotSupportLocalization();
		BlockChanges();
	}

	/// <summary>
	/// Reads back what GetObjectData wrote. The cooldown and current operation keys are read only
	/// when their flags say they were written. CurrentTheatre and Opponent are not stored and stay
	/// null here, so the IsRiotControlledByHuman setter skips its notification and window steps
	/// during this load.
	/// </summary>
	public TheatreParticipator(SerializationInfo info,  StreamingContext context) {
		this.PlayerId	= info.GetInt32(PLAYER_ID);
		this.IsTemporaryPlayer = info.GetBoolean(PLAYER_IS_TEMPORARY);
		if (!this.IsTemporaryPlayer)
			this.Player	= GlobalManager.Instance.Countries.GetPlayerFromId(this.PlayerId);
		else
			this.Player = GlobalManager.Instance.Countries.GetTemoraryPlayerFromId(this.PlayerId);
		this.IsRiotControlledByHuman= info.GetBoolean(IS_RIOT_CONTORLLED_BY_HUMAN);
		if (this.IsRiotControlledByHuman) {
			this.RiotSupport.CurrentCooldown= info.GetInt32(SUPPORT_RIOT_COOLDOWN);
			LoadRiotSupportLocalization ();
		}
		this.ConflictSide			= (TheatreOfWar.ConflictSide)info.GetValue(CONFLICT_SIDE, typeof(TheatreOfWar.ConflictSide));
		// The army's owner link is not saved, so it is restored right after the army is read.
		this.theatreArmy			= (TheatreArmy)info.GetValue(ARMY, typeof(TheatreArmy));
		this.theatreArmy.ArmyOwner  = this;
		bool operationIsSet			= info.GetBoolean(IS_OPERATION_SET);
		if (operationIsSet)
		{
			this.CurrentOperation		= (OperationOfWar)info.GetValue(CURRENT_OPERATION, typeof(OperationOfWar));
			// The initiator back-link is likewise not saved and must point at this participator
			// again.
			this.CurrentOperation.OperationInitiator = this;
		}
		else
			this.CurrentOperation		= null;
		/* war operation's data block*/
		this.OperationsWon.Clear();
		// Names that WarManager no longer resolves are dropped, so the restored list can be
		// shorter than opersCount.
		int opersCount			= info.GetInt32(OPERATIONS_COUNT);
		WarManager warManager	= GlobalManager.Instance.war;
		for (int i = 0; i < opersCount; i++) {
			string operationId	= info.GetString(string.Format(OPERATION, i.ToString()));
			Operation operation = warManager.GetOperation(operationId);
			if (operation != null)
				this.OperationsWon.Add(operation);
		}//end of for (int i = 0; i < opersCount; i++)
		/* end of war operation's data */
		BlockChanges();
	}

	/// <summary>
	/// A non-human player in a block is represented by the block leader; human players and players
	/// with no block are returned as stored. The setter stores the raw value, although BlockChanges
	/// later swaps it for the leader.
	/// </summary>
	public GlobalPlayer Player {
		get {
			if (player == null)
				return null;
			if (player.MemberOfBlock != null && !player.IsHumanPlayer)
				return player.MemberOfBlock.Leader;
			else
				return player;
		}
		set {
			this.player = value;
		}
	}
	public TheatreOfWar CurrentTheatre {
		get {
			return this.warTheatre;
		}
		set {
			this.warTheatre = value;
		}
	}
	/* required for AI */
	public List<Operation> OperationsWon {
		// Returns the live list, not a copy; both loaders clear and refill it, and CanStart reads
		// it for both sides.
		get {
			return this.operationsWon;
		}
	}

	public TheatreOfWar.ConflictSide ConflictSide {
		get { 
			return conflictSide;
		}
		set {
			conflictSide = value;
		}
	}
	public TheatreParticipator Opponent {
		get {
			return this.opponent;
		}
		set {
			this.opponent= value;
		}
	}
	public TheatreArmy CurrentArmy {
		get {
			return this.theatreArmy;
		}
	}

	public OperationOfWar CurrentOperation {
		get {
			return this.currentOperation;
		}
		set {
			this.currentOperation = value;
		}
	}

	/// <summary>
	/// When the flag actually changes while an operation is running, that operation retreats and is
	/// cleared before the new value is stored. Setting false stops there. Setting true, even when
	/// it is already true, reloads riot localisation, adds a supported-riot notification if a
	/// notification centre and theatre exist, and shows the running theatre window if one is open.
	/// </summary>
	public bool IsRiotControlledByHuman {
		get {
			return this.isRiotControlledByHuman;
		}
		set {
			if (this.CurrentOperation != null && value != this.isRiotControlledByHuman) {
				this.CurrentOperation.OperationRetreat(this, true);
				this.CurrentOperation = null;
			}

			this.isRiotControlledByHuman = value;
			if (!this.isRiotControlledByHuman)
				return;
			LoadRiotSupportLocalization();
			NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;
			if (notificationCenter != null && this.CurrentTheatre != null) {
				notificationCenter.Conditions.WarNotifications.AddSupportedRiotNotification(this.CurrentTheatre.War);
			}

			if (this.CurrentTheatre != null && UnityUiRoot.Instance.RunningTheatreWindow != null) {
				UnityUiRoot.Instance.RunningTheatreWindow.Show(this.CurrentTheatre);
			}
		}
	}

	public TheatreRiotSupport RiotSupport {
		get {
			return this.riotSupport;
		}
	}

	public bool IsTemporaryPlayer { get; set; }

	public int PlayerId { get; set; }

	/// <summary>
	/// Uses the Player getter, so a non-human block member is saved under its leader's ID; -1 and
	/// false are written when there is no player.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context) {
		info.AddValue(TheatreParticipator.PLAYER_ID, (this.Player != null) ? this.Player.ID : -1);
		info.AddValue(TheatreParticipator.PLAYER_IS_TEMPORARY, (this.Player != null) ? this.Player.IsTemporaryPlayer : false);
		info.AddValue(TheatreParticipator.IS_RIOT_CONTORLLED_BY_HUMAN, this.IsRiotControlledByHuman);
		// The cooldown key exists only for human-controlled riots; the constructor reads it under
		// the same condition.
		if (this.IsRiotControlledByHuman) {
			info.AddValue(TheatreParticipator.SUPPORT_RIOT_COOLDOWN, this.RiotSupport.CurrentCooldown);
		}
		info.AddValue(TheatreParticipator.CONFLICT_SIDE, this.ConflictSide);
		info.AddValue(TheatreParticipator.ARMY, this.CurrentArmy);
		bool hasOperation = this.CurrentOperation != null;
		info.AddValue(TheatreParticipator.IS_OPERATION_SET, hasOperation);
		if (hasOperation) {
			info.AddValue(TheatreParticipator.CURRENT_OPERATION, this.CurrentOperation);
		}
		int count = this.OperationsWon.Count;
		info.AddValue(TheatreParticipator.OPERATIONS_COUNT, count);
		for (int i = 0; i < count; i++) {
			// Operations are stored by name only and are looked up again on load.
			info.AddValue(string.Format(TheatreParticipator.OPERATION, i.ToString()), this.OperationsWon[i].name);
		}
	}

	/// <summary>
	/// Must read exactly what SaveObject writes, in the same order: id, temporary flag, riot flag,
	/// cooldown if riot, side as int, army, operation flag, operation if set, won count and names.
	/// Any change here needs the same change in SaveObject.
	/// </summary>
	internal void LoadObject(BinaryReader reader) {
		this.PlayerId = reader.ReadInt32();
		this.IsTemporaryPlayer = reader.ReadBoolean();
		if (!this.IsTemporaryPlayer) {
			this.Player = GlobalManager.Instance.Countries.GetPlayerFromId(this.PlayerId);
		}
		else {
			this.Player = GlobalManager.Instance.Countries.GetTemoraryPlayerFromId(this.PlayerId);
		}
		this.IsRiotControlledByHuman = reader.ReadBoolean();
		if (this.IsRiotControlledByHuman) {
			this.RiotSupport.CurrentCooldown = reader.ReadInt32();
			LoadRiotSupportLocalization();
		}
		this.ConflictSide = (TheatreOfWar.ConflictSide)reader.ReadInt32();
		// A fresh army reads its own section of the stream, then gets its owner link back.
		this.theatreArmy = new TheatreArmy();
		this.theatreArmy.LoadObject(reader);
		this.theatreArmy.ArmyOwner = this;
		bool hasOperation = reader.ReadBoolean();
		if (hasOperation)
		{
			this.CurrentOperation = new OperationOfWar();
			this.CurrentOperation.LoadObject(reader);
			this.CurrentOperation.OperationInitiator = this;
		}
		else
			this.CurrentOperation = null;
		this.OperationsWon.Clear();
		int operationsWonCount = reader.ReadInt32();
		WarManager war = GlobalManager.Instance.war;
		for (int i = 0; i < operationsWonCount; i++) {
			string id = reader.ReadString();
			Operation operation = war.GetOperation(id);
			if (operation != null)
				this.OperationsWon.Add(operation);
		}
		BlockChanges();
	}

	/// <summary>
	/// Write order is the contract LoadObject depends on; the conflict side is cast to int and the
	/// won operations are written as names.
	/// </summary>
	internal void SaveObject(BinaryWriter writer) {
		writer.Write((this.Player != null) ? this.Player.ID : -1);
		writer.Write((this.Player != null) ? this.Player.IsTemporaryPlayer : false);
		writer.Write(this.IsRiotControlledByHuman);
		if (this.IsRiotControlledByHuman) {
			writer.Write(this.RiotSupport.CurrentCooldown);
		}
		writer.Write((int)this.ConflictSide);
		this.CurrentArmy.SaveObject(writer);
		bool hasOperation = this.CurrentOperation != null;
		writer.Write(hasOperation);
		if (hasOperation) {
			this.CurrentOperation.SaveObject(writer);
		}
		int count = this.OperationsWon.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++) {
			writer.Write(this.OperationsWon[i].name);
		}
	}

	/// <summary>
	/// Only runs for human-controlled riots. The global Player pays the costs, not this
	/// participator's player. A failure popup covers cooldown, missing references, too few action
	/// points and a failed roll.
	/// </summary>
	public void SupportRiotArmy() {
		if (!this.IsRiotControlledByHuman) {
			return;
		}
		GlobalManager instance = GlobalManager.Instance;
		GlobalPlayer player = instance.Player;
		WorldDataProvider worldData = instance.WorldData;
		bool success = this.RiotSupport.SupportArmy(player, this.CurrentArmy, worldData, true);
		// After the first successful load this call does nothing, because LoadLocalization loads
		// texts once per support instance.
		this.RiotSupport.LoadLocalization(LanguageManager.Instance);
		string title;
		string text;
		if (success) {
			title = this.RiotSupport.SuccessTitle;
			text = this.RiotSupport.SuccessText;
		}
		else {
			title = this.RiotSupport.FailTitle;
			text = this.RiotSupport.FailText;
		}
		UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, title, text, UiPopupSetupManager.PopupType.empty, true, null, null);
	}
	/// <summary>
	/// These forward to the theatre army and need CurrentArmy to be set; the parameterless
	/// constructor leaves it null.
	/// </summary>
	public void AddUnitsToTheatre(MilitaryUnit unitDefinition, int amount) {
		this.theatreArmy.AddUnits(unitDefinition, amount, false);
	}
	public void RecallUnitFromTheatre(MilitaryUnit unitDefinition, int amount) {
		this.theatreArmy.RecallUnits(unitDefinition, amount);
	}
	public void RecallAllUnitFromTheatre() {
		this.theatreArmy.RecallAllUnits();
	}
	public void AddUnitsToOperation(OperationOfWar operation, TheatreOfWar.ConflictSide side) {
		this.theatreArmy.AddUnitToOperation(operation, side);
	}
	public void ReturnAllUnitsFromOperation(OperationOfWar operation) {
		this.theatreArmy.ReturnAllUnitsFromOperation(operation);
	}
	public void SetupStartUnits() {
		this.theatreArmy.AddStartUnits();
	}
	/// <summary>
	/// With no player nothing changes and the old table entries remain. Otherwise the table gets
	/// one zeroed entry per block member, built from the original player's block before
	/// RecalculatePlayerReferences swaps in the leader. A player listed twice in PlayersInBlock
	/// makes Dictionary.Add throw.
	/// </summary>
	public void BlockChanges() {
		if (player != null) {
			unkeepCostForPlayers.Clear();
			for(int i = 0; i < player.PlayersInBlock.Count; i++) {
				unkeepCostForPlayers.Add(player.PlayersInBlock[i], new FloatInClass(0f));
			}
			this.RecalculatePlayerReferences();
		}
	}
	/// <summary>
	/// Each table player's total is the sum, over unit types, of units they supplied times the
	/// unit's maintain price times the side multiplier, times the block-member multiplier for
	/// non-leaders. For example, 4 units at price 2 with attacker multiplier 1.5 give 12, and a
	/// member multiplier of 0.5 cuts that to 6.
	/// </summary>
	public void UpdateUnitsUnkeepCost() {
		// calculate need for each player
		WarManager manager = GlobalManager.Instance.war;
		foreach(KeyValuePair<GlobalPlayer, FloatInClass> pair in unkeepCostForPlayers) {
			GlobalPlayer key = pair.Key;
			float sumToPlayer = 0f;
			foreach(KeyValuePair<MilitaryUnit, TheatreUnits> unitPair in this.CurrentArmy.ArmyUnits) {
				int unitsTaked = 0;
				TheatreUnits.PlayerForces forces = null;
				// Players with no entry in TakedForces for a unit type add nothing for that type.
				unitPair.Value.TakedForces.TryGetValue(key, out forces);
				if (forces != null) {
					unitsTaked = forces.unitTaked;
				}
				float unitCost = unitsTaked * unitPair.Value.UnitDefinition.maintainPrice;
				if (this.ConflictSide == TheatreOfWar.ConflictSide.Attacker)
					unitCost *= manager.unitMaintanceMoneyAttacker;		//attacker can have a different prices
				else
					unitCost *= manager.unitMaintanceMoneyDeffender;	//deffender can have a different prices
				if (key.MemberOfBlock != null && key.MemberOfBlock.Leader != key)	//block amount limit add
					unitCost *= manager.unitMaintanceBlockMember;
				sumToPlayer += unitCost;
			}//foreach(KeyValuePair<MilitaryUnit, TheatreUnits> unitPair in this.CurrentArmy.ArmyUnits) END
			pair.Value.value = sumToPlayer;
		}//foreach(KeyValuePair<GlobalPlayer, FloatInClass> pair in unkeepCostForPlayers) END
	}
	/// <summary>
	/// Returns the total from the last UpdateUnitsUnkeepCost, or 0 for a player not in the table.
	/// </summary>
	public float GetUnkeepCostForPlayer(GlobalPlayer player) {
		FloatInClass fic = null;
		this.unkeepCostForPlayers.TryGetValue(player, out fic);
		if (fic != null)
			return fic.value;
		return 0f;
	}
	/// <summary>
	/// Needs CurrentTheatre, and Opponent for the destruction checks. Negative progress means
	/// surrender. Final-attack state starts at (int)(operationFinalAttackState ×
	/// ScoreToWinTheatre), so 0.8 × 100 gives 80. Transport counts as available when none is
	/// required, when some is available, or while surrendering.
	/// </summary>
	private bool CanStart(Operation operationToStart) {
		bool canStart = false;
		int progress = this.CurrentTheatre.GetProgressForParticipator(this);
		bool isSurrender = progress < 0;
		bool isFinalAttack = this.CurrentTheatre.GetProgressForParticipator(this) >= (int)(GlobalManager.Instance.war.operationFinalAttackState * TheatreOfWar.ScoreToWinTheatre);
		bool isTransportAvailable = !this.CurrentArmy.IsTransportUnitRequired || this.CurrentArmy.TransportUnitsAvailable() || isSurrender;

		// Static operations pass in every state.
		if (operationToStart.isStaticOperation) {
			canStart = true;
		}
		else if (!isFinalAttack) {
			// A unit destruction needs the opponent to still field at least one of the target
			// unit.
			if (operationToStart.isUnitDestructionOperation) {
				TheatreUnits unit = this.Opponent.CurrentArmy.GetUnits(operationToStart.unitIdToDestroy);
				if (unit == null) {
					return false;
				}
				return isTransportAvailable && unit.UnitsAmount > 0;
			}
			else if (operationToStart.isTransportdestructionOperation) {
				return isTransportAvailable && this.Opponent.CurrentArmy.TransportUnitsAvailable();
			}
			else if (!operationToStart.isFinalOffensiveOperation) {
				if (isSurrender) {
					canStart = this.Opponent.OperationsWon.Contains(operationToStart);
				}
				else {
					canStart = isTransportAvailable && !this.OperationsWon.Contains(operationToStart);

				}
			}
		}
		else if (operationToStart.isFinalOffensiveOperation && isTransportAvailable) {
			canStart = true;
		}
		return canStart;
	}
	/// <summary>
	/// Order follows the global operations list, which matters because GetBestOperationToStart
	/// keeps the earlier operation on ties.
	/// </summary>
	public List<Operation> GetAvailableOperations() {
		this.aviableOperations.Clear();
		List<Operation> ops = GlobalManager.Instance.war.operations;
		for (int i = 0; i < ops.Count; i++) {
			if (this.CanStart(ops[i]))
				this.aviableOperations.Add(ops[i]);
		}
		return this.aviableOperations;
	}
	/// <summary>
	/// Passes a minimal advantage of 0 and discards the advantage.
	/// </summary>
	public Operation GetBestOperationToStart() {
		float temp = 0;
		return GetBestOperationToStart(0f, out temp);
	}
	/// <summary>
	/// With no available operations this returns null and an advantage of 0. Opponent and Player
	/// must be set.
	/// </summary>
	public Operation GetBestOperationToStart(float minimalAdvantage, out float advantage, bool withModifiers=false) {
		advantage = 0f;
		List<Operation> opears	= GetAvailableOperations();
		int availableSize		= opears.Count;
		Operation result		= null; //operation to return
		Operation sto			= null; //static op

		if (availableSize > 0) {
			OperationOfWar curOpOfWar	= this.Opponent.CurrentOperation; //get current op of war
			Operation operationToCheck	= null;
			if (curOpOfWar != null) //gets current advantage
				operationToCheck = curOpOfWar.OperationDefinition;

			/* Getting first operation to check */
			result					= opears[0];
			// The first available operation sets the baseline score; for AI players each score is
			// multiplied by that operation's ProbabilityModifierForAI.
			float operationResult	= this.GetOperationAdvantage(result, operationToCheck, withModifiers);
			/* end of getting first operation to check*/
			/* Applying ai modifier */
			if (!this.Player.IsHumanPlayer)
				operationResult *= result.ProbabilityModifierForAI;
			/* end of applying ai modifier */

			/* skipping block */
			if (result.isStaticOperation) {
				//result is static
				sto							= result;
				result						= null;
				operationResult				= 0f;
			}
			/* end of skipping block */

			for (int i = 1; i < availableSize; i++) { //starts with second
				Operation opToCheck = opears[i];

				/* check static operation block*/
				if (opToCheck.isStaticOperation) {
					if (sto == null) {
						sto		= opToCheck;
					}
					continue;
				}
				/* end of check static operation */

				float curRes	= GetOperationAdvantage(opToCheck, operationToCheck, withModifiers); //calc advantage
				/* Applying ai modifier */
				if (!this.Player.IsHumanPlayer)
					curRes *= opToCheck.ProbabilityModifierForAI;
				/* end of applying ai modifier */
				if (curRes > operationResult) {
					result				= opToCheck;
					operationResult		= curRes;
				}
			}
			// If the best score is below the threshold, the static fallback is returned and
			// advantage is set to float.MaxValue. For example, a threshold of 0.6 against a best
			// score of 0.4 returns the static operation. The fallback is null when no static
			// operation was available.
			if (operationResult < minimalAdvantage) {
				//advantage is less than standart
				result	= sto;
				advantage = float.MaxValue; //set to max that all fine
			}
			else {
				advantage = operationResult;
			}
		} //end of if (availableSize > 0)
		return result;
	}
	/// <summary>
	/// Scores an operation by the forces ratio of this side against the opponent and converts it
	/// with the operation's own advantage percentage.
	/// </summary>
	public float GetOperationAdvantage(Operation operationToCheck, Operation staticOperation, bool withModifiers=false) {
		Pair<int, int> damage	= operationToCheck.CalculateForcesRatio(this, this.Opponent, withModifiers);	//calculate units damage
		return operationToCheck.GetAdvantagePercentage(damage);
	}
	/// <summary>
	/// Only riot players get settings, which are copied from the war manager's global riot settings
	/// before texts are loaded.
	/// </summary>
	public void LoadRiotSupportLocalization() {
		if (player != null && this.player.IsRiotPlayer) {
			this.RiotSupport.CopyValuesFrom(GlobalManager.Instance.war.RiotSupportSettings);
			this.RiotSupport.LoadLocalization(LanguageManager.Instance);
		}
	}

	/// <summary>
	/// After this runs, the field holds the leader for any block member, human or not.
	/// </summary>
	private void RecalculatePlayerReferences() {
		if (player == null || player.MemberOfBlock == null)
			return;
		GlobalPlayer leader = player.MemberOfBlock.Leader;
		if (player != leader) {
			player = leader;
		}
	}
}
/// <summary>
/// Runtime riot-support state on top of the copied settings: a cooldown counted down by Tick and
/// costs recomputed from the current army size.
/// </summary>
public class TheatreRiotSupport : TheatreRiotSupportSettings {
	public TheatreRiotSupport() : base() {
	}
	public int EstimatedUnitsAmount { get; private set; }
	public int CurrentAPCost { get; private set;  }
	public int CurrentMoneyCost { get; private set; }
	public int CurrentCooldown { get; set; }
	public string SuccessTitle { get; private set; }
	public string SuccessText { get; private set; }
	public string FailTitle { get; private set; }
	public string FailText { get; private set; }
	private bool IsLocalizationLoaded { get; set; }

	/// <summary>
	/// Counts the cooldown down to 0 and no further. With a 30-tick cooldown, support is refused
	/// for the next 30 Tick calls.
	/// </summary>
	public void Tick(int currentArmySize) {
		if (this.CurrentCooldown > 0)
			this.CurrentCooldown--;
		this.CalculateCurrentCost(currentArmySize);
	}

	/// <summary>
	/// The cooldown starts before the roll, so a failed roll still blocks support until the
	/// cooldown runs out. Costs and unit count come from the last CalculateCurrentCost call; before
	/// any Tick they are all 0, so support succeeds without adding units.
	/// </summary>
	public bool SupportArmy(GlobalPlayer player, TheatreArmy armyToSupport, WorldDataProvider worldData, bool ignoreArmyLimits) {
		// Check if it can be supported
		if (!this.CheckReferences(player, armyToSupport, worldData) || !this.CanPlayerAfford(player)) {
			return false;
		}
		this.CurrentCooldown	= this.SupportCooldown;
		// Supporting
		bool success			= this.CheckSuccess();
		if (!success)
			return false;
		// Substract money and AP
		player.ActionPoints.ParameterValue	-= this.CurrentAPCost;
		player.Economy.Money.ParameterValue	-= this.CurrentMoneyCost;
		// Add Units
		Army playerTargetArmy	= armyToSupport.ArmyOwner.Player.Army;
		this.AddUnitsToArmy(playerTargetArmy, armyToSupport, worldData, ignoreArmyLimits);
		return true;
	}

	/// <summary>
	/// Compares action points only against CurrentAPCost.
	/// </summary>
	public bool CanPlayerAfford(GlobalPlayer player) {
		if (player == null)
			return false;
		int playerAP	= player.ActionPoints.ParameterValue;
		return playerAP >= this.CurrentAPCost;
	}

	/// <summary>
	/// Loads once per instance; a null manager leaves the flag false so a later call retries. Each
	/// literal backslash-n pair in a text becomes a real line break.
	/// </summary>
	public void LoadLocalization(LanguageManager languageManager) { 
		if (languageManager != null && !this.IsLocalizationLoaded) {
			string newLineMask = "\\n";
			string newLineReal = "\n";
			this.SuccessTitle	= languageManager.GetValue(this.SuccessPopupTitleKey).Replace(newLineMask, newLineReal);
			this.SuccessText	= languageManager.GetValue(this.SuccessPopupTextKey).Replace(newLineMask, newLineReal);
			this.FailTitle		= languageManager.GetValue(this.FailPopupTitleKey).Replace(newLineMask, newLineReal);
			this.FailText		= languageManager.GetValue(this.FailPopupTextKey).Replace(newLineMask, newLineReal);
			this.IsLocalizationLoaded = true;
		}
	}

	/// <summary>
	/// Example: army size 50 and percentage 0.3 give 15 estimated units, so 150 AP and 1500 money
	/// with the default per-unit prices. When either value is zero or less, both costs become zero
	/// and EstimatedUnitsAmount becomes zero as well.
	/// </summary>
	public void CalculateCurrentCost(int currentArmySize) {
		if (currentArmySize <= 0 || this.MaxArmyLimitToUnitsPercentage <= 0) {
			this.EstimatedUnitsAmount	= 0;
			this.CurrentAPCost		= 0;
			this.CurrentMoneyCost	= 0;
			return;
		}
		// Mathf.RoundToInt rounds halves to the even neighbour, so an army of 5 at 0.5 gives 2
		// units, not 3.
		this.EstimatedUnitsAmount	= Mathf.RoundToInt(currentArmySize * this.MaxArmyLimitToUnitsPercentage);
		this.CurrentAPCost			= this.EstimatedUnitsAmount * this.ActionPointsPerUnit;
		this.CurrentMoneyCost		= this.EstimatedUnitsAmount * this.MoneyPerUnit;
	}

	/// <summary>
	/// Limits are overridden only for the loop and the earlier setting is restored after it. Each
	/// unit type gets round(EstimatedUnitsAmount × its percentage), for example 15 × 0.2 = 3.
	/// Adding the same amount to the player's army and the theatre army keeps them matched. The
	/// percentages are not required to sum to 1.
	/// </summary>
	private void AddUnitsToArmy(Army playerArmy, TheatreArmy theatreArmy, WorldDataProvider worldData, bool ignoreArmyLimits) {
		if (playerArmy == null || worldData == null)
			return;
		PlayerArmyPower playerPower = playerArmy.ArmyPower;
		bool oldOption = playerPower.IgnoreLimits;
		playerPower.SetIgnoreLimits(ignoreArmyLimits);
		for (int i = 0; i < this.UnitSettings.Count; i++) {
			TheatreRiotSupportUnitSettings unitData = this.UnitSettings[i];
			int amountToAdd = Mathf.RoundToInt(this.EstimatedUnitsAmount * unitData.UnitPercentage);
			if (amountToAdd <= 0) {
				continue;
			}
			MilitaryUnit unit = worldData.GetUnit(unitData.UnitId);
			if (unit == null) {
				// An unknown unit ID is logged and skipped; the other unit types are still added.
				Debug.LogWarningFormat("[Support Rioters] Military Unit with id \"{0}\" not found", unitData.UnitId);
				continue;
			}
			playerArmy.AddUnit(unit, amountToAdd);
			theatreArmy.AddUnits(unit, amountToAdd, true);
		}//  for (int i = 0; i < this.UnitSettings.Count; i++)
		playerPower.SetIgnoreLimits(oldOption);
	}
	
	private bool CheckSuccess() {
		// The float Range includes both ends, so a probability of 1 always succeeds.
		float curProb	= UnityEngine.Random.Range(0f, 1f);
		return curProb <= this.SuccessProbability;
	}
	
	private bool CheckReferences(GlobalPlayer player, TheatreArmy armyToSupport, WorldDataProvider worldData) { 
		// A running cooldown is treated like a missing reference and makes SupportArmy fail.
		if (player == null || armyToSupport == null || worldData == null || this.CurrentCooldown > 0)
			return false;
		return true;
	}
}
/// <summary>
/// Inspector-edited riot-support settings with their default values; the private setters mean only
/// CopyValuesFrom changes them in code.
/// </summary>
[Serializable]
public class TheatreRiotSupportSettings {
	[Header("Action settings")]
	[SerializeField]
	[Tooltip("How often player can click button to support rioters")]
	private int supportCooldown						= 30;
	[SerializeField]
	[Range(0f, 1f)]
	[Tooltip("Probability of success. Value will not be displayed if set to 1")]
	private float successProbability					= 0.5f;
	[SerializeField]
	private float maxArmyLimitToUnitsPercentage			= 0.3f;
	[Header("Costs settings")]
	[SerializeField]
	private int actionPointsPerUnit						= 10;
	[SerializeField]
	private int moneyPerUnit							= 100;
	[Header("Unit Percentage Settings")]
	[SerializeField]
	private List<TheatreRiotSupportUnitSettings> unitSettings = new List<TheatreRiotSupportUnitSettings>();
	[Header("Popup settings")]
	[SerializeField]
	private string successPopupTitleKey					= string.Empty;
	[SerializeField]
	private string successPopupTextKey					= string.Empty;
	[SerializeField]
	[Space]
	private string failPopupTitleKey					= string.Empty;
	[SerializeField]
	private string failPopupTextKey						= string.Empty;

	public int SupportCooldown {
		get {
			return this.supportCooldown;
		}
		private set {
			this.supportCooldown = value;
		}
	}

	public float SuccessProbability {
		get {
			return this.successProbability;
		}
		private set {
			this.successProbability = value;
		}
	}

	public string SuccessPopupTitleKey {
		get {
			return this.successPopupTitleKey;
		}
		private set {
			this.successPopupTitleKey = value;
		}
	}

	public string SuccessPopupTextKey {
		get {
			return this.successPopupTextKey;
		}
		private set {
			this.successPopupTextKey = value;
		}
	}

	public string FailPopupTitleKey {
		get {
			return this.failPopupTitleKey;
		}
		private set {
			this.failPopupTitleKey = value;
		}
	}

	public string FailPopupTextKey {
		get {
			return this.failPopupTextKey;
		}
		private set {
			this.failPopupTextKey = value;
		}
	}

	public int ActionPointsPerUnit {
		get {
			return this.actionPointsPerUnit;
		}
		private set {
			this.actionPointsPerUnit	= value;
		}
	}

	public int MoneyPerUnit {
		get {
			return this.moneyPerUnit;
		}
		private set {
			this.moneyPerUnit	= value;
		}
	}

	public float MaxArmyLimitToUnitsPercentage {
		get {
			return this.maxArmyLimitToUnitsPercentage;
		}
		private set {
			this.maxArmyLimitToUnitsPercentage	= value;
		}
	}
	public List<TheatreRiotSupportUnitSettings> UnitSettings
	{ 
		get { return this.unitSettings; } 
		private set { this.unitSettings = value; } 
	}

	/// <summary>
	/// Copies every setting from source, which must not be null. Unit settings are copied entry by
	/// entry into new objects, so later edits here do not touch the source list.
	/// </summary>
	public void CopyValuesFrom(TheatreRiotSupportSettings source) {
		this.SupportCooldown				= source.SupportCooldown;
		this.SuccessProbability				= source.SuccessProbability;
		this.SuccessPopupTitleKey			= source.SuccessPopupTitleKey;
		this.SuccessPopupTextKey			= source.SuccessPopupTextKey;
		this.FailPopupTitleKey				= source.FailPopupTitleKey;
		this.failPopupTextKey				= source.FailPopupTextKey;
		this.ActionPointsPerUnit			= source.ActionPointsPerUnit;
		this.MoneyPerUnit					= source.MoneyPerUnit;
		this.MaxArmyLimitToUnitsPercentage	= source.MaxArmyLimitToUnitsPercentage;
		this.UnitSettings.Clear();
		List<TheatreRiotSupportUnitSettings> unitSettings = source.unitSettings;
		for (int i = 0; i < unitSettings.Count; i++) {
			this.UnitSettings.Add(new TheatreRiotSupportUnitSettings(unitSettings[i]));
		}
	}
}
/// <summary>
/// One unit type's share of the estimated riot-support units.
/// </summary>
[Serializable]
public class TheatreRiotSupportUnitSettings {
	[SerializeField]
	private string unitId							= string.Empty;
	[SerializeField]
	[Range(0f, 1f)]
	private float unitPercentage					= 0.1f;
	
	
	public TheatreRiotSupportUnitSettings() { }
	public TheatreRiotSupportUnitSettings(TheatreRiotSupportUnitSettings source) {
		this.unitId			= source.UnitId;
		this.unitPercentage = source.UnitPercentage;
	}
	public string UnitId {
		get {
			return this.unitId;
		}
	}
	/// <summary>
	/// Negative percentages read as 0, so such entries add no units; the upper bound is enforced
	/// only by the inspector Range attribute.
	/// </summary>
	public float UnitPercentage {
		get {
			if (this.unitPercentage <= 0f) {
				return 0f;
			}
			return this.unitPercentage;
		}
	}
}
