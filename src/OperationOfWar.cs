/*
 * Runs one wartime operation in a theatre of war. The constructor schedules its start after a
 * preparation delay and commits the initiator's units. UpdateOperation, called once per game day,
 * starts the operation when ready, then advances the Fight and ends it by progress or by one side
 * running out of units. WinOperation and OperationRetreat apply the outcome, release units through
 * StopOperation and show a popup to the human player. State can be saved either by ISerializable
 * or by BinaryWriter; after loading, the caller must set OperationInitiator and CurrentTheatre
 * before calling LoadReferences, because neither is stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;

[Serializable()]
public class OperationOfWar : ISerializable
{
	//serialization constant
	const string OPERATION_ID = "OPERATION_ID";
	const string FIGHT = "FIGHT";
	const string STATE = "STATE";
	const string STATE_CHANGE = "STATE_CHANGE";
	const string WAS_STARTED = "WAS_STARTED";
	const string OPERATION_SIDE = "OPERATION_SIDE";
	const string PROVINCE_ID = "PROVINCE_ID";
	const string DAYS_TO_CHANGE_PROVINCE = "DAYS_TO_CHANGE_PROVINCE";
	const string DAYS_IN_PROVINCE = "DAYS_IN_PROVINCE";
	const string IS_FIGHT_AVAILABLE = "IS_FIGHT_AVAILABLE";
	const string DAY_WHEN_READY = "DAY_WHEN_READY";

	[NonSerialized()]
	private Fight currentFight;
	[NonSerialized()]
	private Operation operationDefinition;
	/// <summary>
	/// Progress copied from the fight each update; the operation ends at WinState (100) or at -100.
	/// </summary>
	private float state;
	private float stateChange;
	private bool wasStarted;
	private TheatreOfWar.ConflictSide operationSide;
	[NonSerialized()]
	private TheatreParticipator operationWinner;
	private int dayWhenBeReady;
	[NonSerialized()]
	private TheatreOfWar theatre;
	private PlayerProvince operatingProvince;
	[NonSerialized()]
	private TheatreParticipator operationInitiator;
	private TheatreParticipator operationOponent;
	/// <summary>
	/// Days the current operating province lasts before CheckToChangeOperatingProvince picks a new
	/// one; daysInProvince counts up towards it.
	/// </summary>
	private int daysToChangeProvince;
	private int daysInProvince;

	/// <summary>
	/// Invoked both when the operation starts and when it stops, so subscribers are notified twice
	/// over its life.
	/// </summary>
	private Action onOperationEnd;

	private const float WinState = 100f;

	public OperationOfWar(Operation theatreOperation, TheatreOfWar warTheatre, TheatreParticipator initiator)
	{
		operationInitiator = initiator;
		operationOponent = operationInitiator.Opponent;
		operationDefinition = theatreOperation;
		theatre = warTheatre;
		operationSide = operationInitiator.ConflictSide;

		int currDay = GlobalManager.Instance.timer.GetCurentTime();
		// For example, on day 40 with a timeToRun of 5, the operation becomes ready on day 45.
		dayWhenBeReady = currDay + operationDefinition.timeToRun;
		wasStarted = false;

		operationInitiator.AddUnitsToOperation(this, TheatreOfWar.ConflictSide.Attacker);
		// Both counters are still 0 here, so the increment makes daysInProvince exceed
		// daysToChangeProvince and a province is chosen at once.
		CheckToChangeOperatingProvince();
	}

	public Fight CurrentFight
	{
		get { return currentFight; }
		private set { currentFight = value; }
	}

	public Operation OperationDefinition
	{
		get { return operationDefinition; }
	}

	public float State
	{
		get { return state; }
		set { state = value; }
	}

	public float StateChange
	{
		get { return stateChange; }
		set { stateChange = value; }
	}

	public bool WasStarted
	{
		get { return wasStarted; }
	}

	public bool Finished
	{
		// A retreat stops the operation without setting a winner, so Finished stays false in that
		// case.
		get { return OperationWinner != null; }
	}

	public TheatreOfWar.ConflictSide OperationSide
	{
		get { return operationSide; }
	}

	public TheatreParticipator OperationWinner
	{
		get { return operationWinner; }
		private set { operationWinner = value; }
	}

	public TheatreParticipator AttackerSide
	{
		// The left-side player of the theatre always counts as attacker and the right-side player
		// as defender, whichever side started this operation.
		get { return theatre.LeftSidePlayer; }
	}

	public TheatreParticipator DefenderSide
	{
		get { return theatre.RightSidePlayer; }
	}

	public int DayWhenBeReady
	{
		get { return dayWhenBeReady; }
	}

	public TheatreOfWar CurrentTheatre
	{
		get { return theatre; }
		set { theatre = value; }
	}

	public PlayerProvince OperatingProvince
	{
		get { return operatingProvince; }
	}

	public TheatreParticipator OperationInitiator
	{
		get { return operationInitiator; }
		set { operationInitiator = value; }
	}

	public TheatreParticipator OperationOponent
	{
		get { return operationOponent; }
	}

	public Action OnOperationEnd { get{ return onOperationEnd; } set{ onOperationEnd = value; } }


	private UiRunningTheatreView WarTheatreWindow
	{
		get { return UnityUiRoot.Instance.RunningTheatreWindow; }
	}

	public OperationOfWar()
	{
		//should be empty serializable format
	}

	/// <summary>
	/// Reads the keys written by GetObjectData. The initiator, opponent and theatre are not
	/// restored here; LoadReferences and the property setters fill them in afterwards.
	/// </summary>
	public OperationOfWar(SerializationInfo info, StreamingContext context)
	{
		string operationId = info.GetString(OPERATION_ID);
		operationDefinition = GlobalManager.Instance.war.GetOperation(operationId);

		wasStarted = info.GetBoolean(WAS_STARTED);
		bool fightAvailable = info.GetBoolean(IS_FIGHT_AVAILABLE);
		if (fightAvailable)
		{
			CurrentFight = (Fight)info.GetValue(FIGHT, typeof(Fight));
			// The loaded fight is pointed back at this operation, since that link is not part of
			// the saved data.
			CurrentFight.CurrentOperation = this;
		}
		State = info.GetSingle(STATE);
		StateChange = info.GetSingle(STATE_CHANGE);
		operationSide = (TheatreOfWar.ConflictSide)info.GetValue(OPERATION_SIDE, typeof(TheatreOfWar.ConflictSide));

		string provinceId = info.GetString(PROVINCE_ID);
		operatingProvince = GlobalManager.Instance.Countries.GetPlayerProvinceById(provinceId);
		daysToChangeProvince = info.GetInt32(DAYS_TO_CHANGE_PROVINCE);
		daysInProvince = info.GetInt32(DAYS_IN_PROVINCE);
		dayWhenBeReady = info.GetInt32(DAY_WHEN_READY);
	}

	internal void LoadObject(BinaryReader reader)
	{
		// Reads fields in exactly the order SaveObject writes them; changing either method's order
		// alone breaks existing binary saves.
		string operationId = reader.ReadString();
		operationDefinition = GlobalManager.Instance.war.GetOperation(operationId);
		
		bool fightAvailable = reader.ReadBoolean();
		if (fightAvailable)
		{
			CurrentFight = new Fight();
			CurrentFight.LoadObject(reader);
			CurrentFight.CurrentOperation = this;
		}
		State = reader.ReadSingle();
		StateChange = reader.ReadSingle();
		wasStarted = reader.ReadBoolean();
		// The side is stored as its int value, so reordering the ConflictSide enum changes the
		// meaning of saved data.
		operationSide = (TheatreOfWar.ConflictSide)reader.ReadInt32();
		
		string provinceId = reader.ReadString();
		operatingProvince = GlobalManager.Instance.Countries.GetPlayerProvinceById(provinceId);
		daysToChangeProvince = reader.ReadInt32();
		daysInProvince = reader.ReadInt32();
		dayWhenBeReady = reader.ReadInt32();
	}

	public void LoadReferences()
	{
		if (CurrentFight != null)
		{
			CurrentFight.LoadUnits();
		}
		// Needs operationInitiator to be assigned first, because the opponent is derived from it
		// and is not saved.
		operationOponent = operationInitiator.Opponent;
	}

	public bool IsTheatreLeftPlayrStartOperation()
	{
		return operationInitiator == CurrentTheatre.LeftSidePlayer;
	}

	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue(OPERATION_ID, OperationDefinition.name);
		bool fightAvailable = CurrentFight != null;
		info.AddValue(IS_FIGHT_AVAILABLE, fightAvailable);
		if (fightAvailable)
		{
			info.AddValue(FIGHT, CurrentFight);
		}
		info.AddValue(STATE, State);
		info.AddValue(STATE_CHANGE, StateChange);
		info.AddValue(WAS_STARTED, wasStarted);
		info.AddValue(OPERATION_SIDE, OperationSide);
		// A null province is written as an empty id, and loading looks that id up as it is.
		info.AddValue(PROVINCE_ID, OperatingProvince != null ? OperatingProvince.Prov.id : string.Empty);
		info.AddValue(DAYS_TO_CHANGE_PROVINCE, daysToChangeProvince);
		info.AddValue(DAYS_IN_PROVINCE, daysInProvince);
		info.AddValue(DAY_WHEN_READY, dayWhenBeReady);
	}

	internal void SaveObject(BinaryWriter writer)
	{
		writer.Write(OperationDefinition.name);
		bool fightAvailable = CurrentFight != null;
		writer.Write(fightAvailable);
		if (fightAvailable)
		{
			CurrentFight.SaveObject(writer);
		}
		writer.Write(State);
		writer.Write(StateChange);
		writer.Write(wasStarted);
		writer.Write((int)OperationSide);
		writer.Write(OperatingProvince != null ? OperatingProvince.Prov.id : string.Empty);
		writer.Write(daysToChangeProvince);
		writer.Write(daysInProvince);
		writer.Write(dayWhenBeReady);
	}

	public void UpdateOperation()
	{
		int curDay = GlobalManager.Instance.timer.GetCurentTime();
		if (!wasStarted)
		{
			// During preparation the initiator keeps committing units every day until the ready
			// day; on that day StartOperation runs instead.
			if (curDay >= dayWhenBeReady)
			{
				StartOperation();
			}
			else
			{
				operationInitiator.AddUnitsToOperation(this, TheatreOfWar.ConflictSide.Attacker);
			}
		}
		else if (!operationDefinition.isStaticOperation)
		{
			// Static operations keep their province once started, while others may move to a new
			// province each day.
			CheckToChangeOperatingProvince();
		}

		if (CurrentFight != null && !Finished)
		{
			CurrentFight.FightUpdate();
			RefreshUnitInTheatre();
			// Order matters: the fight advances first, both sides recommit units, then State is
			// refreshed so the win checks below read this day's progress.
			UpdateOperationProgress();

			if (!CheckWinnerByState())
			{
				// The unit check is skipped when the state check has already ended the operation,
				// so the outcome is never applied twice.
				CheckWinnerByUnits();
			}
		}
	}

	public float GetInplementationState()
	{
		if (!wasStarted)
		{
			int currTime = GlobalManager.Instance.timer.GetCurentTime();
			// Fraction of preparation done. For example, with timeToRun 10, ready day 20 and
			// current day 14: (20-14)/10 = 0.6, so 0.4 is returned.
			float tmpPercent = (float)(dayWhenBeReady - currTime) / OperationDefinition.timeToRun;
			return 1f - tmpPercent;
		}
		return 1f;
	}

	public void OperationRetreat(TheatreParticipator loser, bool winByRetreat)
	{
		// Units are returned and the theatre is notified before the popup, and the loser's
		// opponent is shown as the winner; no winner is recorded.
		StopOperation();
		CurrentTheatre.UpdateTheatreProgress();
		ProUberPopupWindowForAwesomeWinnerOfThatAmazingFight(loser.Opponent, loser, winByRetreat);
	}

	public void StopOperation()
	{
		CurrentTheatre.LeftSidePlayer.ReturnAllUnitsFromOperation(this);
		CurrentTheatre.RightSidePlayer.ReturnAllUnitsFromOperation(this);

		if (OperationDefinition.isStaticOperation)
		{
			List<Operation.NeededForce> attackForces = OperationDefinition.neededAttackForces;
			for (int i = 0; i < attackForces.Count; i++)
			{
				// Undoes the AttackFromDeffensiveOperation bonus that StartOperation applied for
				// each entry of the attack-force list.
				MilitaryUnit tmpUnit = GlobalManager.Instance.WorldData.GetUnit(attackForces[i].unitID);
				// The bonus is cleared on the initiator's army, where StartOperation set it.
				TheatreUnits tmpTheatreUnit =  OperationInitiator.CurrentArmy.GetUnits(tmpUnit);
				tmpTheatreUnit.AttackFromDeffensiveOperation = 0;
			}
		}

		theatre.StopOperation(this);
		if (onOperationEnd != null)
		{
			onOperationEnd();
		}
	}

	/// <summary>
	/// Compares the participator's committed strength with the opponent's, using the attack or
	/// defence requirement lists depending on asAttacker. For example, powers 1.5 and 0.5 give 3;
	/// with an opponent power of 0 the raw participator power is returned, and the result is never
	/// negative.
	/// </summary>
	public float GetForcesRatioInOperation(TheatreParticipator participator, bool asAttacker, bool withModifiers = false)
	{
		List<OperationUnits> participatorUnits = participator.CurrentArmy.GetOperationUnits(this);
		List<OperationUnits> opponentUnits = participator.Opponent.CurrentArmy.GetOperationUnits(this);

		List<Operation.NeededForce> participatorRequeredForces = null;
		List<Operation.NeededForce> opponentRequeredForces = null;
		if (asAttacker)
		{
			participatorRequeredForces = OperationDefinition.neededAttackForces;
			opponentRequeredForces = OperationDefinition.neededDefenceForces;
		}
		else
		{
			participatorRequeredForces = OperationDefinition.neededDefenceForces;
			opponentRequeredForces = OperationDefinition.neededAttackForces;
		}
		float participatorPower, opponentPower;

		if (withModifiers)
		{
			participatorPower = GetUnitsPowerWithModifiers(participator, participatorUnits,participatorRequeredForces);
			opponentPower = GetUnitsPowerWithModifiers(participator.Opponent, opponentUnits,opponentRequeredForces);
		}
		else
		{
			participatorPower = GetUnitsPower(participatorUnits, participatorRequeredForces);
			opponentPower = GetUnitsPower(opponentUnits, opponentRequeredForces);
		}

		float rate;
		if (opponentPower != 0f)
		{
			rate = participatorPower / opponentPower;
		}
		else
		{
			rate = participatorPower;
		}
		rate = Mathf.Max(0f, rate);
		return rate;
	}

	/// <summary>
	/// Returns committed units as a share of required units, each weighted by its modifier, where a
	/// modifier of 0 counts as 1. For example, a requirement of 10 units with modifier 2, with 5
	/// units committed, gives 10 / 20 = 0.5.
	/// </summary>
	private float GetUnitsPower(List<OperationUnits> operationUnits, List<Operation.NeededForce> requiredForces)
	{
		float rate = 0f;
		//get needed units amount
		float curUnits = 0f;
		float neededUnits = 0f;

		for (int i = 0; i < requiredForces.Count; i++)
		{
			OperationUnits unit = operationUnits.Find(delegate(OperationUnits operationUnit) {
				return operationUnit.TheatreUnits.UnitDefinition.id == requiredForces[i].unitID;
			});
			int modifier = requiredForces[i].modifier != 0 ? requiredForces[i].modifier : 1;

			neededUnits += requiredForces[i].number * modifier;
			if (unit != null)
			{
				curUnits += unit.UnitsAmount * modifier;
			}
		}
		rate = curUnits/neededUnits;
		return rate;
	}

	/// <summary>
	/// Sums (available + committed) * (1 + force modifier + army TotalAttackMod) over the required
	/// unit types. For example, 4 available and 6 committed with modifier 1 and attack mod 0.5 give
	/// 10 + 10 * 1.5 = 25. Types that are not committed, or that are missing from the player's
	/// army, add nothing.
	/// </summary>
	private float GetUnitsPowerWithModifiers(TheatreParticipator owner, List<OperationUnits> operationUnits, List<Operation.NeededForce> requiredForces)
	{
		float rate = 0f;
		float unitDefaultDamage = GlobalManager.Instance.war.defaultUnitDamage;
		//get needed units amount
		if (owner == null)
		{
			return rate;
		}

		Army currArmy = owner.Player.Army;
		TheatreArmy currTheatreArmy = owner.CurrentArmy;
		for (int i = 0; i < requiredForces.Count; i++)
		{
			OperationUnits unit = null;
			for (int j = 0; j < operationUnits.Count; j++)
			{
				if (operationUnits[j].TheatreUnits.UnitDefinition.id == requiredForces[i].unitID)
				{
					unit = operationUnits[j];
					break;
				}
			}
			if (unit == null) continue;

			MilitaryUnit unitDefinition = unit.TheatreUnits.UnitDefinition;
			ArmyUnit armyUnit = currArmy.GetUnit(unitDefinition);
			if (armyUnit == null) continue;

			TheatreUnits theatreUnits = unit.TheatreUnits;
			float tmpMod = requiredForces[i].modifier + armyUnit.TotalAttackMod;
			float tmpPow = theatreUnits.AvailableUnits + unit.UnitsAmount;
			tmpPow = tmpPow + (tmpPow * tmpMod);
			rate += tmpPow;
		}
		return rate;
	}

	private void StartOperation()
	{
		// Only non-static operations get a Fight; a static one instead gives the initiator's units
		// the attack-force modifiers as a bonus, which StopOperation later clears.
		if (!OperationDefinition.isStaticOperation)
		{
			currentFight = new Fight(this);
		}
		else
		{
			bool attacker = operationInitiator == AttackerSide;
			List<Operation.NeededForce> forcesForSide = OperationDefinition.neededAttackForces;

			for (int i = 0; i < forcesForSide.Count; i++)
			{
				MilitaryUnit neededUnit = GlobalManager.Instance.WorldData.GetUnit(forcesForSide[i].unitID);
				TheatreUnits theatreUnits = operationInitiator.CurrentArmy.GetUnits(neededUnit);
				theatreUnits.AttackFromDeffensiveOperation = forcesForSide[i].modifier;
			}
		}

		wasStarted = true;
		if (onOperationEnd != null)
		{
			onOperationEnd();
		}
	}

	private void CheckToChangeOperatingProvince()
	{
		// Counts a day in the current province and picks a new one only once the count exceeds the
		// drawn duration.
		daysInProvince++;
		if (daysInProvince > daysToChangeProvince)
		{
			bool operationFocus = true;
			// Positive theatre progress makes the operation pick a right-side province, negative
			// progress a left-side one, and zero picks either side with equal chance.
			if (CurrentTheatre.Progress > 0)
			{
				operationFocus = false;
			}
			else if (CurrentTheatre.Progress == 0)
			{
				operationFocus = UnityEngine.Random.value > 0.5f;
			}

			List<PlayerProvince> provinceList = null;
			if (operationFocus)
			{
				provinceList = CurrentTheatre.LeftSidePlayer.Player.Provinces;
			}
			else
			{
				provinceList = CurrentTheatre.RightSidePlayer.Player.Provinces;
			}

			War currWar = CurrentTheatre.War;
			if (currWar.IsTerrorWar || currWar.IsInternalWar)
			{
				// In terror or internal wars a province of the temporary player's side is chosen,
				// but the pick below replaces it whenever the chosen side has provinces.
				GlobalPlayer player = CurrentTheatre.LeftSidePlayer.IsTemporaryPlayer ? CurrentTheatre.LeftSidePlayer.Player : CurrentTheatre.RightSidePlayer.Player;
				List<PlayerProvince> tmpProvs = player.Provinces;
				if (tmpProvs != null && tmpProvs.Count > 0)
				{
					operatingProvince = tmpProvs[UnityEngine.Random.Range(0, tmpProvs.Count)];
				}
			}
			int index = UnityEngine.Random.Range(0, provinceList.Count);
			// Random.Range with integer bounds excludes the upper bound, so the index is always
			// valid unless the list is empty; then it returns 0 and the previous province is kept.
			if (index < provinceList.Count)
			{
				operatingProvince = provinceList[index];
			}
			operatingProvince.SetRandomPorvinceTerrain();

			// The integer Random.Range never returns the maximum, so durations run from min to max
			// - 1 days.
			daysToChangeProvince = UnityEngine.Random.Range(GlobalManager.Instance.war.changeProvinceMinDuration, GlobalManager.Instance.war.changeProvinceMaxDuration);
			daysInProvince = 0;
		}
	}

	private void UpdateOperationProgress()
	{
		if (CurrentFight != null)
		{
			State = CurrentFight.FightProgress;
			StateChange = CurrentFight.FightProgressChange;
		}
		else
        {
            State = 0;
            StateChange = 0;
		}
	}

	private void RefreshUnitInTheatre()
	{
		// The initiator always commits units as attacker and its opponent as defender, matching
		// the lists used by GetForcesRatioInOperation.
		OperationInitiator.AddUnitsToOperation(this, TheatreOfWar.ConflictSide.Attacker);
		OperationInitiator.Opponent.AddUnitsToOperation(this, TheatreOfWar.ConflictSide.Defender);
	}

	private bool CheckWinnerByState()
	{
		bool result = false;
		bool opertationAttacker = CurrentTheatre.LeftSidePlayer == OperationInitiator;
		// Progress at or above 100 is a win for the initiator; at or below -100 the initiator
		// retreats and its opponent is shown as the winner.
		if (State >= WinState)
		{
			WinOperation(OperationInitiator);
			result = true;
		}
		else if (State <= (-WinState))
		{
			OperationRetreat(OperationInitiator, false);
			result = true;
		}
		return result;
	}

	private void CheckWinnerByUnits()
	{
		List<OperationUnits> initiatorOperationUnits = OperationInitiator.CurrentArmy.GetOperationUnits(this);
		List<OperationUnits> opponentOperationUnits = OperationInitiator.Opponent.CurrentArmy.GetOperationUnits(this);

		int initiatorUnits = CountUnits(initiatorOperationUnits);
		int opponentUnits = CountUnits(opponentOperationUnits);

		// The product is zero as soon as either side has no units. For example, 3 against 0 makes
		// the initiator win, while 0 against 0 gives the win to the opponent.
		if (initiatorUnits * opponentUnits == 0)
		{
			if (initiatorUnits > 0)
			{
				WinOperation(OperationInitiator);
			}
			else
			{
				WinOperation(OperationInitiator.Opponent);
			}
		}
	}

	private int CountUnits(List<OperationUnits>unitsList)
	{
		int sum = 0;
		for (int i = 0; i < unitsList.Count; i++)
		{
			sum += unitsList[i].UnitsAmount;
		}
		return sum;
	}

	private void HandleUnitDestructionOperation(TheatreParticipator loser)
	{
		if (OperationDefinition.isUnitDestructionOperation && loser != null)
		{
			TheatreUnits unitsToDestroy = loser.CurrentArmy.GetUnits(OperationDefinition.unitIdToDestroy);
			if (unitsToDestroy != null)
			{
				// Kills one unit of the target type; the flag passed is whether none of that type
				// remain available.
				unitsToDestroy.KillUnits(1, unitsToDestroy.AvailableUnits <= 0);
			}
		}
	}

	public void WinOperation(TheatreParticipator winner, bool enemyGaveUpOperation = false)
	{
		TheatreParticipator opponent = winner.Opponent;
		List<Operation> wonOpertationsByOpponent = opponent.OperationsWon;
		List<Operation> wonOperationsByWinner = winner.OperationsWon;

		// At zero theatre progress, a win also forces the loser's own running non-static operation
		// to retreat, flagged as a win by retreat.
		if (CurrentTheatre.Progress == 0 && opponent.CurrentOperation != null && !opponent.CurrentOperation.OperationDefinition.isStaticOperation)
		{
			opponent.CurrentOperation.OperationRetreat(opponent, true);
		}

		if (OperationDefinition.isTransportdestructionOperation)
		{
			winner.Opponent.CurrentArmy.KillTransportUnit();
		}
		else if (OperationDefinition.isUnitDestructionOperation)
		{
			HandleUnitDestructionOperation(winner.Opponent);
		}
		else if (!OperationDefinition.isStaticOperation)
		{
			// A win first cancels the opponent's earlier win of the same operation; only if there
			// was none, and the winner does not already hold it, is it recorded for the winner.
			if (wonOpertationsByOpponent.Contains(OperationDefinition))
			{
				wonOpertationsByOpponent.Remove(OperationDefinition);
			}
			else if (!wonOperationsByWinner.Contains(OperationDefinition))
			{
				wonOperationsByWinner.Add(OperationDefinition);
			}
			CurrentTheatre.UpdateTheatreProgress();
		}
		// The loser gains war exhaustion: the defender's value applies when the left side wins and
		// the attacker's value when the right side wins.
		if (winner == AttackerSide && winner.Opponent.Player != null)
		{
			winner.Opponent.Player.WarExhaustion.ParameterValue += OperationDefinition.warEuxhautionOnDefenderLose;
		}
		else if (winner == DefenderSide && winner.Opponent.Player != null)
		{
			winner.Opponent.Player.WarExhaustion.ParameterValue += OperationDefinition.warEuxhautionOnAttackerLose;
		}
		// The winner is set before StopOperation, so Finished is already true when onOperationEnd
		// fires.
		OperationWinner = winner;

		StopOperation();

		if (OperationDefinition.isFinalOffensiveOperation)
		{
			CurrentTheatre.OneSideWinTheatre(winner);
			CurrentTheatre.TheatreStop();
		}
		else
		{
			ProUberPopupWindowForAwesomeWinnerOfThatAmazingFight(winner, opponent, enemyGaveUpOperation);
		}
	}

	#region Popup creators
	
	/// <summary>
	/// Shows a result popup only while the theatre is running and only when the human player, or a
	/// riot side the human controls, won or lost; a human player with an AIController gets none.
	/// </summary>
	private void ProUberPopupWindowForAwesomeWinnerOfThatAmazingFight(TheatreParticipator winner , TheatreParticipator loser, bool operationAborted)
	{
		if (winner.CurrentTheatre.TheatreState != TheatreOfWar.State.WasStarted)
			return;
		
		
		string windowName = LanguageManager.Instance.GetValue("WAR");
		
		string winOperationDescription = string.Empty;
		string winCountryDescription = string.Empty;

		GlobalPlayer humanPlayer = GlobalManager.Instance.Player;
		GlobalPlayer winPlayer = winner.Player;
		GlobalPlayer losePlayer = loser.Player;

		bool winIsRiotHumanPlayer			= winPlayer.IsRiotPlayer  && winner.IsRiotControlledByHuman;
		bool loseIsRiotHumanPlayer			= losePlayer.IsRiotPlayer && loser.IsRiotControlledByHuman;
		
		if (winPlayer.IsHumanPlayer || losePlayer.IsHumanPlayer)
		{
			GlobalPlayer humanPlayerInOp = (winPlayer.IsHumanPlayer) ? winPlayer : losePlayer;
			if (humanPlayerInOp.AIController != null)
				return;
		}
			
		bool humanWin = winPlayer == humanPlayer || winIsRiotHumanPlayer;
		bool humanLose = loser.Player == humanPlayer || loseIsRiotHumanPlayer;

		if (humanWin || humanLose)
		{
			SoundsManager sm = GlobalManager.Instance.SoundManager;
			UiPopup popUpWindow = UnityUiRoot.Instance.PopupWindow;
			LanguageManager lManager = LanguageManager.Instance;
			
			GlobalPlayer operationAgainstPlayer =(winPlayer == humanPlayer) ? loser.Player : winner.Player;
			string operationAgainstPlayerName = operationAgainstPlayer.Country.interialName;
			
			string focusOnOperation = LanguageManager.Instance.GetValue("FOCUS");

			GlobalPlayer playerForcedOperation = (humanWin) ? losePlayer : winPlayer;
			// For a temporary player that is not a riot player, the opponent name comes from the
			// terrorist name template, filled in with the name of that player's first province.
			if (playerForcedOperation.IsTemporaryPlayer && !playerForcedOperation.IsRiotPlayer)
			{
				TerrorismManager.TerrorismPreparation terrorismPrep = CurrentTheatre.War.CurrentTerrorism;
				if (terrorismPrep != null && terrorismPrep.CurrentTerrorismManager != null) 
				{
					TerrorismManager tmpManager = terrorismPrep.CurrentTerrorismManager;
					string terroristString = tmpManager.TerroristNameKey;
					operationAgainstPlayerName = string.Format(LanguageManager.Instance.GetValue(terroristString),playerForcedOperation.Provinces[0].Prov.interialName);
				}
			}
			
			string operationAgainstCountryTemplateString = LanguageManager.Instance.GetValue(GlobalManager.Instance.war.OperationAgainstCountryKey);
			winCountryDescription = string.Format(operationAgainstCountryTemplateString,operationAgainstPlayerName,OperationDefinition.interialName);
			
			if (humanWin)
			{
				winOperationDescription = string.Format(lManager.GetValue("YOU_WIN_OPERATION"),operationAgainstPlayerName);
				if (operationAborted)
				{
					winCountryDescription += string.Format("\n\n{0}",lManager.GetValue("ENEMY_GAVE_UP_OPERATION"));
				}
			}
			else if (humanLose)
			{
				winOperationDescription = string.Format(lManager.GetValue("YOU_LOSE_OPERATION"),operationAgainstPlayerName);
			}
			
			string operationSoundEffect = string.Empty;
			if (sm != null)
			{
				if (humanWin)
				{
					operationSoundEffect = sm.WarOperationWin;
				}
				else if (humanLose)
				{
					operationSoundEffect = sm.WarOperationFail;
				}
			}

			UiRunningTheatreView theatreWindow = WarTheatreWindow;
			// Always lock theatre view if it is visible.
			if (theatreWindow.IsWindowVisible)
			{
				// The view stays locked while the popup is open; ClosePopupAction unlocks it.
				theatreWindow.IsLocked = true;
			}

			string popupText = string.Format("{0}\n\n{1}", winOperationDescription, winCountryDescription);
			UiWindowsManager.PopupDescription popupInfo = null;

			// When the theatre view already shows this theatre, the popup has no focus button;
			// otherwise the focus button calls OpenTheatreWindow.
			if (theatreWindow.IsWindowVisible && theatreWindow.CurTheatre == CurrentTheatre)
			{
				popupInfo = new UiWindowsManager.PopupDescription(windowName, popupText, ClosePopupAction,
				                                                  null, false, true, null, UiPopupSetupManager.PopupType.operationWin, null, null, null, null, operationSoundEffect);
			}
			else
			{
				popupInfo = new UiWindowsManager.PopupDescription(windowName, popupText, ClosePopupAction, OpenTheatreWindow,
				                                                  false, true, null, UiPopupSetupManager.PopupType.operationWin, null, focusOnOperation, null, null, operationSoundEffect);
			}

			UnityUiRoot.Instance.WindowsManager.AddPopupToShow(popupInfo);
		}
	}

	private void ClosePopupAction()
	{
		UiRunningTheatreView warTheatreWindow = WarTheatreWindow;
		if (warTheatreWindow.IsWindowVisible)
		{
			warTheatreWindow.IsLocked = false;
		}
	}

	private void OpenTheatreWindow()
	{
		UiRunningTheatreView warTheatreWindow = WarTheatreWindow;
		// Switches a visible view to this theatre, or opens a hidden one; nothing happens if it
		// already shows this theatre.
		if (warTheatreWindow.IsWindowVisible && warTheatreWindow.CurTheatre != CurrentTheatre)
		{
			warTheatreWindow.IsLocked = false;
			warTheatreWindow.Show(CurrentTheatre);
		}
		else if (!warTheatreWindow.IsWindowVisible)
		{
			warTheatreWindow.Show(CurrentTheatre);
		}
	}
	#endregion

	public int GetUnitAttackFromTerrain(MilitaryUnit militaryUnit, bool asAttacker)
	{
		int val = 0;
		// The terrain bonus is 0 when the operation disables terrain modifiers or has no province;
		// the weather bonus below has no such switch.
		if (!OperationDefinition.disableTerrainModifiers)
		{
			if (OperatingProvince != null)
			{
				Terrain.UnitBattleModifier terrainModifier = OperatingProvince.GetTerrainModifierForUnits(militaryUnit.id, asAttacker);
				if (terrainModifier != null)
				{
					val += terrainModifier.offensive;
				}
			}
		}
		return val;
	}

	public int GetUnitAttackFromWeather(MilitaryUnit militaryUnit, bool asAttacker)
	{
		int val = 0;
		if (OperatingProvince != null)
		{
			Terrain.UnitBattleModifier terrainModifier = OperatingProvince.GetWeatherModifierForUnits(militaryUnit.id, asAttacker);
			if (terrainModifier != null)
			{
				val += terrainModifier.offensive;
			}
		}

		return val;
	}

	/// <summary>
	/// Returns the modifier of the first entry for this unit in the attack or defence requirement
	/// list, or 0 when the unit is not listed.
	/// </summary>
	public int GetUnitAttackFromOperation(MilitaryUnit militaryUnit, bool asAttacker)
	{
		int val = 0;
		List<Operation.NeededForce> neededForces = OperationDefinition.neededAttackForces;
		if (!asAttacker)
		{
			neededForces = OperationDefinition.neededDefenceForces;
		}

		for (int i = 0; i < neededForces.Count; i++)
		{
			if (neededForces[i].unitID == militaryUnit.id)
			{
				val = neededForces[i].modifier;
				break;
			}
		}
		return val;
	}
}
