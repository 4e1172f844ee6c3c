/*
 * Tracks one kind of military unit held by an army: its total count, how many are available, a
 * flat attack modifier and per-target bonus attack values. The Number setter reports each change
 * in count to the owning player's natural resources, scaled by the unit's resource cost. Data is
 * saved in two ways: as keyed SerializationInfo entries indexed by the unit's slot, or as a
 * sequential binary stream. SaveState and LoadState carry only the count and the attack modifier.
 * After either full load, the unit-versus-unit modifiers are rebuilt from the unit definition
 * rather than read from saved data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;

public class ArmyUnit : iSaver, ICustomSerializable {
	/// <summary>
	/// Pairs a target unit with a multiplier. The list is filled by the definition's
	/// GetUnitAtackBonuses and is never written by any save method here.
	/// </summary>
	public class UnitVsUnitAtackModificator {
		public MilitaryUnit	against;
		public float		modificator;
	}
	
	/// <summary>
	/// Key templates, where {0} is the unit's slot index and {1} the bonus entry index. NUMBER
	/// holds the available count, while UNIT_NUMBER holds the total count.
	/// </summary>
	const string UNIT_ID = "UNIT_ID_{0}";
	const string UNIT_NUMBER = "UNIT_NUMBER_{0}";
	const string NUMBER = "NUMBER_{0}";
	const string ATTACK_MOD = "ATTACK_MOD_{0}";
	const string BONUS_MODIFIERS_COUNT = "BONUS_MODIFIERS_COUNT_{0}";
	const string BONUS_MOD_ID = "BONUS_MOD_ID_{0}_{1}";
	const string BONUS_MOD = "BONUS_MOD_{0}_{1}";
	
	[System.NonSerialized]
	Army 						army;
	public Army Army {
		get { return army; }
		set { army = value; }
	}
	
	[System.NonSerialized]
	private MilitaryUnit 		unitDeff;
	public MilitaryUnit UnitDeff {
		get {return unitDeff;}
	}
	
	int							aviableNumber;
	public int AviableNumber {
		get { return aviableNumber; }
		// Negative values are clamped to 0.
		set { aviableNumber = Mathf.Max(0, value);}
	}
	
	int number;
	public int Number {
		get { return number; }
		// Clamps the value to 0, then reports the difference times resourcesCost to the owner's
		// resources. Example: with resourcesCost 3, setting a count of 10 to 7 gives a delta of -3
		// and reports -9. UnitDeff must be set. Without an Army the count still changes, but
		// nothing is reported.
		set {
			int total = Mathf.Max(0, value);
			int deltaDiff = total - number;
			
			deltaDiff = UnitDeff.resourcesCost * deltaDiff;
			if (this.Army != null) {
				this.Army.PlayerOwner.Economy.NaturalResources.AddResourcesUsedByUnits(deltaDiff);
			}
			
			number = total;
		}
	}
	
	int							attackMod;
	public int AttackMod { 
		get { return attackMod; } 
		set { attackMod = value; } 
	}
	
	/// <summary>
	/// Needs Army and its PlayerOwner to be set. Adds the player-wide militarism modifier to this
	/// unit's own modifier.
	/// </summary>
	public int TotalAttackMod {
		get { return AttackMod + this.Army.PlayerOwner.Militarism.AttackMod; }
	}
	
	public Dictionary<MilitaryUnit, int> BonusAttackMods { get; private set; }
	
	[System.NonSerialized]
	private List<UnitVsUnitAtackModificator> attackModificators = new List<UnitVsUnitAtackModificator>();
	public List<UnitVsUnitAtackModificator> AttackModificators {
		get { return attackModificators; }
		private set { attackModificators = value; }
	}

	/// <summary>
	/// Fills AttackModificators from the definition at construction, so this list exists before any
	/// load runs.
	/// </summary>
	public ArmyUnit(Army _army, MilitaryUnit definition) {
		army = _army;
		unitDeff = definition;
		
		UnitDeff.GetUnitAtackBonuses(AttackModificators);
		BonusAttackMods = new Dictionary<MilitaryUnit, int>();
	}
	
	/// <summary>
	/// Leaves the definition, list and dictionary unset, so one of the load methods must run before
	/// the instance is used.
	/// </summary>
	public ArmyUnit() {
	}
	
	/// <summary>
	/// Returns the available count when asReserve is true, otherwise Number minus the available
	/// count. The same figures from each other member's matching unit are added only when this
	/// army's owner leads a block of two or more players. Example: a leader with 5 available plus a
	/// member with 3 gives 8. Each member army must hold this unit.
	/// </summary>
	public int GetAviableInBlock(bool asReserve) {
		int aviableNumberInBlock = 0;
		
		if (asReserve) {
			aviableNumberInBlock = AviableNumber;
		} else {
			aviableNumberInBlock = Number - AviableNumber;
		}
		
		GlobalPlayer player = army.PlayerOwner;
		Block block = player.MemberOfBlock;
		
		if (block != null && block.IsPlayerLeader(army.PlayerOwner)) {
			for(int playerIndex = 0; playerIndex < block.PlayersInBlock.Count; playerIndex++) {
				GlobalPlayer playerInBlock = block.PlayersInBlock[playerIndex];
				
				if(playerInBlock != player) {
					
					ArmyUnit playerUnit = playerInBlock.Army.GetUnit(unitDeff);
					
					if (asReserve) {
						aviableNumberInBlock += playerUnit.AviableNumber;
					} else {
						aviableNumberInBlock += playerUnit.Number - playerUnit.AviableNumber;
					}
				}
			}
		}
		
		return aviableNumberInBlock;
	}
	
	/// <summary>
	/// Reads back the keys SerializeMe wrote for the same slot. The total is written to the field
	/// directly, so unlike LoadObject no resource usage is reported. Bonus entries with unknown
	/// target ids are skipped. An unknown unit id leaves UnitDeff null and the modifier list empty.
	/// </summary>
	public void DeserializeMe(int unitIndex, SerializationInfo info) {
		WorldDataProvider wdp = GlobalManager.Instance.WorldData;
		BonusAttackMods = new Dictionary<MilitaryUnit, int>();
		AttackModificators = new List<UnitVsUnitAtackModificator>();
		
		string unitIndexStr = unitIndex.ToString();
		
		string unitId = info.GetString(string.Format(UNIT_ID, unitIndexStr));
		AviableNumber = info.GetInt32(string.Format(NUMBER, unitIndexStr));
		number = info.GetInt32(string.Format(UNIT_NUMBER, unitIndexStr));
		AttackMod = info.GetInt32(string.Format(ATTACK_MOD, unitIndexStr));
		unitDeff = wdp.GetUnit(unitId);
		
		int count = info.GetInt32(string.Format(BONUS_MODIFIERS_COUNT, unitIndexStr));
		for (int modificatorIndex = 0; modificatorIndex < count; modificatorIndex++) {
			string modificatorIndexStr = modificatorIndex.ToString();
			unitId = info.GetString(string.Format(BONUS_MOD_ID, unitIndexStr, modificatorIndexStr));
			MilitaryUnit target = wdp.GetUnit(unitId);
			int modificator = info.GetInt32(string.Format(BONUS_MOD, unitIndexStr, modificatorIndexStr));
			if (target != null) {
				BonusAttackMods.Add(target, modificator);
			}
		}
		
		if (this.UnitDeff != null) {
			UnitDeff.GetUnitAtackBonuses(AttackModificators);
		}
	}
	
	/// <summary>
	/// Values must be read in the order SaveObject writes them: id, total, available, attack
	/// modifier, bonus count, then id/value pairs.
	/// </summary>
	public void LoadObject(BinaryReader reader) {
		WorldDataProvider wdp = GlobalManager.Instance.WorldData;

		BonusAttackMods = new Dictionary<MilitaryUnit, int>();
		AttackModificators = new List<UnitVsUnitAtackModificator>();
		
		string unitId = reader.ReadString();
		unitDeff = wdp.GetUnit(unitId);
		// Goes through the Number setter when the unit is known, so resource usage is charged for
		// the loaded count if Army is already set.
		int loadedNumber = reader.ReadInt32();
		if (unitDeff != null) {
			Number = loadedNumber;
		} else {
			number = Mathf.Max(0, loadedNumber);
		}
		AviableNumber = reader.ReadInt32();
		AttackMod = reader.ReadInt32();
		int count = reader.ReadInt32();
		for (int modificatorIndex = 0; modificatorIndex < count; modificatorIndex++) {
			unitId = reader.ReadString();
			MilitaryUnit target = wdp.GetUnit(unitId);
			int modificator = reader.ReadInt32();
			if (target != null) {
				BonusAttackMods.Add(target, modificator);
			}
			
		}
		if (this.UnitDeff != null) {
			UnitDeff.GetUnitAtackBonuses(AttackModificators);
		}
	}
	
	/// <summary>
	/// The count is stored so DeserializeMe knows how many indexed pairs to read. The index runs
	/// from 0 to Count-1 in dictionary enumeration order.
	/// </summary>
	public void SerializeMe(int unitIndex, SerializationInfo info) {
		string unitIndexStr = unitIndex.ToString();
		
		info.AddValue(string.Format(UNIT_ID, unitIndexStr), UnitDeff.id);
		info.AddValue(string.Format(UNIT_NUMBER, unitIndexStr), Number);
		info.AddValue(string.Format(NUMBER, unitIndexStr), AviableNumber);
		info.AddValue(string.Format(ATTACK_MOD, unitIndexStr), AttackMod);
		
		int bonusModifiersCount = BonusAttackMods.Count;
		info.AddValue(string.Format(BONUS_MODIFIERS_COUNT, unitIndexStr), bonusModifiersCount);
		int index = 0;
		foreach (MilitaryUnit target in BonusAttackMods.Keys) {
			string indexStr = index.ToString();
			info.AddValue(string.Format(BONUS_MOD_ID, unitIndexStr, indexStr), target.id);
			info.AddValue(string.Format(BONUS_MOD, unitIndexStr, indexStr), BonusAttackMods[target]);
			index++;
		}
	}
	
	public void SaveObject(BinaryWriter writer) {
		writer.Write(UnitDeff.id);
		writer.Write(Number);
		writer.Write(AviableNumber);
		writer.Write(AttackMod);
		
		int bonusModifiersCount = BonusAttackMods.Count;
		writer.Write(bonusModifiersCount);
		foreach (MilitaryUnit target in BonusAttackMods.Keys) {
			writer.Write(target.id);
			writer.Write(BonusAttackMods[target]);
		}
	}

	public void StartNew() {
	}
	
	/// <summary>
	/// Accumulates: calling again for the same target adds to the stored value rather than
	/// replacing it.
	/// </summary>
	public void AddBonusAttackMod(MilitaryUnit targetUnit, int bonusValue) {
		if (BonusAttackMods.ContainsKey(targetUnit)) {
			BonusAttackMods[targetUnit] += bonusValue;
		} else {
			BonusAttackMods.Add(targetUnit, bonusValue);
		}
	}
	
	/// <summary>
	/// Returns 0 for a target with no entry.
	/// </summary>
	public int GetBonusAttackMod(MilitaryUnit targetUnit) {
		int value = 0;
		BonusAttackMods.TryGetValue(targetUnit, out value);
		return value;
	}

	/// <summary>
	/// Writes the raw fields only. LoadState must read the same two ints in the same order and
	/// assigns the field directly, bypassing the Number setter, so no resource change is reported.
	/// </summary>
	public void SaveState(BinaryWriter bw) {
		bw.Write(number);
		bw.Write(attackMod);
	}

	public void LoadState(BinaryReader br) {
		number = br.ReadInt32();
		attackMod = br.ReadInt32();
	}
}
