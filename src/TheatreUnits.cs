/*
 * Tracks how many units of one MilitaryUnit type are committed to a TheatreArmy, and which
 * players' armies they came from. Adding units pulls them from the owner's army, or from each
 * block member in turn, and records every contributor in takedForces. Recalls and kills walk those
 * records to return units to, or destroy units in, the contributing armies, and the block leader's
 * share is recalled last. Units in war operations are tracked per OperationOfWar, and only
 * non-static operations reduce AvailableUnits. Every count change also updates the army's
 * transport counters and TotalUnitsInTheatreNr.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;

public class TheatreUnits
{
    /// <summary>
    /// Unindexed keys read only by the serialization constructor.
    /// </summary>
    private const string UNIT_ID = "UNIT_ID";
    private const string UNITS_AMOUNT = "UNITS_AMOUNT";
    private const string UNITS_IN_TRANSFER = "UNITS_IN_TRANSFER";
    private const string ATTACK_FROM_DEFENSIVE_OPERATION = "ATTACK_FROM_DEFENSIVE_OPERATION";

    /// <summary>
    /// Keys for the SerializationInfo format. The first placeholder is the unit index and the
    /// second is the position of a contributor; for example, unit 2 and contributor 1 give
    /// "PLAYER_FORCES_PLAYER_2_1".
    /// </summary>
    private const string PLAYERS_COUNT = "PLAYERS_COUNT_{0}";
	private const string PLAYER_FORCES_PLAYER = "PLAYER_FORCES_PLAYER_{0}_{1}";
	private const string PLAYER_FORCES_PLAYER_TYPE = "PLAYER_FORCES_PLAYER_TYPE_{0}_{1}";
	private const string PLAYER_FORCES_COUNT = "PLAYER_FORCES_COUNT_{0}_{1}";

    private const string ARMY_UNIT = "ARMY_UNIT_{0}";
    private const string ARMY_UNIT_NUMBER = "ARMY_UNIT_NUMBER_{0}";
    private const string ARMY_UNIT_IN_TRANSFER = "ARMY_UNIT_IN_TRANSFER_{0}";
    private const string ARMY_UNIT_ADDITIONAL_ATTACK = "ARMY_UNIT_ADDITIONAL_ATTACK_{0}";

    //----------------------------------------------------------------
    // Private Fields.

    private TheatreArmy army           = null;
    private MilitaryUnit unitDefinition  = null;
    private int unitsAmount            = 0;
    private int unitInTransfer         = 0;
    /// <summary>
    /// Only saved, loaded and exposed through its property; no method in this class uses it in a
    /// calculation.
    /// </summary>
    private int attackFromDeffensiveOperation = 0;
    private bool unitDied = false;
    /// <summary>
    /// Created on demand by GetUnitsForOperation, one entry per operation these units have been
    /// assigned to.
    /// </summary>
    private Dictionary<OperationOfWar, OperationUnits> unitsInOperations = new Dictionary<OperationOfWar, OperationUnits>();
    /// <summary>
    /// For each player whose army supplied units, how many of them this theatre currently holds.
    /// AddUntis increases these counts, while recalls and kills decrease them and move or remove
    /// the same number of units in that player's army.
    /// </summary>
    private Dictionary<GlobalPlayer, PlayerForces> takedForces = new Dictionary<GlobalPlayer, PlayerForces>();
    //----------------------------------------------------------------


    //----------------------------------------------------------------
    public TheatreUnits(MilitaryUnit militaryUnit, TheatreArmy theatreArmy)
    {
        unitDefinition   = militaryUnit;
        army            = theatreArmy;
    }

    //----------------------------------------------------------------
    public TheatreUnits() { }


    //----------------------------------------------------------------
    public TheatreUnits(SerializationInfo info, StreamingContext context)
    {
        string unitID = info.GetString(UNIT_ID);
        unitDefinition = GlobalManager.Instance.WorldData.GetUnit(unitID);
        unitsAmount = info.GetInt32(UNITS_AMOUNT);
        // The unit id is resolved through WorldData, so the unit definition must already be loaded
        // when this runs.
        UnitInTransfer = info.GetInt32(UNITS_IN_TRANSFER);
        AttackFromDeffensiveOperation = info.GetInt32(ATTACK_FROM_DEFENSIVE_OPERATION);
    }

    //----------------------------------------------------------------
    public TheatreArmy Army
    {
        get   { return army; }
        set 
        {
            army = value;
        }
    }

    //----------------------------------------------------------------
    public Army PlayerArmy
    {
        get { return Player.Army; }
    }

    /// <summary>
    /// Player - is a country player.
    /// May be null if the army has no owner.
    /// </summary>
    public GlobalPlayer Player
    {
        // Requires Army to be set; only the owner may be null.
        get 
        {
            if(army.ArmyOwner != null)
                return army.ArmyOwner.Player;

            return null;
        }
    }

    //----------------------------------------------------------------
    public MilitaryUnit UnitDefinition
    {
        get { return unitDefinition; }
    }

    //----------------------------------------------------------------
    public int UnitsAmount
    {
        get { return unitsAmount; }
        set { unitsAmount = value; }
    }

    public int UnitInTransfer
    {
        get { return unitInTransfer; }
        set { unitInTransfer = value; }
    }

    /// <summary>
    /// Units not tied up in non-static operations, clamped to the range 0 to UnitsAmount. For
    /// example, 10 units with 4 in operations gives 6, and 10 units with 12 in operations gives 0.
    /// </summary>
    public int AvailableUnits
    {
        get { return Mathf.Clamp(UnitsAmount - GetAmountInOperations(), 0, UnitsAmount); }
    }

    private GlobalPlayer HumanPlayer
    {
        get { return GlobalManager.Instance.Player; }
    }

    private NotificationCenter GameNotifications
    {
        get { return GlobalManager.Instance.notificationCenter; }
    }

    private string UnitName
    {
        get { return UnitDefinition.interialName; }
    }

    public Dictionary<GlobalPlayer, PlayerForces> TakedForces
    {
        get { return takedForces; }
    }

    public int AttackFromDeffensiveOperation
    {
        get { return attackFromDeffensiveOperation; }
        set { attackFromDeffensiveOperation = value; }
    }

    public bool UnitDied
    {
        get { return unitDied; }
        set { unitDied = value; }
    }
    

    //----------------------------------------------------------------
    public bool UseTransportButHavntAny()
    {
        if(UnitDefinition.unitType == MilitaryUnit.UnityType.Sea)
        {
            if(Army.IsTransportUnitRequired)
            {
                return !Army.TransportUnitsAvailable();
            }
        }

        return false;
    }
    
    //----------------------------------------------------------------
    public void SaveUnits(int unitIndex, SerializationInfo info)
    {
        string id = UnitDefinition.id;
	    string index = unitIndex.ToString();
	    info.AddValue(string.Format(ARMY_UNIT, index), id);
	    info.AddValue(string.Format(ARMY_UNIT_NUMBER, index), UnitsAmount);
	    info.AddValue(string.Format(ARMY_UNIT_IN_TRANSFER, index), UnitInTransfer);
	    info.AddValue(string.Format(ARMY_UNIT_ADDITIONAL_ATTACK, index), AttackFromDeffensiveOperation);
	    SaveForces(unitIndex, info);
    }
    
    /// <summary>
    /// Binary format: unit id, amount, units in transfer, extra attack, then the contributor count
    /// and a triple for each contributor. LoadObject reads the fields back in exactly this order,
    /// so any change must be made on both sides.
    /// </summary>
    internal void SaveObject(System.IO.BinaryWriter writer)
    {
        string id = UnitDefinition.id;

        writer.Write(id);
        writer.Write(UnitsAmount);
        writer.Write(UnitInTransfer);
        writer.Write(AttackFromDeffensiveOperation);
        SaveForces(writer);
    }

    private void SaveForces(System.IO.BinaryWriter writer)
    {
        int count = takedForces.Count;

        writer.Write(count);

        // The values are copied into an array first so that a count is written that matches the
        // number of triples that follow.
        PlayerForces[] values = new PlayerForces[count];
	    takedForces.Values.CopyTo(values, 0);

	    for (int i = 0; i < count; ++i)
	    {
            // The temporary-player flag is stored beside the id because temporary and regular
            // players are looked up through different registries on load.
            writer.Write(values[i].player.ID);
            writer.Write(values[i].player.IsTemporaryPlayer);
            writer.Write(values[i].unitTaked);
	    }
    }

    private void SaveForces(int unitIndex, SerializationInfo info)
    {
	    int count = takedForces.Count;
    	
	    // The count is stored under the unit index so LoadForces knows how many indexed triples to
	    // read.
	    info.AddValue(string.Format(PLAYERS_COUNT, unitIndex), count);
    	
	    PlayerForces[] values = new PlayerForces[count];
	    takedForces.Values.CopyTo(values, 0);

	    for (int i = 0; i < count; ++i)
	    {
		    PlayerForces forces = values[i];
		    info.AddValue(string.Format(PLAYER_FORCES_PLAYER, unitIndex.ToString(), i.ToString()), forces.player.ID);
		    info.AddValue(string.Format(PLAYER_FORCES_PLAYER_TYPE, unitIndex.ToString(), i.ToString()), forces.player.IsTemporaryPlayer);
		    info.AddValue(string.Format(PLAYER_FORCES_COUNT, unitIndex.ToString(), i.ToString()), forces.unitTaked);
	    }
    }

    //----------------------------------------------------------------
    public void LoadUnits(int unitIndex, SerializationInfo info)
    {
	    string index = unitIndex.ToString();
    	
	    string idUnit = info.GetString(string.Format(ARMY_UNIT, index));

        UnitsAmount = info.GetInt32(string.Format(ARMY_UNIT_NUMBER, index));
	    UnitInTransfer = info.GetInt32(string.Format(ARMY_UNIT_IN_TRANSFER, index));
	    AttackFromDeffensiveOperation = info.GetInt32(string.Format(ARMY_UNIT_ADDITIONAL_ATTACK, index));
    	
	    // The definition is resolved after the counters, so the world data must already contain
	    // this unit id.
	    unitDefinition = GlobalManager.Instance.WorldData.GetUnit(idUnit);

	    LoadForces(unitIndex, info);
    }

    internal void LoadObject(System.IO.BinaryReader reader)
    {
        string idUnit = reader.ReadString();
        UnitsAmount = reader.ReadInt32();
        UnitInTransfer = reader.ReadInt32();
        AttackFromDeffensiveOperation = reader.ReadInt32();
        unitDefinition = GlobalManager.Instance.WorldData.GetUnit(idUnit);

        LoadForces(reader);
    }

    private void LoadForces(System.IO.BinaryReader reader)
    {
        // Cleared first, so loading replaces the contributor list instead of adding to it.
        takedForces.Clear();

        int count = reader.ReadInt32();

	    for (int i = 0; i < count; ++i)
	    {
		    int idPlayer = reader.ReadInt32();
		    bool isTempPlayer = reader.ReadBoolean(); 
		    int numTakedForces = reader.ReadInt32(); 

            PlayerForces forces = new PlayerForces();
            forces.unitTaked = numTakedForces;
			
			// The stored flag selects which registry resolves the id.
			if(!isTempPlayer)
                forces.player = GlobalManager.Instance.Countries.GetPlayerFromId(idPlayer);
		    else
                forces.player = GlobalManager.Instance.Countries.GetTemoraryPlayerFromId(idPlayer);

		    // An entry is dropped if its id no longer resolves to a player, or if the same player
		    // already appeared earlier in the stream; the units it counted are then not recorded
		    // anywhere.
		    if(forces.player != null && !takedForces.ContainsKey(forces.player))
		    {
                takedForces.Add(forces.player, forces);
		    }
	    }
    }
    
    /// <summary>
    /// Mirror of the binary LoadForces for the SerializationInfo format, with the same clearing,
    /// lookup and de-duplication rules.
    /// </summary>
    public void LoadForces(int unitIndex, SerializationInfo info)
    {
	    takedForces.Clear();

	    int count = info.GetInt32(string.Format(PLAYERS_COUNT, unitIndex.ToString()));

	    for (int i = 0; i < count; ++i)
	    {
		    int idPlayer = info.GetInt32(string.Format(PLAYER_FORCES_PLAYER, unitIndex.ToString(), i.ToString()));
		    bool isTempPlayer = info.GetBoolean(string.Format(PLAYER_FORCES_PLAYER_TYPE, unitIndex.ToString(), i.ToString())); 
		    int numTakedForces = info.GetInt32(string.Format(PLAYER_FORCES_COUNT, unitIndex.ToString(), i.ToString())); 

		    PlayerForces forces = new PlayerForces();

            forces.unitTaked = numTakedForces;
			
			if(!isTempPlayer)
                forces.player = GlobalManager.Instance.Countries.GetPlayerFromId(idPlayer);
		    else
                forces.player = GlobalManager.Instance.Countries.GetTemoraryPlayerFromId(idPlayer);

		    if(forces.player != null && !takedForces.ContainsKey(forces.player))
		    {
                takedForces.Add(forces.player, forces);
		    }
	    }
    }

    //----------------------------------------------------------------
    public void AddUntis(int amount)
    {
        int numberToAdd = Mathf.Abs(GetNumberToAdd(amount));

        if ((Player != null) && (Player.MemberOfBlock != null))
        {
            int unitsLeft = numberToAdd;
            for (int i = 0; i < Player.MemberOfBlock.PlayersInBlock.Count; ++i)
            {
                if (unitsLeft > 0 )
                {
                    int availableUnitsNumber = Mathf.Abs(Player.MemberOfBlock.PlayersInBlock[i].Army.GetAvailableUnitsNumber(unitDefinition));
                    
                    availableUnitsNumber = Mathf.Clamp(availableUnitsNumber, 0, unitsLeft);
                    Player.MemberOfBlock.PlayersInBlock[i].Army.TheatreTransfer(unitDefinition, -availableUnitsNumber);
                    unitsLeft -= availableUnitsNumber;

                    AddForcesToRegisterList(Player.MemberOfBlock.PlayersInBlock[i], availableUnitsNumber);
                }
            }
        }
        else
        {
            PlayerArmy.TheatreTransfer(unitDefinition, -numberToAdd);
            AddForcesToRegisterList(Player, numberToAdd);
        }
        
        // unitsAmount grows by the full clamped number, not by the sum actually drawn from block
        // members.
        unitsAmount += numberToAdd;
        // The transport counters and the theatre total are updated by the same number, so they
        // stay in step with unitsAmount.
        ChangeTansportUnitNr(numberToAdd);
        this.Army.TotalUnitsInTheatreNr += numberToAdd;
    }
   
    //----------------------------------------------------------------
    public int GetNumberToAdd(int amount)
    {
        // The cap counts the unit type across the owner's whole block, so a member-by-member draw
        // can reach it. A negative amount clamps to 0.
        int playerUnits = GlobalManager.Instance.PlayerInfo.GetUnitAmountInBlock(Player, UnitDefinition, false, false, false);
        int numberToAdd = Mathf.Clamp(amount, 0, playerUnits);

        return numberToAdd;
    }
    
    //----------------------------------------------------------------
    public int GetNumberToRecall(int amount)
    {
        int unitsToRecall = amount;
        int numberToRecall = Mathf.Clamp(amount, 0, unitsToRecall);

        return numberToRecall;
    }
    
    //----------------------------------------------------------------
    public void RecallUnits()
    {
        // Only units free of operations are recalled; RecallAllUnits forces the full amount
        // instead.
        int unitsToRecall = AvailableUnits;        
        RecallUnits(unitsToRecall);
    }


    //----------------------------------------------------------------
    public void RecallAllUnits()
    {
        int unitsToRecall = UnitsAmount;
        RecallUnits(unitsToRecall, true);
    }

    //----------------------------------------------------------------
    public void RecallPlayerUnits(GlobalPlayer unitsOwner)
    {
        PlayerForces forcesToRecall = null;
        // A player with no entry is ignored.
        takedForces.TryGetValue(unitsOwner, out forcesToRecall);
        if (forcesToRecall != null)
        {
            int availableUnitsToRecall = Mathf.Clamp(forcesToRecall.unitTaked, 0, AvailableUnits);
            int unitsNeed = forcesToRecall.unitTaked - availableUnitsToRecall;

            if (unitsNeed > 0)
            {
                RecallUnitsFromOperations(unitsNeed);
                availableUnitsToRecall = Mathf.Clamp(forcesToRecall.unitTaked, 0, AvailableUnits);
            }
            
            forcesToRecall.player.Army.TheatreTransfer(unitDefinition, availableUnitsToRecall);
            unitsAmount -= availableUnitsToRecall;
            // The entry stays in takedForces even when its count reaches 0.
            forcesToRecall.unitTaked -= availableUnitsToRecall;
            ChangeTansportUnitNr(-availableUnitsToRecall);
            this.Army.TotalUnitsInTheatreNr -= availableUnitsToRecall;   
        }
    }

    /// <summary>
    /// Pulls units back from operations in dictionary order, taking from each at most its
    /// AddedUnits, until number is reached or the operations run out.
    /// </summary>
    public void RecallUnitsFromOperations(int number)
    {
        int currentSum = 0;
        
        foreach (OperationUnits unitsInOperation in unitsInOperations.Values)
        {
            if (currentSum < number)
            {
                int difference = number - currentSum;
                int unitsNumberToRecall = Mathf.Clamp(difference, 0, unitsInOperation.AddedUnits);
                unitsInOperation.RecallUnits(unitsNumberToRecall);
                currentSum += unitsNumberToRecall;
            }
            else
            {
                break;
            }
        }
    }

    //----------------------------------------------------------------
    public void RecallUnits(int amount, bool forceAmount = false)
    {
        int numberToRecall = forceAmount ? amount : Mathf.Clamp(amount, 0, AvailableUnits);
        
        // Nothing changes for an army without an owner.
        if (Player == null)
            return;
        
        int unitsReturned = 0;
        if (Player.MemberOfBlock != null)
        {
            int unitToRecallLeft = numberToRecall;
            // The returned value is negative; only the units actually returned are taken from
            // unitsAmount below.
            unitToRecallLeft += HandleRecalUnits(unitToRecallLeft);
            unitsReturned = numberToRecall - unitToRecallLeft;
        }
        else if (PlayerArmy != null)
        {
            unitsReturned = -HandleRecalUnits(numberToRecall);
        }

        unitsAmount -= unitsReturned;
        ChangeTansportUnitNr(-unitsReturned);
        this.Army.TotalUnitsInTheatreNr -= unitsReturned;
    }
    
    //----------------------------------------------------------------
    private void AddForcesToRegisterList(GlobalPlayer gp, int unitNr)
    {
	    if(takedForces.ContainsKey(gp))
	    {
		    takedForces[gp].unitTaked += unitNr;
	    }
	    else
	    {
		    PlayerForces forces = new PlayerForces();
		    forces.player = gp;
		    forces.unitTaked = unitNr;
    	
		    takedForces.Add(gp, forces);
	    }
    }

    
    //----------------------------------------------------------------
    private int HandleRecalUnits(int unitToRecallLeft)
    {
        PlayerForces mainUnits = null;
	    int deltaUnitNumber = 0;

	    foreach(PlayerForces forces in takedForces.Values)
	    {
		    if((Player.MemberOfBlock == null) || (forces.player == Player.MemberOfBlock.Leader))
		    {
			    if(mainUnits == null)
				    mainUnits = forces;
			    continue;
		    }
    		
		    if(unitToRecallLeft > 0)
		    {
			    int availableUnitsNumber = forces.unitTaked;
			    availableUnitsNumber = Mathf.Clamp(availableUnitsNumber, 0, unitToRecallLeft);

			    // An entry whose player is null is given another contributor's player, so those
			    // units go to that player's army while the dictionary key stays unchanged.
			    if(forces.player == null)
				    FixForces(forces, takedForces.Values);

                forces.player.Army.TheatreTransfer(unitDefinition, availableUnitsNumber);
			    forces.unitTaked -= availableUnitsNumber;

			    deltaUnitNumber -= availableUnitsNumber;
			    unitToRecallLeft -= availableUnitsNumber;
    			
            } 
        }

        if(mainUnits != null && unitToRecallLeft > 0)
	    {
		    int availableUnitsNumber = mainUnits.unitTaked;
		    availableUnitsNumber = Mathf.Clamp(availableUnitsNumber, 0, unitToRecallLeft);

            mainUnits.player.Army.TheatreTransfer(UnitDefinition, availableUnitsNumber);
		    mainUnits.unitTaked -= availableUnitsNumber;
		    
		    deltaUnitNumber -= availableUnitsNumber;
	    }

	    return deltaUnitNumber;
    }

    //----------------------------------------------------------------
    private static void FixForces(PlayerForces forcesToFix, Dictionary<GlobalPlayer, PlayerForces>.ValueCollection values)
    {
	    foreach(PlayerForces forces in values)
	    {
		    if(forces == forcesToFix)
			    continue;

		    if(forces.player != null)
		    {
			    forcesToFix.player = forces.player;
			    break;
		    }
	    }
    }

    //----------------------------------------------------------------
    public void KillUnits(int amount, bool useAllUnits = false)
    {
        int availableUnits = useAllUnits ? UnitsAmount : AvailableUnits;	    
        int numberToKill = Mathf.Clamp(amount, 0, availableUnits);
        
        unitsAmount -= numberToKill;

	    // Only the human player's losses raise a hint. The count and the unit name are passed as
	    // the hint's two text arguments.
	    if((numberToKill > 0) && (Player == HumanPlayer))
	    {
		    HintNotification hintNotification = new HintNotification(GameNotifications.HintsLocalizationKeys.UnitDied, numberToKill.ToString(), UnitName);
		    GameNotifications.PushNotification(hintNotification);
	    }

	    if(takedForces.Count > 0)
	    {
		    int totalKilledUnits = 0;
        	
		    foreach(PlayerForces forces in takedForces.Values)
		    {
			    int curUnits = forces.unitTaked;
			    int unitsToKill = numberToKill - totalKilledUnits;
			    if(curUnits < unitsToKill)
				    unitsToKill = curUnits;
        			
			    if(forces.player == null)
				    FixForces(forces, takedForces.Values);
                // The kill is applied to the contributor's own army, so its total drops as well as
                // this theatre's count.
                forces.player.Army.KillUnits(UnitDefinition, unitsToKill);
			    totalKilledUnits += unitsToKill;
			    forces.unitTaked -= unitsToKill;

			    if(totalKilledUnits >= numberToKill)
				    break;
		    }
	    }
	    else
	    {
		    PlayerArmy.KillUnits(UnitDefinition, numberToKill);
	    }

	    ChangeTansportUnitNr(-numberToKill);
        this.Army.TotalUnitsInTheatreNr -= numberToKill;
    }

    //----------------------------------------------------------------
    public void AddUnitsToOperation(OperationOfWar operation, int amount)
    {
        OperationUnits operationUnits = GetUnitsForOperation(operation);
        int numberOfUnitsNeed = amount - operationUnits.UnitsAmount;
        int numerOfUnitsToTransfer = Mathf.Clamp(numberOfUnitsNeed, 0, UnitsAmount);

        operationUnits.AddUnits(numerOfUnitsToTransfer);
    }

    public void ReturnAllUnitsFromOperation(OperationOfWar operation)
    {
        OperationUnits operationUnits = GetUnitsForOperation(operation);

        operationUnits.RecallUnits(operationUnits.UnitsAmount);
    }

    //----------------------------------------------------------------
    public OperationUnits GetUnitsForOperation(OperationOfWar warOperation)
    {
        OperationUnits operationUnits = null;
        if (unitsInOperations.ContainsKey(warOperation))
        {
            operationUnits = unitsInOperations[warOperation];
        }
        else
        {
            operationUnits = new OperationUnits(this, warOperation.OperationDefinition);
            unitsInOperations.Add(warOperation, operationUnits);
        }

        return operationUnits;
    }
    
    //----------------------------------------------------------------
    public int GetAmountInOperations()
    {
        int sum = 0;
        foreach (OperationUnits unitsInOperation in unitsInOperations.Values)
        {
            // Static operations are not counted, so their units still count as available.
            if (!unitsInOperation.CurrOperation.isStaticOperation)
                sum += unitsInOperation.UnitsAmount;
        }

        return sum;
    }

    //----------------------------------------------------------------
    public void ChangeTansportUnitNr(int amount)
    {
        if(unitDefinition.isTransportUnit)
        {            
            if(unitDefinition.unitType == MilitaryUnit.UnityType.Air)
            {
                Army.AirTransportUnitsNr += amount;
            }
            else if(unitDefinition.unitType == MilitaryUnit.UnityType.Sea)
            {
                Army.SeaTransportUnitsNr += amount;
            }
        }
    }

    //----------------------------------------------------------------
    public override string ToString()
    {
        // Shows the name, then available units, then the total in parentheses, e.g. "Name : 6
        // (10)".
        return string.Format("{0} : {1} ({2})", UnitDefinition.interialName, AvailableUnits, UnitsAmount);
    }

    [System.Serializable]
    public class PlayerForces :ISerializable
    {
	    public GlobalPlayer player;
	    public int unitTaked;

        private const string PLAYER_ID = "PLAYER_ID";
        private const string COUNT = "COUNT";

		public PlayerForces()
		{
		}

        /// <summary>
        /// Stores only the player id and count, without the temporary-player flag, and resolves the
        /// id through GetPlayerFromId.
        /// </summary>
        public PlayerForces(SerializationInfo info, StreamingContext context)
	    {
		    int playerID = info.GetInt32(PLAYER_ID);
		    player = GlobalManager.Instance.Countries.GetPlayerFromId(playerID);
		    unitTaked = info.GetInt32(COUNT);
	    }    

      public void GetObjectData(SerializationInfo info, StreamingContext context)
	    {
            info.AddValue(PLAYER_ID, player.ID);
		    info.AddValue(COUNT, unitTaked);
	    }
    }
}
