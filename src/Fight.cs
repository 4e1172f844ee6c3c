/*
 * Simulates one round of a battle between the two armies of a war operation and tracks its running
 * progress. LoadUnits copies each side's operation units into private lists. FightUpdate then runs
 * SimulateAttack twice, attackers against defenders and then the reverse; each living unit sorts
 * the opposing list, picks a target through random selection passes and fights one duel. Each duel
 * may kill defenders and yields an attack value, and the difference of the two sides' totals,
 * scaled by the operation definition, is added to FightProgress. Only the pass counter and the two
 * progress values are saved, so after a load CurrentOperation must be set and LoadUnits called
 * before FightUpdate runs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using System.IO;

[System.Serializable]
public class Fight : ISerializable 
{
	/// <summary>
	/// Keys for the SerializationInfo entries; GetObjectData and the serialization constructor must
	/// use the same three.
	/// </summary>
	private const string SIMULATION_PASS	= "SIMULATION_PASS";
	private const string FIGHT_PROGRESS		= "FIGHT_PROGRESS";
	private const string FIGHT_PROGRESS_CHANGE = "FIGHT_PROGRESS_CHANGE";

	/// <summary>
	/// Exclusive upper bound for the integer Random.Range in HandleDualPass, so rolls run from 0 to
	/// 100 inclusive.
	/// </summary>
	private const int MAX_PERCENT			= 101;

	/// <summary>
	/// Counts target-selection passes within one side's attack. It is reset to 0 before each side
	/// and raised by every HandleDualPass call, and it caps how many times a unit may already have
	/// been targeted and still be picked.
	/// </summary>
	private int simulationPass;
	private float fightProgress;
	private float fightProgressChange;
	/// <summary>
	/// Number of defenders removed by each successful kill roll.
	/// </summary>
	private int amountToKillPerAttack		= 1;

	public float FightProgress
	{
		get { return fightProgress; }
		set { fightProgress = value; }
	}

	public int SimulationPass
	{
		get { return simulationPass; }
		set { simulationPass = value; }
	}
	public float FightProgressChange
	{
		get { return fightProgressChange; }
		set { fightProgressChange = value; }
	}

	private OperationOfWar currentOperation;
	public OperationOfWar CurrentOperation
	{
		get { return currentOperation; }
		set { currentOperation = value; }	
	}

	public TheatreOfWar CurrentTheatre
	{
		get { return CurrentOperation.CurrentTheatre; }
	}

	private List<OperationUnits> attackerSide;
	private List<OperationUnits> defenderSide;

	public Fight( OperationOfWar warOperation )
	{
		CurrentOperation = warOperation;
		LoadUnits();
	}

	public Fight()
	{

	}

	/// <summary>
	/// Restores only the pass counter and progress values; CurrentOperation and both unit lists
	/// stay null until they are set and LoadUnits is called.
	/// </summary>
	public Fight( SerializationInfo info, StreamingContext context ) 
	{
		SimulationPass			= info.GetInt32( SIMULATION_PASS );
		FightProgress			= info.GetSingle( FIGHT_PROGRESS );
		FightProgressChange = info.GetSingle( FIGHT_PROGRESS_CHANGE );
	}

	public void LoadUnits()
	{
		// Copies: each army refills one list on every GetOperationUnits call, for any operation.
		attackerSide = new List<OperationUnits>( CurrentOperation.OperationInitiator.CurrentArmy.GetOperationUnits( CurrentOperation ) );
		defenderSide = new List<OperationUnits>( CurrentOperation.OperationInitiator.Opponent.CurrentArmy.GetOperationUnits( CurrentOperation ) );
	}

	public void GetObjectData( SerializationInfo info, StreamingContext context ) 
	{
		info.AddValue( SIMULATION_PASS, SimulationPass );
		info.AddValue( FIGHT_PROGRESS, FightProgress );
		info.AddValue( FIGHT_PROGRESS_CHANGE, FightProgressChange );
	}

	/// <summary>
	/// Reads an int and then two floats, the exact order SaveObject writes them.
	/// </summary>
	internal void LoadObject(BinaryReader reader)
	{
		SimulationPass = reader.ReadInt32();
		FightProgress = reader.ReadSingle();
		FightProgressChange = reader.ReadSingle();
	}

	internal void SaveObject(BinaryWriter writer)
	{
		writer.Write(SimulationPass);
		writer.Write(FightProgress);
		writer.Write(FightProgressChange);
	}

	/// <summary>
	/// Example: an attack total of 120, a defence total of 80 and a stateChangeModifier of 0.5
	/// raise FightProgress by 20; a stronger defence makes the change negative.
	/// </summary>
	public void FightUpdate()
	{		
		// Resetting before each side makes that side's first HandleDualPass clear every target's
		// WasBeenAttackedTimes.
		simulationPass			= 0;
		float attackValue		= SimulateAttack( true, attackerSide, defenderSide );
		simulationPass			= 0;
		float defenceValue		= SimulateAttack( false, defenderSide, attackerSide );
		float stateChange		= ( attackValue - defenceValue ) * CurrentOperation.OperationDefinition.stateChangeModifier;

		UpdateFightProgress( stateChange );
	}

	/// <summary>
	/// Sums the duel values of each attacking unit that still has units. Before its duel, each one
	/// re-sorts the shared defender list in place by its own priorities.
	/// </summary>
	private float SimulateAttack( bool asAttacker, List<OperationUnits> attackerSide, List<OperationUnits> defenderSide )
	{		
		float attackValue = 0f;
	
		for ( int attacker = 0; attacker < attackerSide.Count; attacker++ )
		{
			if ( attackerSide[attacker].UnitsAmount > 0 )
			{
				SortUnitsByPriority( defenderSide, attackerSide[attacker] );
				attackValue += HandleDuel( attackerSide[attacker], defenderSide, asAttacker );
			}
		}

		return attackValue;
	}

	/// <summary>
	/// Tries up to one selection pass per defender entry until a pass returns a target; if none
	/// does, defenderUnit stays null and the duel yields 0.
	/// </summary>
	private float HandleDuel( OperationUnits attackerUnit, List<OperationUnits> defenderSide, bool asAttacker )
	{
		OperationUnits defenderUnit							= null;
		List<MilitaryUnit.AttackPriorities> attackPriorities = attackerUnit.TheatreUnits.UnitDefinition.attackPriorities;

		for ( int defender = 0; defender < defenderSide.Count; defender++ )
		{
			defenderUnit = HandleDualPass( defenderSide, attackPriorities );
			if ( defenderUnit != null )
				break;
		}

		return ResloveOperationDuel( asAttacker, attackerUnit, defenderUnit );
	}

	/// <summary>
	/// Walks the side in its sorted order and returns the first unit that survives its priority
	/// roll, still has units and has been targeted no more than simulationPass times, then
	/// increments that unit's counter. Units absent from the attacker's priority list skip the
	/// roll. Example: priority 30 keeps a unit only on rolls 0 to 30, which is 31 of 101 outcomes,
	/// while priority 100 always keeps it. Every call advances simulationPass, even when nothing is
	/// found.
	/// </summary>
	private OperationUnits HandleDualPass( List<OperationUnits> side, List<MilitaryUnit.AttackPriorities> attackPriorities )
	{
		OperationUnits sideUnit	= null;

		// Only the first pass of a side's attack clears the targeting counters.
		if ( simulationPass == 0 )
			for ( int i = 0; i < side.Count; i++ )
				side[i].WasBeenAttackedTimes = 0;

		for ( int side_Unit = 0; side_Unit < side.Count; side_Unit++ )
		{
			MilitaryUnit.AttackPriorities attackOrder	= null;
			for( int i = 0; i < attackPriorities.Count; i++ )
			{
				if ( attackPriorities[i].unitID == side[side_Unit].TheatreUnits.UnitDefinition.id )
				{
					attackOrder = attackPriorities[i];
					break;
				}
			}

			if ( attackOrder != null )
			{
				int priority	= attackOrder.priority;
				int randomValue = Random.Range( 0, MAX_PERCENT );
				if ( randomValue > priority )
					continue;
			}

			if ( side[side_Unit].UnitsAmount > 0 && side[side_Unit].WasBeenAttackedTimes <= simulationPass )
			{
				sideUnit = side[side_Unit];
				sideUnit.WasBeenAttackedTimes ++;
				break;
			}
		}

		simulationPass++;
		return sideUnit;
	}

	/// <summary>
	/// Returns 0 with no kill roll when either unit or its theatre data is missing, or when the
	/// attacker has no player army.
	/// </summary>
	private float ResloveOperationDuel( bool asAttacker, OperationUnits attackerUnits, OperationUnits defenderUnits ) 
	{
		if(attackerUnits == null || defenderUnits == null || attackerUnits.TheatreUnits == null || defenderUnits.TheatreUnits == null)
		{
			return 0;
		}
		WarManager warManager 		= GlobalManager.Instance.war;
		MilitaryUnit attacker		= attackerUnits.TheatreUnits.UnitDefinition;
		MilitaryUnit defender		= defenderUnits.TheatreUnits.UnitDefinition;
		Army attackerArmy			= attackerUnits.TheatreUnits.PlayerArmy;
		TheatreArmy theatreArmy		= attackerUnits.TheatreUnits.Army;

		if ( attackerArmy == null)
		{
			return 0;
		}

		int statisticValue			= 0;

		//Basic Units Fight Value
		statisticValue		= attacker.GetBasicVsAttack( defender );
		statisticValue		+= attackerArmy.GetUnitEffectAttack( attacker );
		statisticValue		+= attackerArmy.GetUnitEffectVsOtherAttack( attacker, defender );
		
		statisticValue		+= CurrentOperation.GetUnitAttackFromTerrain( attacker, asAttacker );
		statisticValue		+= CurrentOperation.GetUnitAttackFromWeather( attacker, asAttacker );
		statisticValue		+= theatreArmy.GetUnitAttackFromLackOfTransport();
		statisticValue		+= CurrentOperation.GetUnitAttackFromOperation( attacker, asAttacker );
		statisticValue		+= attackerUnits.TheatreUnits.AttackFromDeffensiveOperation;

		statisticValue		= Mathf.Max( 0, statisticValue ); //PATCH - It shouldnt be under the 0

		//Random result
		bool result			= RandomPercentageResult( statisticValue );

		// The returned value uses the attacker's current UnitsAmount whether or not the roll
		// killed anything; for example, a sum of 12 with 5 units gives 60.
		if ( result )
			defenderUnits.KillUnits( amountToKillPerAttack );

		//Attack Value
		return statisticValue * attackerUnits.UnitsAmount;
	}

	/// <summary>
	/// Sorts the list in place. Units in the attacker's priority list are ordered by descending
	/// priority, and units not in that list sort ahead of all listed ones. List.Sort is not stable,
	/// so equal entries may swap between calls.
	/// </summary>
	private void SortUnitsByPriority( List<OperationUnits> unitsToSort, OperationUnits attackingUnit )
	{
		List<MilitaryUnit.AttackPriorities> unitPriorities = attackingUnit.TheatreUnits.UnitDefinition.attackPriorities;
		unitsToSort.Sort( ( OperationUnits currentUnit, OperationUnits nextUnit ) => 
		{	
			MilitaryUnit.AttackPriorities currentPriority = unitPriorities.Find( ( MilitaryUnit.AttackPriorities unit ) => 
			{
				return unit.unitID == currentUnit.TheatreUnits.UnitDefinition.id;
			} );	

			MilitaryUnit.AttackPriorities nextPriority = unitPriorities.Find( ( MilitaryUnit.AttackPriorities unit ) => 
			{
				return unit.unitID == nextUnit.TheatreUnits.UnitDefinition.id;
			} );

			if ( currentPriority != null && nextPriority != null )
				return nextPriority.priority.CompareTo( currentPriority.priority );

			// Returning 1 places the listed unit after an unlisted one.
			if ( currentPriority != null )
				return 1;

			if ( nextPriority != null )
				return -1;

			return 0;
		} );
	}

	/// <summary>
	/// Succeeds when a uniform roll from 0 to unitFightKillMaxRandomValue falls at or below the
	/// scaled stat. Example: a max of 100, a modifier of 0.5 and a stat of 40 give a threshold of
	/// 20, which is about a 20% kill chance; a threshold at or above the max always succeeds.
	/// </summary>
	private bool RandomPercentageResult( int forValue )
	{
		WarManager warManager		= GlobalManager.Instance.war;
		float randomMaxValue		= warManager.unitFightKillMaxRandomValue * 1f;
		float operationCoef			= CurrentOperation.OperationDefinition.unitAnnihilationModifier;

		float value					= forValue * operationCoef;
		float result				= Random.Range( 0f, randomMaxValue );
		return result <= value;
	}

	/// <summary>
	/// Keeps the last change apart from the total so both can be read after an update.
	/// </summary>
	private void UpdateFightProgress( float value ) 
	{
		FightProgressChange = value;
		FightProgress		= FightProgress + value;
	}
}
