/*
 * Holds the data of one war operation: the operation, the attacking and defending countries, the
 * province being fought over, per-side lists of units in the operation, queues of units to remove
 * from each side, day counters and a start flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarOperation  {
	public WarOperation()
	{

	}


	/// <summary>
	/// Operation, countries, province and start flag are exposed read-only; only State has a public
	/// setter.
	/// </summary>
	private Operation operation;
	public Operation Operation
	{
		get{return operation;}
	}
	
	/// <summary>
	/// Starts at 0; any float can be set through the property.
	/// </summary>
	private float state=0;
	public float State { 
		get {
			return state;
		}
		set {
			state = value;
		}
	}// 0 - DEFEND done, 1 - ATTACK done, 2 - DOMINATION done, 
	
	
	List<UnitInOperation> attackSide=new List<UnitInOperation>();
	List<UnitInOperation> defendSide=new List<UnitInOperation>();
	
	
	private WarTheatre theatre;
	
	private OperationIndicator indicator;
	
	private GlobalPlayer attackerCountry;
	public GlobalPlayer AttackerCountry
	{
		get{return attackerCountry;}
	}

	private GlobalPlayer defenderCountry;
	public GlobalPlayer DefenderCountry
	{
		get{return defenderCountry;}
	}

	private PlayerProvince operatingProvince;
	public PlayerProvince OperatingProvince{
		get{ return operatingProvince;}

	}

	private int daysToChangeProvince;
	private int daysInProvince;

	private bool wasStarted=false;
	public bool WasStarted
	{
		get{return wasStarted;}
	}
	///debug
	int daysRun=0;
	int attackerTotalUnits=0;
	int defenderTotalUnits=0;

	
	Queue<MilitaryUnit> unitToRemoveAttack=new Queue<MilitaryUnit>();
	Queue<MilitaryUnit> unitToRemoveDefend=new Queue<MilitaryUnit>();

}
