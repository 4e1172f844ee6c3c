/*
 * Describes one kind of war operation as serializable data and turns it into strength figures for
 * the two sides of a theatre. The neededAttackForces and neededDefenceForces lists name the unit
 * types each side brings, each with a cap and a modifier. The calculations walk these lists and
 * look the types up in each participant's current theatre army. CalculateForcesRatio sums unit
 * power through GetUnitPower or GetUnitPowerWithModifiers. GetAdvantage sets the attacker's damage
 * against the defender's as a 0-to-1 share. A static operation running on the defender's side
 * lends its attack-list modifiers to the defender.
 */
using ProjectUV;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Operation
{
    public string name;
    public string interialName;
    public string localzationKey;

    public Sprite icon;
    public int timeToRun;
    public int scoreToAddWhenWin;

    public int warEuxhautionOnAttackerLose;
    public int warEuxhautionOnDefenderLose;

    public float stateChangeModifier = 15;
    public float unitAnnihilationModifier = 1;

    public bool isStaticOperation;
    public bool disableTerrainModifiers;

    public bool isFinalOffensiveOperation;
    public bool isFinalDefensiveOperation;
    public bool isTransportdestructionOperation;
    public bool disableAiSurrender;

    public float deadlyLevel;

    public bool isUnitDestructionOperation = false;
    public string unitIdToDestroy;

   

    /// <summary>
    /// Entries of both lists are matched to army units by unitID. In the damage methods, number
    /// caps how many units count, and modifier scales a unit's strength or adds to its damage.
    /// </summary>
    public List<NeededForce> neededAttackForces = new List<NeededForce>();
    public List<NeededForce> neededDefenceForces = new List<NeededForce>();

    [SerializeField]
    private float probabilityModifierForAI = 1;
    public float ProbabilityModifierForAI
    {
        get { return probabilityModifierForAI; }
        set { probabilityModifierForAI = value; }
    }

    /// <summary>
    /// Empty until SetupImages runs; while empty, GetRandomGraphic returns null.
    /// </summary>
    private List<Sprite> graphics = new List<Sprite>();
    public List<Sprite> Graphics
    {
        get { return graphics; }
    }

    /// <summary>
    /// Index returned by the previous GetRandomGraphic call, or -1 before the first call.
    /// </summary>
    private int lastIndex = -1;
    /// <summary>
    /// Picks a random image and redraws once when it hits the last pick, so a repeat is less likely
    /// but still possible. With a single image, index 0 is always returned.
    /// </summary>
    public Sprite GetRandomGraphic()
    {
        if (graphics.Count > 0)
        {
            int selectedIndex = UnityEngine.Random.Range(0, graphics.Count);

            if (selectedIndex == lastIndex)
            {
                selectedIndex = UnityEngine.Random.Range(0, graphics.Count);
            }

            lastIndex = selectedIndex;
            return graphics[selectedIndex];
        }

        return null;
    }

    public void SetupImages(OperationImageSettings settings)
    {
        // Passes this operation and its private graphics list to the settings; Graphics and
        // GetRandomGraphic read that same list afterwards.
        settings.GetImageList(this, graphics);
    }

    [HideInInspector]
    public bool editorVis;

    /// <summary>
    /// Stores the text found for localzationKey in interialName; an empty lookup result leaves
    /// interialName empty.
    /// </summary>
    public void LoadLocalization()
    {
        LanguageManager manager = LanguageManager.Instance;

        string localized = manager.GetValue(localzationKey);
        if (localized != string.Empty)
        {
            this.interialName = localized;
        }
        else
        {
            this.interialName = string.Empty;
        }
    }

    /// <summary>
    /// Compares the unit power of both sides over this operation's lists. withModifiers selects
    /// GetUnitPowerWithModifiers, which also adds attack mods and versus bonuses against the other
    /// side's list.
    /// </summary>
    public Pair<int,int> CalculateForcesRatio(TheatreParticipator attacker, TheatreParticipator defender, bool withModifiers = false)
    {
        Pair<int, int> ratio = new Pair<int, int>();
        List<TheatreUnits> attackerUnits = attacker.CurrentArmy.GetTheatreUnits();
        List<TheatreUnits> defenderUnits = defender.CurrentArmy.GetTheatreUnits();

        Operation staticOperation = null;
        OperationOfWar currentOperation = defender.CurrentOperation;
        Dictionary<string, int> bonusesModifiers = new Dictionary<string, int>();

        int attackerUnitsPower = 0;
        int defenderUnitsPower = 0;

        // Only the defender's operation is checked, and only when it is static. The attacker never
        // gets these bonuses, which is why null is passed for it below.
        if (currentOperation != null && currentOperation.OperationDefinition.isStaticOperation)
        {
            staticOperation = defender.CurrentOperation.OperationDefinition;
        }

        if(staticOperation != null)
        {
            // Modifiers come from the static operation's attack list, keyed by unitID; when an ID
            // appears twice, the first modifier is kept.
            for (int i = 0; i < staticOperation.neededAttackForces.Count; i++)
            {
                if (!bonusesModifiers.ContainsKey(staticOperation.neededAttackForces[i].unitID))
                {
                    bonusesModifiers.Add(staticOperation.neededAttackForces[i].unitID, staticOperation.neededAttackForces[i].modifier);
                }
            }
        }

        if (!withModifiers)
        {
            attackerUnitsPower = GetUnitPower(null, attackerUnits, neededAttackForces);
            defenderUnitsPower = GetUnitPower(bonusesModifiers, defenderUnits, neededDefenceForces);
        }
        else
        {
            attackerUnitsPower = GetUnitPowerWithModifiers(null, attackerUnits, neededAttackForces, neededDefenceForces);
            defenderUnitsPower = GetUnitPowerWithModifiers(bonusesModifiers, defenderUnits, neededDefenceForces, neededAttackForces);
        }

        // Key holds attacker power and Value holds defender power, the layout
        // GetAdvantagePercentage reads.
        ratio.Key = attackerUnitsPower;
        ratio.Value = defenderUnitsPower;

        return ratio;
    }

    /// <summary>
    /// Returns attacker damage divided by the sum of both sides' damage. It gives 0 when the
    /// attacker deals none and 1 when the defender deals none; for example, 30 against 10 gives 30
    /// / 40 = 0.75.
    /// </summary>
    public float GetAdvantage(TheatreParticipator attacker, TheatreParticipator opponent)
    {
        float advantage = 0.0f;
        float attackerPower = GetDamageInOperationAsAttacker(attacker, opponent);
        if (attackerPower == 0)
            return 0f;

        float opponentPower = GetDamageInOperationAsDefender(opponent, attacker);
        if (opponentPower == 0)
            return 1f;

        float totalPower = attackerPower + opponentPower;
        advantage = attackerPower / totalPower;

        return advantage;
    }

    /// <summary>
    /// Returns true as soon as one listed unit type has available units. Otherwise it is true only
    /// when no entry asks for more than zero units, so an empty list gives true and a null
    /// participator gives false.
    /// </summary>
    public bool IsAnyTheatreUnitPresent(TheatreParticipator participator, bool asAttacker)
    {
        if (participator == null) return false;
        TheatreArmy attackerArmy = participator.CurrentArmy;
        List<TheatreUnits> availableUnits = attackerArmy.GetTheatreUnits();
        List<NeededForce> compareUnits = asAttacker ? neededAttackForces : neededDefenceForces;

        bool isAnyNeeded = false;

        for (int i = 0; i < compareUnits.Count; i++)
        {
            string unitId = compareUnits[i].unitID;
            TheatreUnits neededUnit = null;

            // Only the first army group with a matching id is checked.
            for (int j = 0; j < availableUnits.Count; j++)
            {
                if (availableUnits[j].UnitDefinition.id == unitId)
                {
                    neededUnit = availableUnits[j];
                    break;
                }
            }

            if (neededUnit != null && neededUnit.AvailableUnits > 0)
            {
                return true;
            }
            else
            {
                if (!isAnyNeeded && compareUnits[i].number > 0)
                {
                    isAnyNeeded = true;
                }
            }
        }
        return !isAnyNeeded;
    }

    /// <summary>
    /// Gives the same share as GetAdvantage but from a precomputed ratio; for example, Key 6 and
    /// Value 2 give 0.75. A zero or negative attacker power returns 0 before dividing.
    /// </summary>
    public float GetAdvantagePercentage(Pair<int,int> forcesRatio)
    {
        float attackerPower = forcesRatio.Key;
        float opponentPower = forcesRatio.Value;

        if (attackerPower <= 0)
            return 0f;
        
        float totalPower = attackerPower + opponentPower;
        float percentage = attackerPower / totalPower;

        return percentage;
    }

    /// <summary>
    /// Starts from each required number and subtracts the units the army has available, so positive
    /// results are still missing and zero or negative ones are covered. For example, needs of 10
    /// and 4 with 12 of the first type available give -2 and 4. A unitID listed twice makes
    /// Dictionary.Add throw.
    /// </summary>
    public Dictionary<string,int> GetNeededForces(TheatreParticipator theatreParticipator, bool asInitiator)
    {
        Dictionary<string, int> missingNeededForces = new Dictionary<string, int>();
        TheatreArmy theatreArmy = theatreParticipator.CurrentArmy;
        TheatreOfWar.ConflictSide conflictSide = theatreParticipator.ConflictSide;

        List<NeededForce> neededForces = null;

        if (asInitiator)
        {
            neededForces = this.neededAttackForces;
        }
        else
        {
            neededForces = this.neededDefenceForces;
        }

        for (int i = 0; i < neededForces.Count; i++)
        {
            missingNeededForces.Add(neededForces[i].unitID, neededForces[i].number);
        }

        // Counts the matches still expected, so the scan can stop once every required type has
        // been subtracted.
        int applyable = missingNeededForces.Count;

        List<TheatreUnits> availableUnits = theatreArmy.GetTheatreUnits();

        for (int i = 0; i < availableUnits.Count; i++)
        {
            MilitaryUnit militaryUnit = availableUnits[i].UnitDefinition;
            if (missingNeededForces.ContainsKey(militaryUnit.id))
            {
                missingNeededForces[militaryUnit.id] -= availableUnits[i].AvailableUnits;
                applyable--;

                if (applyable <= 0)
                    break;
            }
        }
        availableUnits.Clear();

        return missingNeededForces;
    }

    /// <summary>
    /// One requirement entry: unitID to match, number as the cap for the damage methods and the
    /// required count for GetNeededForces, and modifier as a power factor or a damage add-on.
    /// </summary>
    [Serializable]
    public class NeededForce
    {
        public string unitID;
        public int number;
        public int modifier;

        [HideInInspector]
        public int idx;
    }

    #region private methods

    /// <summary>
    /// Sums the units of each listed type, weighted by modifiers. With bonuses, a positive list
    /// modifier is added to the bonus (5 units, modifier 2, bonus 3 give 25); a bonus alone is used
    /// as the factor; with neither, each unit counts once. Types the army lacks add 0.
    /// </summary>
    private int GetUnitPower(Dictionary<string, int> bonusModifiers, List<TheatreUnits> availableUnits, List<NeededForce> neededForcesList)
    {
        int summedUpForce = 0;

        // An empty dictionary takes the plain path, the same as null.
        if (bonusModifiers != null && bonusModifiers.Count > 0)
        {
            for (int i = 0; i < neededForcesList.Count; i++)
            {
                int globalModifier = 0;

                if (bonusModifiers.ContainsKey(neededForcesList[i].unitID))
                {
                    globalModifier = bonusModifiers[neededForcesList[i].unitID];
                }

                if (neededForcesList[i].modifier > 0)
                {
                    summedUpForce += (GetUnitAmount(availableUnits, neededForcesList[i])) * (neededForcesList[i].modifier + globalModifier);
                }
                else if (globalModifier > 0)
                {
                    summedUpForce += (GetUnitAmount(availableUnits, neededForcesList[i])) * globalModifier;
                }
                else
                {
                    summedUpForce += (GetUnitAmount(availableUnits, neededForcesList[i]));
                }
            }
        }
        else
        {
            for (int i = 0; i < neededForcesList.Count; i++)
            {
                if (neededForcesList[i].modifier > 0)
                {
                    summedUpForce += (GetUnitAmount(availableUnits, neededForcesList[i])) * neededForcesList[i].modifier;
                }
                else
                {
                    summedUpForce += (GetUnitAmount(availableUnits, neededForcesList[i]));
                }
            }
        }

        return summedUpForce;
    }

    /// <summary>
    /// For each listed type the army fields, multiplies its available units by a modifier. The
    /// modifier is the list modifier or a replacing bonus, plus the unit's TotalAttackMod and
    /// versus bonuses against the opposing types. For example, 4 units with modifier 2, attack mod
    /// 1 and versus 3 contribute 24.
    /// </summary>
    private int GetUnitPowerWithModifiers(Dictionary<string, int> bonusModifiers, List<TheatreUnits> availableUnits, List<NeededForce> neededForcesList, List<NeededForce> neededOpponentForces)
    {
        int summedUpForce = 0;

        bool hasBonusModifiers = bonusModifiers != null && bonusModifiers.Count > 0;
        WorldDataProvider worldData = GlobalManager.Instance.WorldData;

        for (int i = 0; i < neededForcesList.Count; i++)
        {
            int unitModifier = neededForcesList[i].modifier;

            TheatreUnits targetTheatreUnits = null;
            for (int x = 0; x < availableUnits.Count; x++)
            {
                if (availableUnits[x].UnitDefinition.id == neededForcesList[i].unitID)
                {
                    targetTheatreUnits = availableUnits[x];
                    break;
                }
            }

            if (targetTheatreUnits == null)
                continue;

            int unitsNumber = targetTheatreUnits.AvailableUnits;

            // Here a bonus replaces the list modifier instead of adding to it, unlike in
            // GetUnitPower.
            if (hasBonusModifiers && bonusModifiers.ContainsKey(neededForcesList[i].unitID))
            {
                unitModifier = bonusModifiers[neededForcesList[i].unitID];
            }

            // A group without a player makes the whole method return 0, discarding what earlier
            // entries added.
            if (targetTheatreUnits == null || targetTheatreUnits.Player == null)
                return 0;

            ArmyUnit translatedUnit = targetTheatreUnits.PlayerArmy.GetUnit(targetTheatreUnits.UnitDefinition);
            unitModifier += translatedUnit.TotalAttackMod;

            // Each opponent type adds the unit's offensive versus value when its definition lists
            // one, plus the army unit's bonus against that type when world data knows it.
            for (int j = 0; j < neededOpponentForces.Count; j++)
            {
                string neededForceUnitID = neededOpponentForces[j].unitID;
                MilitaryUnit.UnitVersusBattleModifier specialBattleModifier = null;

                for (int x = 0; x < targetTheatreUnits.UnitDefinition.battleModyfier.Count; x++)
                {
                    if(targetTheatreUnits.UnitDefinition.battleModyfier[x].unitID == neededForceUnitID)
                    {
                        specialBattleModifier = targetTheatreUnits.UnitDefinition.battleModyfier[x];
                        break;
                    }
                }

                if (specialBattleModifier != null)
                {
                    unitModifier += specialBattleModifier.offensive;
                }

                MilitaryUnit targetUnit = worldData.GetUnit(neededOpponentForces[j].unitID);
                if (targetUnit != null)
                {
                    unitModifier += translatedUnit.GetBonusAttackMod(targetUnit);
                }
            }

            // This loop walks the attack list unless it is already the opponent list, so for the
            // attacker (who passes neededAttackForces as own list) the versus-bonuses are taken
            // against its own unit types as well.
            for (int j = 0; neededOpponentForces != neededAttackForces && j < neededAttackForces.Count; j++)
            {
                MilitaryUnit.UnitVersusBattleModifier specialBattleModifier = null;

                for (int x = 0; x < targetTheatreUnits.UnitDefinition.battleModyfier.Count; x++)
                {
                    if (targetTheatreUnits.UnitDefinition.battleModyfier[x].unitID == neededAttackForces[j].unitID)
                    {
                        specialBattleModifier = targetTheatreUnits.UnitDefinition.battleModyfier[x];
                        break;
                    }
                }

                if (specialBattleModifier != null)
                {
                    unitModifier += specialBattleModifier.offensive;
                }

                MilitaryUnit targetUnit = worldData.GetUnit(neededAttackForces[j].unitID);
                if (targetUnit != null)
                {
                    unitModifier += translatedUnit.GetBonusAttackMod(targetUnit);
                }
            }

            // Only an exact 0 falls back to counting each unit once; a negative total makes the
            // entry subtract from the sum.
            if (unitModifier != 0)
            {
                summedUpForce += unitsNumber * unitModifier;
            }
            else
            {
                summedUpForce += unitsNumber;
            }
        }

        return summedUpForce;
    }

    /// <summary>
    /// For each defending type and each attacking type the opponent fields, adds per-unit damage
    /// times the defender count capped at the entry's number. Per-unit damage is the versus value
    /// or the global default, plus the static bonus, list modifier, TotalAttackMod and the bonus
    /// against that attacker type. For example, default 1 and modifier 2 give 3; 3 defenders
    /// against two attacking types give 18.
    /// </summary>
    private float GetDamageInOperationAsDefender(TheatreParticipator defender, TheatreParticipator opponent)
    {
        float damageFromDefeneder = 0f;

        float unitsBaseDamage = GlobalManager.Instance.war.defaultUnitDamage;

        TheatreArmy defenderTheatreArmy = defender.CurrentArmy;
        Army defenderArmy = defender.Player.Army;

        List<Operation.NeededForce> staticBonuses = null;

        OperationOfWar currentOperation = defender.CurrentOperation;
        // Unlike CalculateForcesRatio, static bonuses here require the operation to have been
        // started.
        if (currentOperation != null && currentOperation.WasStarted)
        {
            Operation operationDefinition = currentOperation.OperationDefinition;
            if (operationDefinition.isStaticOperation)
            {
                staticBonuses = operationDefinition.neededAttackForces;
            }
        }

        for (int i = 0; i < this.neededDefenceForces.Count; i++)
        {
            TheatreUnits theatreUnit = defender.CurrentArmy.GetUnits(this.neededDefenceForces[i].unitID);
            // Unit types the defender does not field are skipped, as in the attacker path.
            if (theatreUnit == null)
                continue;
            // Clamping caps counted units at the listed number, so extra units add no damage and a
            // negative count becomes 0.
            int unitNumber = Mathf.Clamp(theatreUnit.AvailableUnits, 0, this.neededDefenceForces[i].number);

            if (unitNumber == 0)
                continue;

            float unitBaseDamage = unitsBaseDamage;
            ArmyUnit defenceUnit = defenderArmy.GetUnit(theatreUnit.UnitDefinition);

            float staticOperationBonus = 0f;

            if (staticBonuses != null)
            {
                Operation.NeededForce staticBonusNeededForce = null;

                for (int j = 0; j < staticBonuses.Count; j++)
                {
                    if (staticBonuses[j].unitID == this.neededDefenceForces[i].unitID)
                    {
                        staticBonusNeededForce = staticBonuses[j];
                        break;
                    }
                }

                if (staticBonusNeededForce != null)
                {
                    staticOperationBonus = staticBonusNeededForce.modifier;
                }
            }

            for (int j = 0; j < this.neededAttackForces.Count; j++)
            {
                MilitaryUnit.UnitVersusBattleModifier specialBattleModifier = null;

                for (int x = 0; x < theatreUnit.UnitDefinition.battleModyfier.Count; x++)
                {
                    if (theatreUnit.UnitDefinition.battleModyfier[x].unitID == this.neededAttackForces[j].unitID)
                    {
                        specialBattleModifier = theatreUnit.UnitDefinition.battleModyfier[x];
                        break;
                    }
                }

                // The versus value replaces the default rather than adding to it, and is reset
                // every iteration so the add-ons below do not pile up across opponent types.
                if (specialBattleModifier != null)
                {
                    unitBaseDamage = specialBattleModifier.offensive;
                }
                else
                {
                    unitBaseDamage = unitsBaseDamage;
                }

                TheatreUnits opponentTheatreUnit = opponent.CurrentArmy.GetUnits(this.neededAttackForces[j].unitID);
                // Attacking types not on the field add nothing, so a defender facing none of the
                // listed attackers deals 0, which GetAdvantage turns into 1.
                if (opponentTheatreUnit == null)
                    continue;
                int oponentsNumer = Mathf.Clamp(opponentTheatreUnit.AvailableUnits, 0, this.neededAttackForces[j].number);

                unitBaseDamage += staticOperationBonus;
                unitBaseDamage += neededDefenceForces[i].modifier;
                unitBaseDamage += defenceUnit.TotalAttackMod;
                unitBaseDamage += defenceUnit.GetBonusAttackMod(opponentTheatreUnit.UnitDefinition);

                damageFromDefeneder += unitBaseDamage * unitNumber;
            }
        }

        return damageFromDefeneder;
    }

    /// <summary>
    /// Mirrors the defender calculation with the lists swapped and no static bonuses. An attacker
    /// without a player or army deals 0, which GetAdvantage turns into 0.
    /// </summary>
    private float GetDamageInOperationAsAttacker(TheatreParticipator attacker, TheatreParticipator opponent)
    {
        if (attacker.Player == null || attacker.Player.Army == null)
            return 0;

        float attackForce = 0f;

        float unitsBaseDamage = GlobalManager.Instance.war.defaultUnitDamage;
        TheatreArmy attackerTheatreArmy = attacker.CurrentArmy;
        Army attackerArmy = attacker.Player.Army;
        float lackOfTransportModifier = GlobalManager.Instance.war.lackOfTransportUnitsModifier;

        for (int i = 0; i < this.neededAttackForces.Count; i++)
        {
            TheatreUnits theatreUnit = attacker.CurrentArmy.GetUnits(this.neededAttackForces[i].unitID);

            if (theatreUnit == null)
                continue;

            int unitNumber = Mathf.Clamp(theatreUnit.AvailableUnits, 0, this.neededAttackForces[i].number);

            if (unitNumber == 0)
                continue;

            float unitBaseDamage = unitsBaseDamage;
            ArmyUnit attackUnit = attackerArmy.GetUnit(theatreUnit.UnitDefinition);
            

            for (int j = 0; j < this.neededDefenceForces.Count; j++)
            {
                MilitaryUnit.UnitVersusBattleModifier specialBattleModifier = null;

                for (int x = 0; x < theatreUnit.UnitDefinition.battleModyfier.Count; x++)
                {
                    if (theatreUnit.UnitDefinition.battleModyfier[x].unitID == this.neededDefenceForces[j].unitID)
                    {
                        specialBattleModifier = theatreUnit.UnitDefinition.battleModyfier[x];
                        break;
                    }
                }

                if (specialBattleModifier != null)
                {
                    unitBaseDamage = specialBattleModifier.offensive;
                }
                else
                {
                    unitBaseDamage = unitsBaseDamage;
                }

                TheatreUnits opponentTheatreUnit = opponent.CurrentArmy.GetUnits(this.neededDefenceForces[j].unitID);
                if (opponentTheatreUnit == null)
                    continue;
                int oponentsNumer = Mathf.Clamp(opponentTheatreUnit.AvailableUnits, 0, this.neededDefenceForces[j].number);

                unitBaseDamage += neededAttackForces[i].modifier;
                unitBaseDamage += attackUnit.TotalAttackMod;
                unitBaseDamage += attackUnit.GetBonusAttackMod(opponentTheatreUnit.UnitDefinition);

                // The transport modifier is added once per opponent type while the army still
                // needs transport and has none available; its value comes from the global war
                // settings.
                if (attackerTheatreArmy.IsFurtherTransportRequired && !attackerTheatreArmy.TransportUnitsAvailable())
                {
                    unitBaseDamage += lackOfTransportModifier;
                }

                attackForce += unitBaseDamage * unitNumber;
            }
        }

        return attackForce;
    }

    /// <summary>
    /// Returns UnitsAmount of the first group matching the entry's unitID, or 0. Unlike the damage
    /// methods, it uses the full amount rather than AvailableUnits and ignores number.
    /// </summary>
    private int GetUnitAmount(List<TheatreUnits> unitList, NeededForce neededForce)
    {
        int amount = 0;

        for (int i=0; i < unitList.Count; i++)
        {
            if(unitList[i].UnitDefinition.id == neededForce.unitID)
            {
                amount += unitList[i].UnitsAmount;
                break;
            }
        }

        return amount;
    }
    #endregion
}
