using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;

/// <summary>
/// Holds one side's units in a theatre, keyed by unit definition, plus pending delayed transfers.
/// The owner, units and transfers are not serialized by the runtime; GetObjectData/SaveObject write
/// them explicitly.
/// </summary>
[Serializable]
public class TheatreArmy : ISerializable
{
    /// <summary>
    /// The army owner.
    /// </summary>
    [NonSerialized]
    TheatreParticipator armyOwner;

    /// <summary>
    /// The unit counters.
    /// </summary>
    int totalUnitsInTheatreNr;
    int airTransportUnitsNr;
    int seaTransportUnitsNr;

    /// <summary>
    /// All army units.
    /// </summary>
    [NonSerialized]
    Dictionary<MilitaryUnit, TheatreUnits> armyUnits = new Dictionary<MilitaryUnit, TheatreUnits>();

    /// <summary>
    /// Is transport unit required.
    /// </summary>
    bool isTransportUnitRequired = true;

    /// <summary>
    /// Army units list.
    /// </summary>
    [NonSerialized]
    List<TheatreUnits> armyUnitsList = new List<TheatreUnits>();

    /// <summary>
    /// Operation list,
    /// </summary>
    [NonSerialized]
    List<OperationUnits> armyOperationList = new List<OperationUnits>();

    /// <summary>
    /// Transfered units.
    /// </summary>
    [NonSerialized]
    List<UnitTransferToTheatre> transferedUnits = new List<UnitTransferToTheatre>();

    public TheatreArmy()
    {

    }

    /// <summary>
    /// Inits a new instance of the <see cref="TheatreArmy"/> class.
    /// </summary>
    /// <param name='armyOwner'>
    /// Army owner.
    /// </param>
    public TheatreArmy(TheatreParticipator armyOwner)
    {
        this.armyOwner = armyOwner;

        //init units from global manager
        for (int i = 0; i < GlobalManager.Instance.Data.units.Count; i++)
        {
            // Every global unit definition gets an entry, even with zero units, so later lookups
            // by definition succeed.
            ArmyUnits.Add(GlobalManager.Instance.Data.units[i], new TheatreUnits(GlobalManager.Instance.Data.units[i], this));
        }

        // The internal-war flag is taken only when the owner already has a theatre; otherwise it
        // keeps its default false.
        if (ArmyOwner.CurrentTheatre != null)
        {
            IsInternalWar = ArmyOwner.CurrentTheatre.War.IsInternalWar;
        }
    }

    /// <summary>
    /// Inits a new instance of  <see cref="TheatreArmy"/> class from binary format
    /// </summary>
    /// <param name="info"></param>
    public TheatreArmy(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        // These values are looked up by key, so their order is free. The army must still load
        // before the transfers.
        IsTransportUnitRequired = info.GetBoolean(IS_TRANSPORT_REQUIRED);
        IgnoreTransportRequirements = info.GetBoolean(IGNORE_TRANSPORT_REQUIREMENTS);
        IsInternalWar = info.GetBoolean(IS_INTERNAL_WAR);

        //load army from binary
        LoadArmy(info);
        LoadTransfer(info);
    }

    #region Public properties

    /// <summary>
    /// Gets or sets the army owner.
    /// </summary>
    /// <values>
    /// The army owner.
    /// </values>
    public TheatreParticipator ArmyOwner
    {
        get
        {
            return armyOwner;
        }
        set
        {
            armyOwner = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TheatreArmy"/> ignore transport requirements.
    /// </summary>
    /// <value>
    /// <c>true</c> if ignore transport requirements; otherwise, <c>false</c>.
    /// </value>
    public bool IgnoreTransportRequirements
    {
        get;
        set;
    }
    public int TotalUnitsInTheatreNr
    {
        get
        {
            return totalUnitsInTheatreNr;
        }
        set
        {
            totalUnitsInTheatreNr = value;

            if (OnTheatreUnitsChange != null)
            {
                OnTheatreUnitsChange(totalUnitsInTheatreNr);
            }
        }
    }

    /// <summary>
    /// Gets or sets the air transport units nr.
    /// </summary>
    /// <value>
    /// The air transport units nr.
    /// </value>
    public int AirTransportUnitsNr
    {
        get
        {
            return airTransportUnitsNr;
        }
        set
        {
            airTransportUnitsNr = value;
        }
    }


    /// <summary>
    /// Gets or sets the sea transport units nr.
    /// </summary>
    /// <value>
    /// The sea transport units nr.
    /// </value>
    public int SeaTransportUnitsNr
    {
        get
        {
            return seaTransportUnitsNr;
        }
        set
        {
            seaTransportUnitsNr = value;
        }
    }

    /// <summary>
    /// Gets the army units.
    /// </summary>
    /// <value>
    /// The army units.
    /// </value>
    public Dictionary<MilitaryUnit, TheatreUnits> ArmyUnits
    {
        get
        {
            return armyUnits;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TheatreArmy"/> is transport unit required.
    /// </summary>
    /// <value>
    /// <c>true</c> if is transport unit required; otherwise, <c>false</c>.
    /// </value>
    public bool IsTransportUnitRequired
    {
        get
        {
            // Internal wars and the ignore flag always report false here. Saving writes this
            // getter's result, not the raw field, so a save made while either applies stores
            // false.
            if (IsInternalWar || IgnoreTransportRequirements)
            {
                return false;
            }

            return isTransportUnitRequired;
        }
        set
        {
            isTransportUnitRequired = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="TheatreArmy"/> furthers transport required.
    /// </summary>
    /// <value>
    /// <c>true</c> if furthers transport required; otherwise, <c>false</c>.
    /// </value>
    public bool IsFurtherTransportRequired
    {
        get
        {
            if (IsInternalWar || IgnoreTransportRequirements)
            {
                return false;
            }

            bool isAttacker = (ArmyOwner.ConflictSide == TheatreOfWar.ConflictSide.Attacker);
            // True when this side's theatre progress is exactly zero.
            bool isTheatreProgress = (ArmyOwner.CurrentTheatre.GetProgressForParticipator(ArmyOwner) == 0);

            // While the theatre is started and this side has made no progress, no further
            // transport is asked for.
            if (isTheatreProgress && ArmyOwner.CurrentTheatre.TheatreState == TheatreOfWar.State.WasStarted)
            {
                return false;
            }

            // Only attackers need further transport.
            return IsTransportUnitRequired && isAttacker;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="TheatreArmy"/> can use sea units.
    /// </summary>
    /// <value>
    /// <c>true</c> if can use sea units; otherwise, <c>false</c>.
    /// </value>
    public bool CanUseSeaUnits
    {
        get
        {
            return ArmyOwner.CurrentTheatre.War.IsSeaPathBetween;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is internal war.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is internal war; otherwise, <c>false</c>.
    /// </value>
    bool IsInternalWar
    {
        get;
        set;
    }

    #endregion

    #region Save/Lad

    /// <summary>
    /// Loads the game.
    /// </summary>
    /// <param name="reader">binary reader.</param>
    internal void LoadObject(BinaryReader reader)
    {
        // These reads must stay in the same order as the writes in SaveObject. The binary stream
        // has no keys.
        IsTransportUnitRequired = reader.ReadBoolean();
        IgnoreTransportRequirements = reader.ReadBoolean();
        IsInternalWar = reader.ReadBoolean();

        LoadArmy(reader);
        LoadTransfer(reader);
    }

    /// <summary>
    /// Gets the object data.
    /// </summary>
    /// <param name="info">Info.</param>
    /// <param name="context">Context.</param>
    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        info.AddValue(IS_TRANSPORT_REQUIRED, IsTransportUnitRequired);
        info.AddValue(IGNORE_TRANSPORT_REQUIREMENTS, IgnoreTransportRequirements);
        info.AddValue(IS_INTERNAL_WAR, IsInternalWar);

        SaveUnits(info);

        //transfer
        int uTransferNr = transferedUnits.Count;
        // Transfers are stored as a count followed by keys UNIT_TRANSFER_0 … UNIT_TRANSFER_{n-1}.
        // LoadTransfer rebuilds the same keys.
        info.AddValue(TRANSFER_NUMBER, uTransferNr);
        for (int i = 0; i < uTransferNr; i++)
        {
            info.AddValue(string.Format(UNIT_TRANSFER, i.ToString()), transferedUnits[i]);
        }
    }

    /// <summary>
    /// Saves the game.
    /// </summary>
    /// <param name="writer">binary writer.</param>
    internal void SaveObject(BinaryWriter writer)
    {
        writer.Write(IsTransportUnitRequired);
        writer.Write(IgnoreTransportRequirements);
        writer.Write(IsInternalWar);

        SaveUnits(writer);

        //transfer
        int uTransferNr = transferedUnits.Count;
        writer.Write(uTransferNr);
        for (int i = 0; i < uTransferNr; i++)
        {
            transferedUnits[i].SaveObject(writer);
        }
    }
    #endregion

    #region Public

    /// <summary>
    /// Adds the units.
    /// </summary>
    /// <param name='unitDefinition'>
    /// Unit definition.
    /// </param>
    /// <param name='amount'>
    /// Amount.
    /// </param>
    public void AddUnits(MilitaryUnit unitDefinition, int amount, bool ignoreTransport = false)
    {
        bool isDefender = (ArmyOwner.ConflictSide == TheatreOfWar.ConflictSide.Defender);
        TheatreUnits theatreUnits = null;
        ArmyUnits.TryGetValue(unitDefinition, out theatreUnits);
        if (theatreUnits != null)
        {
            // If nothing can be transported and ignoreTransport is false, the call does nothing
            // and reports nothing.
            if (ignoreTransport || GetUnitsNrToTransport(true, unitDefinition, ArmyOwner.CurrentTheatre) > 0)
            {
                // Defenders, and any side in a theatre not yet started, get units at once. A
                // started attacker only queues them, and they arrive after the theatre's
                // DayToExecute.
                if (isDefender || ArmyOwner.CurrentTheatre.TheatreState != TheatreOfWar.State.WasStarted)
                {
                    theatreUnits.AddUntis(amount);
                }
                else
                {
                    // GetNumberToAdd may return less than amount. Only that number is marked in
                    // transfer and queued.
                    int supportedNr = theatreUnits.GetNumberToAdd(amount);
                    theatreUnits.UnitInTransfer += supportedNr;
                    AddUnitsToTransfer(unitDefinition, supportedNr);
                }
            }
        }
    }

    public void LoadReferences()
    {
        List<TheatreUnits> units = GetTheatreUnits();
        for (int i = 0; i < units.Count; i++)
        {
            units[i].Army = this;
        }
    }

    /// <summary>
    /// Gets the units nr to transfer.
    /// </summary>
    /// <returns>The units nr to transfer.</returns>
    /// <param name="unitDefinition">Unit definition.</param>
    /// <param name="theatre">Theatre.</param>
    /// <param name="isMaxPos">max pos of slider</param>
    public int GetUnitsNrToTransport(bool toTheatre, MilitaryUnit unitDefinition, TheatreOfWar theatre, bool sliderMaxPos = true)
    {
        int result = 0;
        TheatreUnits theatreUnits = null;
        ArmyUnits.TryGetValue(unitDefinition, out theatreUnits);
        if (theatreUnits != null)
        {
            if (theatre.TheatreState == TheatreOfWar.State.WasAccepted)
            {
                // In the accepted state the block amount is returned directly, and all transport
                // checks are skipped. The slider flag is passed inverted.
                result = GlobalManager.Instance.PlayerInfo.GetUnitAmountInBlock(ArmyOwner.Player, unitDefinition, false, !sliderMaxPos);
                return result;
            }

            War war = ArmyOwner.CurrentTheatre.War;
            // Recomputed on each call, so it follows the current theatre state and side.
            bool needTransport = CheckIfShoudUseTransport();

            if (IgnoreTransportRequirements)
            {
                needTransport = false;
            }

            bool isTransport = true;
            // Air units depend on transport units only when there is no land border and transport
            // is needed.
            if (needTransport && unitDefinition.unitType == MilitaryUnit.UnityType.Air && !war.IsLandBorderBetween)
            {
                isTransport = HaveTransportUnits();
            }

            // Sea units depend only on a sea path, whatever the air check decided.
            if (unitDefinition.unitType == MilitaryUnit.UnityType.Sea)
            {
                isTransport = CanUseSeaUnits;
            }

            TheatreParticipator player = theatreUnits.Army.ArmyOwner;
            if (player == null || player.Player == null) return 0;

            TheatreParticipator other = player.Opponent;
            // A riot player on either side lifts every transport restriction.
            if (player.Player.IsRiotPlayer || (other != null && other.Player != null && other.Player.IsRiotPlayer))
            {
                isTransport = true;
            }

            if (isTransport)
            {
                // Sending draws from the player's block pool; recalling is limited by the units
                // already in the theatre.
                if (toTheatre)
                {
                    result = GlobalManager.Instance.PlayerInfo.GetUnitAmountInBlock(ArmyOwner.Player, unitDefinition, false, false);
                }
                else
                {
                    result = theatreUnits.UnitsAmount;
                }
            }
        }

        return result;
    }

    public void HandleTransportUnitsManagement()
    {
        bool theatreProgress = (ArmyOwner.CurrentTheatre.GetProgressForParticipator(ArmyOwner) == 0);
        // Transport is kept while the theatre has no progress and transport is required, or while
        // further transport is required. Otherwise every transport unit is recalled.
        if ((theatreProgress && IsTransportUnitRequired) || IsFurtherTransportRequired)
        {
            int nrTransport = airTransportUnitsNr;

            // Sea transports count only when a sea path exists.
            if (ArmyOwner.CurrentTheatre.War.IsSeaPathBetween)
            {
                nrTransport += seaTransportUnitsNr;
            }

            // A single transport unit is added only when none counted; existing transports are
            // never topped up.
            if (nrTransport == 0)
            {
                AddSingleTransportUnit();
            }
        }
        else
        {
            RecallTransportUnits();
        }
    }

    public void RecallTransportUnits()
    {
        foreach (TheatreUnits singleUnits in ArmyUnits.Values)
        {
            if (singleUnits.UnitDefinition.isTransportUnit)
            {
                singleUnits.RecallUnits();
            }
        }
    }

    public TheatreUnits GetUnits(string unitDefinitionId)
    {
        MilitaryUnit selectedDef = null;
        foreach (MilitaryUnit singleUnit in ArmyUnits.Keys)
        {
            if (singleUnit.id == unitDefinitionId)
            {
                selectedDef = singleUnit;
                break;
            }
        }

        // An unknown id gives a null definition, which GetUnits(MilitaryUnit) turns into a null
        // result.
        return GetUnits(selectedDef);
    }

    public TheatreUnits GetUnits(MilitaryUnit unitDefinition)
    {
        if (unitDefinition == null)
        {
            return null;
        }

        TheatreUnits result = null;
        ArmyUnits.TryGetValue(unitDefinition, out result);
        return result;
    }

    /// <summary>
    /// Recalls the units.
    /// </summary>
    /// <param name='unitDefinition'>
    /// Unit definition.
    /// </param>
    /// <param name='amount'>
    /// Amount.
    /// </param>
    public void RecallUnits(MilitaryUnit unitDefinition, int amount)
    {
        // The amount is made positive, so a negative request recalls the same number.
        amount = Mathf.Abs(amount);

        bool isDefender = (ArmyOwner.ConflictSide == TheatreOfWar.ConflictSide.Defender);
        TheatreUnits theatreUnits = null;
        ArmyUnits.TryGetValue(unitDefinition, out theatreUnits);
        if (theatreUnits != null)
        {
            // Recall passes sliderMaxPos = false, and toTheatre = false limits it to the units
            // present in the theatre.
            if (GetUnitsNrToTransport(false, unitDefinition, ArmyOwner.CurrentTheatre, false) > 0)
            {
                if (isDefender || ArmyOwner.CurrentTheatre.TheatreState != TheatreOfWar.State.WasStarted)
                {
                    theatreUnits.RecallUnits(amount);
                }
                else
                {
                    int supportedNr = theatreUnits.GetNumberToRecall(amount);
                    // A negative UnitInTransfer and a negative transfer nr mark a pending recall.
                    // CheckForUnitInTransfer relies on this sign.
                    theatreUnits.UnitInTransfer += -supportedNr;
                    AddUnitsToTransfer(unitDefinition, -supportedNr);
                }
                // Removing a transport unit may leave air units without transport, so those are
                // recalled after it.
                if (theatreUnits.UnitDefinition.isTransportUnit)
                {
                    RecalNonesupportedUnits();
                }
            }
        }
    }

    public int AnnihilateUnits(float percentage)
    {
        int result = 0;
        GetTheatreUnits();
        for (int i = 0; i < armyUnitsList.Count; i++)
        {
            // Rounding up means any positive percentage kills at least one unit from a non-empty
            // stack. For example, 10 units × 0.25 = 2.5, so 3 die. The result is the total
            // requested, summed over the cached list.
            int number = Mathf.CeilToInt(armyUnitsList[i].UnitsAmount * percentage);
            armyUnitsList[i].KillUnits(number, false);
            result += number;
        }

        return result;
    }

    /// <summary>
    /// Recalls all units.
    /// </summary>
    public void RecallAllUnits()
    {
        // All pending transfers are finished first, so queued units are counted before the recall.
        CheckForUnitInTransfer(true);
        foreach (TheatreUnits singleUnits in ArmyUnits.Values)
        {
            singleUnits.RecallAllUnits();
        }
    }

    public void RecallPlayerUnits(GlobalPlayer unitsOwner)
    {
        // Pending transfers are finished first here as well.
        CheckForUnitInTransfer(true);
        foreach (TheatreUnits singleUnits in ArmyUnits.Values)
        {
            singleUnits.RecallPlayerUnits(unitsOwner);
        }
    }

    public void AddStartUnits()
    {
        // A land border means no transport is needed. Otherwise one transport unit is seeded.
        if (ArmyOwner.CurrentTheatre.War.IsLandBorderBetween)
        {
            IsTransportUnitRequired = false;
        }
        else
        {
            IsTransportUnitRequired = true;
            AddSingleTransportUnit();
        }
    }

    /// <summary>
    /// Adds the single transport unit.
    /// </summary>
    void AddSingleTransportUnit()
    {
        foreach (MilitaryUnit singleUnit in ArmyUnits.Keys)
        {
            if (singleUnit.isTransportUnit)
            {
                TheatreUnits theatreUnit = null;
                ArmyUnits.TryGetValue(singleUnit, out theatreUnit);
                if (theatreUnit != null)
                {
                    // A unit is added only when this definition has none in the theatre and none
                    // incoming, so repeated calls do not stack.
                    if (theatreUnit.UnitsAmount <= 0 && theatreUnit.UnitInTransfer <= 0)
                    {
                        // This goes through AddUnits, so a started attacker receives the unit only
                        // after the transfer delay.
                        AddUnits(singleUnit, 1);
                    }

                    // Only the first transport definition found is checked, even if it already had
                    // units.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Checks the for unit in transfer.
    /// </summary>
    /// <param name="forceAllOperationEnd">If set to <c>true</c> force all operation end.</param>
    public void CheckForUnitInTransfer(bool forceAllOperationEnd = false)
    {
        int currentDay = GlobalManager.Instance.timer.GetCurentTime();

        // The loop runs backwards so that RemoveAt does not skip the next entry.
        for (int i = transferedUnits.Count - 1; i >= 0; i--)
        {
            if (currentDay >= transferedUnits[i].dayWhenBeTransfer || forceAllOperationEnd)
            {
                // The transfer's munit must be a key in ArmyUnits; the indexer throws otherwise.
                TheatreUnits units = ArmyUnits[transferedUnits[i].munit];
                int nr = transferedUnits[i].nr;

                if (nr > 0)
                {
                    units.AddUntis(nr);
                    // Subtracting nr brings UnitInTransfer back toward zero for arrivals.
                    units.UnitInTransfer -= nr;
                }
                else if (nr < 0)
                {
                    units.RecallUnits(Mathf.Abs(nr));
                    // For a recall nr is negative. For example, nr = -3 turns UnitInTransfer from
                    // -3 back to 0.
                    units.UnitInTransfer -= nr;
                }

                transferedUnits.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Adds the unit to operation.
    /// </summary>
    /// <param name='operation'>
    /// Operation.
    /// </param>
    /// <param name='side'>
    /// Side.
    /// </param>
    public void AddUnitToOperation(OperationOfWar operation, TheatreOfWar.ConflictSide side)
    {
        List<Operation.NeededForce> neededForce = null;
        if (side == TheatreOfWar.ConflictSide.Attacker)
        {
            neededForce = operation.OperationDefinition.neededAttackForces;
        }
        else
        {
            neededForce = operation.OperationDefinition.neededDefenceForces;
        }

        foreach (TheatreUnits units in ArmyUnits.Values)
        {
            // A needed force is matched to a unit definition by its id. Definitions with no match
            // get nothing.
            Operation.NeededForce force = neededForce.Find((Operation.NeededForce unit) =>
            {
                return (unit.unitID == units.UnitDefinition.id);
            });

            if (force != null)
            {
                units.AddUnitsToOperation(operation, force.number);
            }
        }
    }

    /// <summary>
    /// Gets the operation units.
    /// </summary>
    /// <returns>The operation units.</returns>
    /// <param name="warOperation">War operation.</param>
    public List<OperationUnits> GetOperationUnits(OperationOfWar warOperation)
    {
        // The same list instance is cleared and refilled on every call. A caller holding an
        // earlier result sees it change.
        armyOperationList.Clear();

        foreach (TheatreUnits singleUnits in ArmyUnits.Values)
        {
            OperationUnits units = singleUnits.GetUnitsForOperation(warOperation);
            armyOperationList.Add(units);
        }

        return armyOperationList;
    }

    /// <summary>
    /// Returns all operation units.
    /// </summary>
    /// <param name="operation">Operation.</param>
    public void ReturnAllUnitsFromOperation(OperationOfWar operation)
    {
        foreach (TheatreUnits singleUnits in ArmyUnits.Values)
        {
            singleUnits.ReturnAllUnitsFromOperation(operation);
        }
    }

    /// <summary>
    /// Kills the transport unit.
    /// </summary>
    public void KillTransportUnit()
    {
        foreach (TheatreUnits singleUnit in ArmyUnits.Values)
        {
            if (singleUnit.UnitDefinition.isTransportUnit && singleUnit.AvailableUnits > 0)
            {
                // Kills unitsToKillNr (1) from the first transport type with available units only.
                singleUnit.KillUnits(unitsToKillNr);
                // A new transport unit is seeded at once if the side still needs one.
                if (IsFurtherTransportRequired)
                {
                    AddSingleTransportUnit();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Transports the units available.
    /// </summary>
    /// <returns><c>true</c>, if units available was transported, <c>false</c> otherwise.</returns>
    public bool TransportUnitsAvailable()
    {
        foreach (TheatreUnits singleUnit in ArmyUnits.Values)
        {
            if (singleUnit.UnitDefinition.isTransportUnit && singleUnit.AvailableUnits > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns all theatre units.
    /// </summary>
    /// <returns>The theatre units.</returns>
    public List<TheatreUnits> GetTheatreUnits()
    {
        // The cache is rebuilt only when the counts differ. A change that keeps the count equal is
        // not picked up here.
        if (armyUnitsList.Count != ArmyUnits.Count)
        {
            armyUnitsList.Clear();

            foreach (TheatreUnits singleUnits in ArmyUnits.Values)
            {
                armyUnitsList.Add(singleUnits);
            }
        }

        return armyUnitsList;
    }

    public TheatreUnits GetTheatreUnit(MilitaryUnit munit)
    {
        TheatreUnits tu = null;
        ArmyUnits.TryGetValue(munit, out tu);
        return tu;
    }

    /// <summary>
    /// Gets the unit attack modifier from lack of transport.
    /// </summary>
    /// <returns>The attack modifier.</returns>
    public int GetUnitAttackFromLackOfTransport()
    {
        int result = 0;
        // The penalty applies only when further transport is needed and no transport unit is
        // available.
        if (IsFurtherTransportRequired && !TransportUnitsAvailable())
        {
            result += GlobalManager.Instance.war.lackOfTransportUnitsModifier;
        }

        return result;
    }

    #endregion

    #region Private

    #region Save/Load

    /// <summary>
    /// Saves the army.
    /// </summary>
    void SaveUnits(SerializationInfo info)
    {
        // This fills the cache before saving. The list order sets the index i used for each unit's
        // keys.
        GetTheatreUnits();
        int saveCount = armyUnitsList.Count;
        info.AddValue(ARMY_COUNT, saveCount);
        for (int i = 0; i < saveCount; i++)
        {
            TheatreUnits units = armyUnitsList[i];
            units.SaveUnits(i, info);
        }
    }
    void SaveUnits(BinaryWriter writer)
    {
        GetTheatreUnits();

        int saveCount = armyUnitsList.Count;
        writer.Write(saveCount);

        for (int i = 0; i < saveCount; i++)
        {
            TheatreUnits units = armyUnitsList[i];
            units.SaveObject(writer);
        }
    }
    /// <summary>
    /// Loads the army.
    /// </summary>
    void LoadArmy(BinaryReader reader)
    {
        int loadCount = reader.ReadInt32();
        armyUnitsList.Clear();
        // The counters are reset before summing. Each += below goes through the setter and raises
        // OnTheatreUnitsChange.
        ArmyUnits.Clear();
        SeaTransportUnitsNr = 0;
        AirTransportUnitsNr = 0;
        TotalUnitsInTheatreNr = 0;

        for (int i = 0; i < loadCount; i++)
        {
            TheatreUnits units = new TheatreUnits();
            units.LoadObject(reader);

            armyUnitsList.Add(units);
            ArmyUnits.Add(units.UnitDefinition, units);

            int nr = units.UnitsAmount;
            // Only UnitsAmount is counted; units in transfer are not part of the total.
            TotalUnitsInTheatreNr += nr;

            MilitaryUnit unit = units.UnitDefinition;
            if (unit.isTransportUnit)
            {
                if (unit.unitType == MilitaryUnit.UnityType.Air)
                {
                    AirTransportUnitsNr += nr;
                }
                else if (unit.unitType == MilitaryUnit.UnityType.Sea)
                {
                    SeaTransportUnitsNr += nr;
                }
            }
        }

        //create unit definition if from last saved mod is missing
        List<MilitaryUnit> allUnits = GlobalManager.Instance.Data.units;
        // Definitions present in the current data but absent from the save are added with empty
        // unit entries.
        for (int i = 0; i < allUnits.Count; i++)
        {
            if (!ArmyUnits.ContainsKey(allUnits[i]))
            {
                TheatreUnits u = new TheatreUnits(allUnits[i], this);
                ArmyUnits.Add(allUnits[i], u);
                armyUnitsList.Add(u);
            }
        }
    }

    /// <summary>
    /// Loads the army.
    /// </summary>
    void LoadArmy(SerializationInfo info)
    {
        int loadCount = info.GetInt32(ARMY_COUNT);
        armyUnitsList.Clear();
        // Cleared before loading so that Add does not throw on duplicate definitions.
        ArmyUnits.Clear();
        SeaTransportUnitsNr = 0;
        AirTransportUnitsNr = 0;
        TotalUnitsInTheatreNr = 0;

        for (int i = 0; i < loadCount; i++)
        {
            TheatreUnits units = new TheatreUnits();
            units.LoadUnits(i, info);

            armyUnitsList.Add(units);
            ArmyUnits.Add(units.UnitDefinition, units);

            int nr = units.UnitsAmount;
            TotalUnitsInTheatreNr += nr;

            MilitaryUnit unit = units.UnitDefinition;
            if (unit.isTransportUnit)
            {
                if (unit.unitType == MilitaryUnit.UnityType.Air)
                {
                    AirTransportUnitsNr += nr;
                }
                else if (unit.unitType == MilitaryUnit.UnityType.Sea)
                {
                    SeaTransportUnitsNr += nr;
                }
            }
        }

        //create unit definition if from last saved mod is missing
        List<MilitaryUnit> allUnits = GlobalManager.Instance.Data.units;
        // Missing definitions are filled in the same way as in the binary loader.
        for (int i = 0; i < allUnits.Count; i++)
        {
            if (!ArmyUnits.ContainsKey(allUnits[i]))
            {
                TheatreUnits u = new TheatreUnits(allUnits[i], this);
                ArmyUnits.Add(allUnits[i], u);
                armyUnitsList.Add(u);
            }
        }
    }

    void LoadTransfer(BinaryReader reader)
    {
        //transfer units to theatre
        transferedUnits.Clear();

        int saveCount = reader.ReadInt32();
        for (int i = 0; i < saveCount; i++)
        {
            UnitTransferToTheatre utf = new UnitTransferToTheatre();
            utf.LoadObject(reader);
            transferedUnits.Add(utf);
        }
    }

    void LoadTransfer(SerializationInfo info)
    {
        //transfer units to theatre
        transferedUnits.Clear();

        int saveCount = info.GetInt32(TRANSFER_NUMBER);
        for (int i = 0; i < saveCount; i++)
        {
            UnitTransferToTheatre utf = (UnitTransferToTheatre)info.GetValue((string.Format(UNIT_TRANSFER, i.ToString())), typeof(UnitTransferToTheatre));
            transferedUnits.Add(utf);
        }
    }

    #endregion

    /// <summary>
    /// Recalls air units not supported by transport.
    /// </summary>
    void RecalNonesupportedUnits()
    {
        War war = ArmyOwner.CurrentTheatre.War;

        bool shouldUseTransport = CheckIfShoudUseTransport();
        // Air units are pulled out only when transport is needed, there is no land border and no
        // transport is left.
        if (shouldUseTransport && !war.IsLandBorderBetween && !HaveTransportUnits())
        {
            foreach (TheatreUnits singleUnit in ArmyUnits.Values)
            {
                if (singleUnit.UnitDefinition.unitType == MilitaryUnit.UnityType.Air)
                {
                    // Every air unit in the theatre is recalled, not just the surplus.
                    singleUnit.RecallUnits(singleUnit.UnitsAmount);
                }
            }
        }
    }

    /// <summary>
    /// Add new transfer.
    /// </summary>
    void AddUnitsToTransfer(MilitaryUnit unitDefinition, int amount)
    {
        UnitTransferToTheatre utt = new UnitTransferToTheatre();
        utt.munit = unitDefinition;
        utt.nr = amount;
        utt.dayStart = GlobalManager.Instance.timer.GetCurentTime();
        // For example, current day 40 with DayToExecute 5 gives 45. CheckForUnitInTransfer applies
        // the transfer once the day reaches 45 or later.
        utt.dayWhenBeTransfer = utt.dayStart + ArmyOwner.CurrentTheatre.DayToExecute;
        transferedUnits.Add(utt);
    }

    /// <summary>
    /// Determines whether this instance have transport units.
    /// </summary>
    /// <returns><c>true</c> if this instance have transport units; otherwise, <c>false</c>.</returns>
    bool HaveTransportUnits()
    {
        War war = ArmyOwner.CurrentTheatre.War;
        bool seaTransport = (war.IsSeaPathBetween && seaTransportUnitsNr > 0);
        bool airTransport = (airTransportUnitsNr > 0);

        // An accepted theatre always counts as having transport, whatever the counters say.
        if (ArmyOwner.CurrentTheatre.TheatreState == TheatreOfWar.State.WasAccepted)
        {
            return true;
        }

        return (seaTransport || airTransport);
    }

    /// <summary>
    /// Checks if shoud use transport.
    /// </summary>
    /// <returns>The if shoud use transport.</returns>
    bool CheckIfShoudUseTransport()
    {
        TheatreOfWar theatre = ArmyOwner.CurrentTheatre;
        if (theatre.TheatreState == TheatreOfWar.State.WasAccepted)
        {
            // In the accepted state, only the left-side player uses transport. After that, only
            // the attacker does.
            return (ArmyOwner == ArmyOwner.CurrentTheatre.LeftSidePlayer);
        }
        else
        {
            return (ArmyOwner.ConflictSide == TheatreOfWar.ConflictSide.Attacker);
        }
    }

    #region Public class

    /// <summary>
    /// Unit transfer to theatre.
    /// </summary>
    [Serializable]
    public class UnitTransferToTheatre : ISerializable
    {
        #region Serializable values

        const string UNIT_ID = "UNIT_ID";
        const string NUMBER = "NUMBER";
        const string DAY_START = "DAY_START";
        const string DAY_WHEN_FINISH = "DAY_WHEN_FINISH";

        #endregion

        /// <summary>
        /// The munit.
        /// </summary>
        [NonSerialized]
        public MilitaryUnit munit;

        /// <summary>
        /// The nr.
        /// </summary>
        public int nr;

        /// <summary>
        /// The day start.
        /// </summary>
        public int dayStart;

        /// <summary>
        /// The day when be transfer.
        /// </summary>
        public int dayWhenBeTransfer;

        public UnitTransferToTheatre()
        {

        }

        /// <summary>
        /// Inits a new instance of the <see cref="UnitTransferToTheatre"/> class.
        /// </summary>
        /// <param name="info">Info.</param>
        /// <param name="context">Context.</param>
        public UnitTransferToTheatre(SerializationInfo info, StreamingContext context)
        {
            string unitDefinition = info.GetString(UNIT_ID);
            // munit is not serialized; it is rebuilt by looking up the stored id in WorldData.
            munit = GlobalManager.Instance.WorldData.GetUnit(unitDefinition);
            nr = info.GetInt32(NUMBER);
            dayStart = info.GetInt32(DAY_START);
            dayWhenBeTransfer = info.GetInt32(DAY_WHEN_FINISH);
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue(UNIT_ID, munit.id);
            info.AddValue(NUMBER, nr);
            info.AddValue(DAY_START, dayStart);
            info.AddValue(DAY_WHEN_FINISH, dayWhenBeTransfer);
        }

        internal void LoadObject(BinaryReader reader)
        {
            string unitDefinition = reader.ReadString();
            munit = GlobalManager.Instance.WorldData.GetUnit(unitDefinition);
            nr = reader.ReadInt32();
            dayStart = reader.ReadInt32();
            dayWhenBeTransfer = reader.ReadInt32();
        }

        internal void SaveObject(BinaryWriter writer)
        {
            // The id is written first and read first in LoadObject; the field order here must
            // match.
            writer.Write(munit.id);
            writer.Write(nr);
            writer.Write(dayStart);
            writer.Write(dayWhenBeTransfer);
        }
    }

    /// <summary>
    /// Theatre unit data.
    /// </summary>
    [Serializable]
    public class TheatreUnitData : ISerializable
    {
        #region Serializable values

        const string UNIT_ID = "UNIT_ID";
        const string UNITS_AMOUNT = "UNITS_AMOUNT";
        const string UNITS_IN_TRANSFER = "UNITS_IN_TRANSFER";
        const string ATTACK_FROM_DEFENSIVE_OPERATION = "ATTACK_FROM_DEFENSIVE_OPERATION";
        const string PLAYERS_COUNT = "PLAYERS_COUNT";
        const string PLAYER_FORCES = "PLAYER_FORCES_{0}";

        #endregion

        public TheatreUnitData()
        {

        }

        /// <summary>
        /// Inits a new instance of the <see cref="TheatreArmy+TheatreUnitData"/> class.
        /// </summary>
        /// <param name="info">Info.</param>
        /// <param name="context">Context.</param>
        public TheatreUnitData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            UntiId = info.GetString(UNIT_ID);
            UnitsAmount = info.GetInt32(UNITS_AMOUNT);
            UnitInTransfer = info.GetInt32(UNITS_IN_TRANSFER);
            AttackFromDeffensiveOperation = info.GetInt32(ATTACK_FROM_DEFENSIVE_OPERATION);
        }

        /// <summary>
        /// Gets or sets the unti identifier.
        /// </summary>
        /// <value>
        /// The unti identifier.
        /// </value>
        public string UntiId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the units amount.
        /// </summary>
        /// <value>
        /// The units amount.
        /// </value>
        public int UnitsAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the units in transfer.
        /// </summary>
        /// <value>
        /// The units in transfer.
        /// </value>
        public int UnitInTransfer
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the attack from deffensive operation.
        /// </summary>
        /// <value>
        /// The attack from deffensive operation.
        /// </value>
        public int AttackFromDeffensiveOperation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the unit info.
        /// </summary>
        /// <value>
        /// The unit info.
        /// </value>
        public TheatreUnits UnitInfo
        {
            get;
            set;
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // UnitInfo must be set before serializing. The constructor fills only the flat fields,
            // not UnitInfo.
            info.AddValue(UNIT_ID, UnitInfo.UnitDefinition.id);
            info.AddValue(UNITS_AMOUNT, UnitInfo.UnitsAmount);
            info.AddValue(UNITS_IN_TRANSFER, UnitInfo.UnitInTransfer);
            info.AddValue(ATTACK_FROM_DEFENSIVE_OPERATION, UnitInfo.AttackFromDeffensiveOperation);
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Occurs on theatre units change.
    /// </summary>
    public event Action<int> OnTheatreUnitsChange;

    #region Static Private

    #region Serializable values

    const string IS_TRANSPORT_REQUIRED = "IS_TRANSPORT_REQUIRED";
    const string IS_INTERNAL_WAR = "IS_INTERNAL_WAR";
    const string ARMY_COUNT = "ARMY_COUNT";
    const string TRANSFER_NUMBER = "TRANSFER_NUMBER";
    const string UNIT_TRANSFER = "UNIT_TRANSFER_{0}";
    const string IGNORE_TRANSPORT_REQUIREMENTS = "IGNORE_TRANSPORT_REQUIREMENTS";

    #endregion
    /// <summary>
    /// The number of transport units removed by KillTransportUnit.
    /// </summary>
    static readonly int unitsToKillNr = 1;

    #endregion
}
