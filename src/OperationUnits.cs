/*
 * Tracks how many units of one theatre unit type are committed to an operation, how many were
 * added in total, and whether any died or were attacked. Adding is limited by the theatre's
 * available units, and losses are passed on to TheatreUnits and to the owner's war exhaustion.
 * After deserialization only the unit id is known, so LoadValues must run before TheatreUnits is
 * used.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

[Serializable()]
public class OperationUnits : ISerializable
{
	//serialization constant
	private const string UNIT_ID = "UNIT_ID";
	private const string ADDED_UNITS = "ADDED_UNITS";
	private const string UNITS_AMOUNT = "UNITS_AMOUNT";
	private const string UNIT_DIED = "UNIT_DIED";
	private const string ATTACK_COUNT = "ATTACK_COUNT";

	[NonSerialized]
	private TheatreUnits theatreUnits;
	private int addedUnits;
	private int unitsAmount;
	private bool unitDied;
	private int wasBeenAttackedTimes;
	[NonSerialized]
	private Operation currOperation;

	public OperationUnits(TheatreUnits theatreUnitsDefinition, Operation operation)
	{
		theatreUnits = theatreUnitsDefinition;
		currOperation = operation;
	}

	public TheatreUnits TheatreUnits
	{
		get { return theatreUnits; }
	}

	public int AddedUnits
	{
		get { return addedUnits; }
	}

	public int UnitsAmount
	{
		get { return unitsAmount; }
	}

	public bool UnitDied
	{
		get { return unitDied; }
		set { unitDied = value; }
	}

	public int WasBeenAttackedTimes
	{
		get { return wasBeenAttackedTimes; }
		set { wasBeenAttackedTimes = value; }
	}
	public Operation CurrOperation
	{
		get { return currOperation; }
	}

	private string UnitId { get; set; }

	public OperationUnits()
	{
		//serializable waits
	}
	public OperationUnits(SerializationInfo info, StreamingContext context)
	{
		// Only the id is restored; theatreUnits and currOperation stay null until LoadValues
		// resolves them.
		UnitId = info.GetString(UNIT_ID);
		addedUnits = info.GetInt32(ADDED_UNITS);
		unitsAmount = info.GetInt32(UNITS_AMOUNT);
		UnitDied = info.GetBoolean(UNIT_DIED);
		WasBeenAttackedTimes = info.GetInt32(ATTACK_COUNT);
	}

	public void LoadValues(Operation operation, TheatreParticipator participator)
	{
		currOperation = operation;
		// Finds the participator's theatre units with the saved id; if no match exists,
		// theatreUnits stays null.
		theatreUnits = participator.CurrentArmy.GetTheatreUnits().Find(delegate(TheatreUnits tmpUnits) {
			return tmpUnits.UnitDefinition.id == UnitId;
		});
	}

	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue(UNIT_ID, TheatreUnits.UnitDefinition.id);
		info.AddValue(ADDED_UNITS, addedUnits);
		info.AddValue(UNITS_AMOUNT, unitsAmount);
		info.AddValue(UNIT_DIED, UnitDied);
		info.AddValue(ATTACK_COUNT, WasBeenAttackedTimes);
	}

	/// <summary>
	/// Adds the units.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void AddUnits(int amount)
	{
		int availableUnits = theatreUnits.AvailableUnits;
		// For example, requesting 10 units with 4 available commits 4; negative amounts commit
		// none.
		int val = Mathf.Clamp(amount, 0, availableUnits);
		addedUnits += val;
		unitsAmount += val;
	}

	/// <summary>
	/// Kills the units.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void KillUnits(int amount)
	{
		// Kills at most the committed amount. Each nonzero loss also kills the units in
		// TheatreUnits, marks both objects as having lost units and raises war exhaustion.
		int val = Mathf.Clamp(amount, 0, unitsAmount);
		if(val != 0)
		{
			unitsAmount -= val;
			theatreUnits.KillUnits(val, false);
			UnitDied = true;
			TheatreUnits.UnitDied = true;
			AddPlyerWarEuxhaustion(val);
		}
	}

	/// <summary>
	/// Recalls the units.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void RecallUnits(int amount)
	{
		int val = Mathf.Clamp(amount, 0, unitsAmount);
		addedUnits -= val;
		unitsAmount -= val;
	}

	private void AddPlyerWarEuxhaustion(int killedUnitsAmout)
	{
		GlobalPlayer player = theatreUnits.Player;
		// For example, 5 units lost with a TotalPowerLimit of 200 and a modifier of 2 give 5 / 200
		// * 100 * 2 = 5 points.
		float tmpNumber = ((float)killedUnitsAmout / player.Army.ArmyPower.TotalPowerLimit) * 100f * GlobalManager.Instance.war.warEuxhautionUnitLoseMod;
		player.WarExhaustion.ParameterValue += Mathf.RoundToInt(tmpNumber);

	}

	public override string ToString()
	{
		return string.Format("{0} : {1}", TheatreUnits.UnitDefinition.interialName, UnitsAmount.ToString());
	}
}
