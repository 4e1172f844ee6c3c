/*
 * Models one war between two sides, each represented by a leader whose block members
 * (PlayersInBlock) all take part. It keeps the cross-side relation modifiers, stock-exchange
 * embargoes, InWarWith lists and peace negotiations in step with that membership. WarStart and
 * WarEnd apply and undo those effects, while CountryJointToBlock and CountryLeaveBlock patch them
 * for one country whose block changes mid-war. CalculateTravelPossibilities derives the
 * land-border, sea-path and minimal-distance values that decide whether theatre armies need
 * transport. A war is persisted through ISerializable or through SaveObject/LoadObject, both
 * storing leader ids rather than leader objects, so ReloadReferences must run afterwards to
 * resolve leaders, theatre, terrorism and nuclear preparations and negotiations, and to reapply
 * relation modifiers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class War : iSaver, ISerializable
{
	/// <summary>
	/// Saved snapshot of one side's nuclear attack preparation; it only lives between loading and
	/// ReloadReferences, where LoadNuclearAttack matches it back to a live attack by AttackID.
	/// </summary>
	private class NuclearAttackInfo
	{
		public string AttackID { get; set; }

		public int DaysToActivation { get; set; }

		public int WarheadsUsed { get; set; }
	}

	/// <summary>
	/// True when the human player takes part; raised by AddCoutryToWar and UpdatePlayerReferences
	/// and recomputed from scratch by CountryLeaveBlock.
	/// </summary>
	private bool isPlayerWar;

	/// <summary>
	/// Whether attacker-side and defender-side territory touches. CalculateTravelPossibilities
	/// writes it, the riot and terrorism theatre starts force it, and when it is false
	/// UpdateBorderInfoForArmy marks theatre armies as needing transport units.
	/// </summary>
	private bool isLandBorderBetween;

	private bool isSeaPathBetween;

	/// <summary>
	/// Shortest distance from an attacker province to a defender province that has a land
	/// connection to its capital; stays float.MaxValue when no pair qualifies.
	/// </summary>
	private float minimalDistanceBetween;

	/// <summary>
	/// Leaders are not stored as objects; ReloadReferences rebuilds them from the id and
	/// temporary-flag fields below.
	/// </summary>
	[NonSerialized]
	private GlobalPlayer attackersLider;

	[NonSerialized]
	private GlobalPlayer defendersLider;

	/// <summary>
	/// The theatre is stored by explicit calls in GetObjectData and SaveObject; after loading it
	/// still has to be linked back to this war by ReloadReferences.
	/// </summary>
	[NonSerialized]
	private TheatreOfWar warTheatre;

	/// <summary>
	/// Set by FinishTheatre while a theatre exists; the theatre keeps running until EndTheatre.
	/// </summary>
	private bool theatreFinish;

	private bool isInternalWar;

	private bool isTerrorWar;

	/// <summary>
	/// Rebuilt by WarStart or ReloadReferences; across a save only its DayWhenBeReadyToProposed
	/// survives, through the cooldown fields.
	/// </summary>
	[NonSerialized]
	private PeaceNegotiation peaceNegotiationAttacker;

	[NonSerialized]
	private PeaceNegotiation peaceNegotiationDefender;

	private int dayWhenStarted;

	/// <summary>
	/// Saved identity of the attacker leader: ReloadReferences uses the flag to choose between the
	/// regular and the temporary player lookup for attackerID.
	/// </summary>
	private bool attackerTemporary;

	private int attackerID;

	private bool defenderTemporary;

	private int defenderID;

	/// <summary>
	/// DayWhenBeReadyToProposed values held from loading until ReloadReferences copies them into
	/// the rebuilt negotiations; 0 when no negotiation existed at save time.
	/// </summary>
	private int negotiationCooldownAttacker;

	private int negotiationCooldownDefender;

	private Dictionary<GlobalPlayer, List<GlobalPlayer>> stockExchangeEmbargoDictionary = new Dictionary<GlobalPlayer, List<GlobalPlayer>>();

	/// <summary>
	/// Keys for SerializationInfo entries; the serialization constructor and GetObjectData spell
	/// the same text as string literals, so both must agree on each key.
	/// </summary>
	private const string IS_PLAYER_WAR = "IS_PLAYER_WAR";

	private const string IS_LAND_BORDER = "IS_LAND_BORDER";

	private const string IS_SEA_PATH = "IS_SEA_PATH";

	private const string MINIMAL_DISTANCE = "MINIMAL_DISTANCE";

	private const string ATTACKER_ID = "ATTACKER_ID";

	private const string ATTACKER_IS_TEMPORARY = "ATTACKER_IS_TEMPORARY";

	private const string DEFENDER_ID = "DEFENDER_ID";

	private const string DEFENDER_IS_TEMPORARY = "DEFENDER_IS_TEMPORARY";

	private const string WAR_THEATRE = "WAR_THEATRE";

	private const string THEATRE_FINISH = "THEATRE_FINISH";

	private const string IS_INTERNAL_WAR = "IS_INTERNAL_WAR";

	private const string IS_TERROR_WAR = "IS_TERROR_WAR";

	private const string DAY_WHEN_STARTED = "DAY_WHEN_STARTED";

	private const string PEACE_NEGOTIATON_ATTACKER = "PEACE_NEGOTIATON_ATTACKER";

	private const string PEACE_NEGOTIATON_DEFENDER = "PEACE_NEGOTIATON_DEFENDER";

	private const string CURR_TERRORISM_PREPARATION = "CURR_TERRORISM_PREPARATION";

	private const string HAVE_TERRORISM = "HAVE_TERRORISM";

	private const string TERRORISM_MANAGER_ID = "TERRORISM_MANAGER_ID";

	private const string TERRORISM_PROVINCE_ID = "TERRORISM_PROVINCE_ID";

	private const string NEGOTIATION_ATTACKER_COOLDOWN = "NEGOTIATION_ATTACKER_COOLDOWN";

	private const string NEGOTIATION_DEFNDER_COOLDOWN = "NEGOTIATION_DEFNDER_COOLDOWN";

	private const string ATTACKER = "ATTACKER";

	private const string DEFENDER = "DEFENDER";

	/// <summary>
	/// Templates filled with ATTACKER or DEFENDER; for example the attacker's attack id is stored
	/// under "ATTACKER_ATTACK_ID".
	/// </summary>
	private const string IS_PREPARATION_SET = "{0}_IS_PREPARATION_SET";

	private const string NUCLEAR_ATTACK_ID = "{0}_ATTACK_ID";

	private const string DAYS_TO_ACTIVATION = "{0}_DAYS_TO_ACTIVATION";

	private const string USED_WARHEADS = "{0}_USED_WARHEADS";

	private const string EMBARGO_LIST_COUNT = "EMBARGO_LIST_COUNT";

	private const string WAR_EMBARGO_LIST_ID = "WAR_EMBARGO_LIST_ID_{0}";

	private const string WAR_EMBARGO_LIST_COUNT = "WAR_EMBARGO_LIST_COUNT_{0}";

	private const string WAR_EMBARGO_ELEMENT = "WAR_EMBARGO_ELEMENT_{0}_{1}";

	public bool IsPlayerWar
	{
		get
		{
			return isPlayerWar;
		}
	}

	public bool IsLandBorderBetween
	{
		get
		{
			return isLandBorderBetween;
		}
	}

	public bool IsSeaPathBetween
	{
		get
		{
			return isSeaPathBetween;
		}
	}

	public float MinimalDistanceBetween
	{
		get
		{
			return minimalDistanceBetween;
		}
	}

	public GlobalPlayer AttackersLider
	{
		get
		{
			return attackersLider;
		}
		private set
		{
			attackersLider = value;
		}
	}

	public GlobalPlayer DefendersLider
	{
		get
		{
			return defendersLider;
		}
		set
		{
			defendersLider = value;
		}
	}

	public TheatreOfWar Theatre
	{
		get
		{
			return warTheatre;
		}
	}

	public bool TheatreFinish
	{
		get
		{
			return theatreFinish;
		}
	}

	public bool IsInternalWar
	{
		get
		{
			return isInternalWar;
		}
		set
		{
			isInternalWar = value;
		}
	}

	public bool IsTerrorWar
	{
		get
		{
			return isTerrorWar;
		}
		set
		{
			isTerrorWar = value;
		}
	}

	public PeaceNegotiation PeaceNegotiationAttacker
	{
		get
		{
			return peaceNegotiationAttacker;
		}
	}

	public PeaceNegotiation PeaceNegotiationDefender
	{
		get
		{
			return peaceNegotiationDefender;
		}
	}

	/// <summary>
	/// Terrorism preparation tied to this war. After loading it is an empty placeholder until
	/// ReloadReferences swaps in the live one found through TerrorismManagerID and
	/// TerrorismProvinceID.
	/// </summary>
	public TerrorismManager.TerrorismPreparation CurrentTerrorism { get; set; }

	public string TerrorismManagerID { get; set; }

	public string TerrorismProvinceID { get; set; }

	/// <summary>
	/// Nuclear info read from a save, null when that side had no preparation for this war; consumed
	/// by LoadNuclearAttack during ReloadReferences.
	/// </summary>
	private NuclearAttackInfo AttackerNuclearInfo { get; set; }

	private NuclearAttackInfo DefenderNuclearInfo { get; set; }

	public int DayWhenStarted
	{
		get
		{
			return dayWhenStarted;
		}
		private set
		{
			dayWhenStarted = value;
		}
	}

	/// <summary>
	/// Both leaders present; WarStart and the negotiation lookups do nothing until this holds.
	/// </summary>
	public bool WarWasSetup
	{
		get
		{
			return AttackersLider != null && DefendersLider != null;
		}
	}

	public War()
	{
	}

	/// <summary>
	/// Fills only plain fields and saved ids; leaders, negotiations and the live terrorism
	/// preparation are left for ReloadReferences.
	/// </summary>
	public War(SerializationInfo info, StreamingContext context)
	{
		isPlayerWar = info.GetBoolean("IS_PLAYER_WAR");
		isLandBorderBetween = info.GetBoolean("IS_LAND_BORDER");
		isSeaPathBetween = info.GetBoolean("IS_SEA_PATH");
		minimalDistanceBetween = info.GetSingle("MINIMAL_DISTANCE");
		theatreFinish = info.GetBoolean("THEATRE_FINISH");
		IsInternalWar = info.GetBoolean("IS_INTERNAL_WAR");
		IsTerrorWar = info.GetBoolean("IS_TERROR_WAR");
		DayWhenStarted = info.GetInt32("DAY_WHEN_STARTED");
		// The flag only says a terrorism preparation existed; an empty preparation marks it until
		// ReloadReferences resolves the real one.
		bool @boolean = info.GetBoolean("HAVE_TERRORISM");
		if (@boolean)
		{
			CurrentTerrorism = new TerrorismManager.TerrorismPreparation();
			TerrorismManagerID = info.GetString("TERRORISM_MANAGER_ID");
			TerrorismProvinceID = info.GetString("TERRORISM_PROVINCE_ID");
		}
		attackerTemporary = info.GetBoolean("ATTACKER_IS_TEMPORARY");
		attackerID = info.GetInt32("ATTACKER_ID");
		defenderTemporary = info.GetBoolean("DEFENDER_IS_TEMPORARY");
		defenderID = info.GetInt32("DEFENDER_ID");
		warTheatre = (TheatreOfWar)info.GetValue("WAR_THEATRE", typeof(TheatreOfWar));
		negotiationCooldownAttacker = info.GetInt32("NEGOTIATION_ATTACKER_COOLDOWN");
		negotiationCooldownDefender = info.GetInt32("NEGOTIATION_DEFNDER_COOLDOWN");
		// Leaders are still null at this point; the entries are located by the ATTACKER/DEFENDER
		// key prefix alone.
		AttackerNuclearInfo = LoadNuclearAttackInfo("ATTACKER", AttackersLider, info);
		DefenderNuclearInfo = LoadNuclearAttackInfo("DEFENDER", DefendersLider, info);
	}

	/// <summary>
	/// Binary counterpart of the serialization constructor. The read order must match SaveObject
	/// exactly: flags, start day, terrorism block, attacker, defender, theatre marker and theatre,
	/// cooldowns, then attacker and defender nuclear info.
	/// </summary>
	internal void LoadObject(BinaryReader reader)
	{
		isPlayerWar = reader.ReadBoolean();
		isLandBorderBetween = reader.ReadBoolean();
		isSeaPathBetween = reader.ReadBoolean();
		minimalDistanceBetween = reader.ReadSingle();
		theatreFinish = reader.ReadBoolean();
		IsInternalWar = reader.ReadBoolean();
		IsTerrorWar = reader.ReadBoolean();
		DayWhenStarted = reader.ReadInt32();
		bool hasTerrorism = reader.ReadBoolean();
		if (hasTerrorism)
		{
			// Empty placeholder, as in the serialization constructor; ReloadReferences replaces it
			// with the live preparation or clears its manager.
			CurrentTerrorism = new TerrorismManager.TerrorismPreparation();
			TerrorismManagerID = reader.ReadString();
			TerrorismProvinceID = reader.ReadString();
		}
		attackerTemporary = reader.ReadBoolean();
		attackerID = reader.ReadInt32();
		defenderTemporary = reader.ReadBoolean();
		defenderID = reader.ReadInt32();
		// SaveObject writes a marker before the theatre; a war saved without a theatre loads with none.
		if (reader.ReadBoolean())
		{
			warTheatre = new TheatreOfWar();
			warTheatre.LoadObject(reader);
		}
		negotiationCooldownAttacker = reader.ReadInt32();
		negotiationCooldownDefender = reader.ReadInt32();
		// Attacker then defender, matching the order SaveObject writes them; leaders are still
		// unresolved here.
		AttackerNuclearInfo = LoadNuclearAttackInfo(AttackersLider, reader);
		DefenderNuclearInfo = LoadNuclearAttackInfo(DefendersLider, reader);
	}

	/// <summary>
	/// Recomputes the travel values; both leaders must be set because CalculateTravelPossibilities
	/// dereferences them.
	/// </summary>
	public void CheckSimpleWar()
	{
		CalculateTravelPossibilities();
	}

	/// <summary>
	/// Post-load step: resolves both leaders by id, relinks the theatre, restores nuclear and
	/// terrorism preparations, rebuilds the negotiations with their saved cooldowns and reapplies
	/// war and alliance relation modifiers and embargoes. It must run after all players and
	/// terrorism managers exist, since every lookup goes through GlobalManager.
	/// </summary>
	public void ReloadReferences()
	{
		CountriesProvider countries = GlobalManager.Instance.Countries;
		if (!attackerTemporary)
		{
			attackersLider = countries.GetPlayerFromId(attackerID);
		}
		else
		{
			attackersLider = countries.GetTemoraryPlayerFromId(attackerID);
		}
		if (!defenderTemporary)
		{
			defendersLider = countries.GetPlayerFromId(defenderID);
		}
		else
		{
			defendersLider = countries.GetTemoraryPlayerFromId(defenderID);
		}
		// Nuclear preparations are only restored when a theatre exists, and only after the leaders
		// above are resolved, because the lookup goes through each leader's NuclearPotential.
		if (Theatre != null)
		{
			Theatre.War = this;
			Theatre.ReloadReferences(this);
			LoadNuclearAttack(AttackersLider, AttackerNuclearInfo);
			LoadNuclearAttack(DefendersLider, DefenderNuclearInfo);
		}
		if (CurrentTerrorism != null)
		{
			// The manager is found by UniqueId and the preparation by the saved province id; if
			// the province lookup or the dictionary lookup fails, the manager is cleared, so the
			// next save writes HAVE_TERRORISM as false.
			CurrentTerrorism.CurrentTerrorismManager = GlobalManager.Instance.terrorism.Find((TerrorismManager obj) => obj.UniqueId == TerrorismManagerID);
			TerrorismManager currentTerrorismManager = CurrentTerrorism.CurrentTerrorismManager;
			if (currentTerrorismManager != null)
			{
				PlayerProvince playerProvinceById = GlobalManager.Instance.Countries.GetPlayerProvinceById(TerrorismProvinceID);
				TerrorismManager.TerrorismPreparation value = null;
				if (playerProvinceById != null && currentTerrorismManager.RunningTerrorismPreparation.TryGetValue(playerProvinceById, out value))
				{
					CurrentTerrorism = value;
				}
				else
				{
					CurrentTerrorism.CurrentTerrorismManager = null;
				}
			}
		}
		// Negotiations are recreated fresh and then given the saved cooldown days, which were
		// saved as 0 when no negotiation existed.
		peaceNegotiationAttacker = new PeaceNegotiation(this, AttackersLider);
		peaceNegotiationDefender = new PeaceNegotiation(this, DefendersLider);
		peaceNegotiationAttacker.DayWhenBeReadyToProposed = negotiationCooldownAttacker;
		peaceNegotiationDefender.DayWhenBeReadyToProposed = negotiationCooldownDefender;
		// Relation modifiers and embargoes are not part of the war's own saved data, so they are
		// reapplied here exactly as WarStart applies them.
		ApplyWarRelationBetweenEnemyCountries(AttackersLider, DefendersLider, true);
		ApplyAlianceRelationBetweenCountriesInWar(AttackersLider, true);
		ApplyAlianceRelationBetweenCountriesInWar(DefendersLider, true);
	}

	/// <summary>
	/// Both leaders must be non-null because their IsTemporaryPlayer and ID are read without
	/// checks; the theatre is stored as a nested object under WAR_THEATRE.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("IS_PLAYER_WAR", isPlayerWar);
		info.AddValue("IS_LAND_BORDER", isLandBorderBetween);
		info.AddValue("IS_SEA_PATH", isSeaPathBetween);
		info.AddValue("MINIMAL_DISTANCE", minimalDistanceBetween);
		info.AddValue("ATTACKER_IS_TEMPORARY", AttackersLider.IsTemporaryPlayer);
		info.AddValue("ATTACKER_ID", AttackersLider.ID);
		info.AddValue("DEFENDER_IS_TEMPORARY", DefendersLider.IsTemporaryPlayer);
		info.AddValue("DEFENDER_ID", DefendersLider.ID);
		info.AddValue("WAR_THEATRE", warTheatre);
		info.AddValue("THEATRE_FINISH", theatreFinish);
		info.AddValue("IS_INTERNAL_WAR", IsInternalWar);
		info.AddValue("IS_TERROR_WAR", IsTerrorWar);
		info.AddValue("DAY_WHEN_STARTED", DayWhenStarted);
		// A preparation without a manager is saved as no terrorism; otherwise the manager's
		// UniqueId and the preparation's province id are what ReloadReferences later uses to find
		// it.
		if (CurrentTerrorism != null && CurrentTerrorism.CurrentTerrorismManager != null)
		{
			info.AddValue("HAVE_TERRORISM", true);
			info.AddValue("TERRORISM_MANAGER_ID", CurrentTerrorism.CurrentTerrorismManager.UniqueId);
			info.AddValue("TERRORISM_PROVINCE_ID", CurrentTerrorism.Province.Prov.id);
		}
		else
		{
			info.AddValue("HAVE_TERRORISM", false);
		}
		if (peaceNegotiationAttacker != null)
		{
			info.AddValue("NEGOTIATION_ATTACKER_COOLDOWN", peaceNegotiationAttacker.DayWhenBeReadyToProposed);
		}
		else
		{
			info.AddValue("NEGOTIATION_ATTACKER_COOLDOWN", 0);
		}
		if (peaceNegotiationDefender != null)
		{
			info.AddValue("NEGOTIATION_DEFNDER_COOLDOWN", peaceNegotiationDefender.DayWhenBeReadyToProposed);
		}
		else
		{
			info.AddValue("NEGOTIATION_DEFNDER_COOLDOWN", 0);
		}
		// Nuclear entries come last, each side under its own prefix.
		SaveNuclearAttack("ATTACKER", AttackersLider, info);
		SaveNuclearAttack("DEFENDER", DefendersLider, info);
	}

	/// <summary>
	/// The write order here is the format LoadObject reads, so a change on one side must be
	/// mirrored on the other; both leaders must be set.
	/// </summary>
	internal void SaveObject(BinaryWriter writer)
	{
		writer.Write(isPlayerWar);
		writer.Write(isLandBorderBetween);
		writer.Write(isSeaPathBetween);
		writer.Write(minimalDistanceBetween);
		writer.Write(theatreFinish);
		writer.Write(IsInternalWar);
		writer.Write(IsTerrorWar);
		writer.Write(DayWhenStarted);
		if (CurrentTerrorism != null && CurrentTerrorism.CurrentTerrorismManager != null)
		{
			writer.Write(true);
			writer.Write(CurrentTerrorism.CurrentTerrorismManager.UniqueId);
			writer.Write(CurrentTerrorism.Province.Prov.id);
		}
		else
		{
			writer.Write(false);
		}
		writer.Write(AttackersLider.IsTemporaryPlayer);
		writer.Write(AttackersLider.ID);
		writer.Write(DefendersLider.IsTemporaryPlayer);
		writer.Write(DefendersLider.ID);
		// A presence flag before the theatre lets LoadObject know whether a theatre follows.
		writer.Write(warTheatre != null);
		if (warTheatre != null)
		{
			warTheatre.SaveObject(writer);
		}
		if (peaceNegotiationAttacker != null)
		{
			writer.Write(peaceNegotiationAttacker.DayWhenBeReadyToProposed);
		}
		else
		{
			writer.Write(0);
		}
		if (peaceNegotiationDefender != null)
		{
			writer.Write(peaceNegotiationDefender.DayWhenBeReadyToProposed);
		}
		else
		{
			writer.Write(0);
		}
		SaveNuclearAttack(AttackersLider, writer);
		SaveNuclearAttack(DefendersLider, writer);
	}

	public void StartNew()
	{
	}

	/// <summary>
	/// Stores only the six travel and kind flags; LoadState reads them back in the same order, and
	/// leaders, theatre and negotiations are not part of this format.
	/// </summary>
	public void SaveState(BinaryWriter bw)
	{
		bw.Write(IsPlayerWar);
		bw.Write(isLandBorderBetween);
		bw.Write(isSeaPathBetween);
		bw.Write(minimalDistanceBetween);
		bw.Write(isInternalWar);
		bw.Write(isTerrorWar);
	}

	/// <summary>
	/// Mirror of SaveState: same six values in the same order.
	/// </summary>
	public void LoadState(BinaryReader br)
	{
		CountriesProvider countries = GlobalManager.Instance.Countries;
		isPlayerWar = br.ReadBoolean();
		isLandBorderBetween = br.ReadBoolean();
		isSeaPathBetween = br.ReadBoolean();
		minimalDistanceBetween = br.ReadSingle();
		isInternalWar = br.ReadBoolean();
		isTerrorWar = br.ReadBoolean();
	}

	/// <summary>
	/// Returns theatre progress for the side whose participator Player is exactly forWho; any other
	/// player, including block members that are not that participator, and a war with no theatre
	/// all give 0.
	/// </summary>
	public int GetWarState(GlobalPlayer forWho)
	{
		if (warTheatre != null)
		{
			if (forWho == warTheatre.LeftSidePlayer.Player)
			{
				return warTheatre.GetProgressForParticipator(warTheatre.LeftSidePlayer);
			}
			if (forWho == warTheatre.RightSidePlayer.Player)
			{
				return warTheatre.GetProgressForParticipator(warTheatre.RightSidePlayer);
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Matches only when the human player is the proposer itself, not merely a block member; the
	/// attacker side is checked first.
	/// </summary>
	public PeaceNegotiation GetPeaceNegotiationsByHumanPlayer()
	{
		if (!WarWasSetup)
		{
			return null;
		}
		GlobalPlayer player = GlobalManager.Instance.Player;
		if (PeaceNegotiationAttacker != null && PeaceNegotiationAttacker.PlayerPeaceProposer == player)
		{
			return PeaceNegotiationAttacker;
		}
		if (PeaceNegotiationDefender != null && PeaceNegotiationDefender.PlayerPeaceProposer == player)
		{
			return PeaceNegotiationDefender;
		}
		return null;
	}

	/// <summary>
	/// Matches any member of a side's block, so allies of a side leader get that side's
	/// negotiation; the attacker side is checked first.
	/// </summary>
	public PeaceNegotiation GetPeaceNegotiationsBy(GlobalPlayer player)
	{
		if (!WarWasSetup)
		{
			return null;
		}
		PeaceNegotiation result = null;
		if (PeaceNegotiationAttacker != null && PeaceNegotiationAttacker.PlayerPeaceProposer.PlayersInBlock.Contains(player))
		{
			result = PeaceNegotiationAttacker;
		}
		else if (PeaceNegotiationDefender != null && PeaceNegotiationDefender.PlayerPeaceProposer.PlayersInBlock.Contains(player))
		{
			result = PeaceNegotiationDefender;
		}
		return result;
	}

	/// <summary>
	/// Each member of each block records the opposing leader in InWarWith, then cross-side and
	/// same-side modifiers and embargoes are applied, travel values computed, the start day taken
	/// from the timer and both negotiations created. The setup guard matters because every step
	/// dereferences both leaders.
	/// </summary>
	public void WarStart()
	{
		if (!WarWasSetup)
		{
			return;
		}
		for (int i = 0; i < AttackersLider.PlayersInBlock.Count; i++)
		{
			AttackersLider.PlayersInBlock[i].InWarWith.Add(defendersLider);
			AttackersLider.PlayersInBlock[i].RefreshPoliticSystemParameters();
		}
		for (int j = 0; j < DefendersLider.PlayersInBlock.Count; j++)
		{
			DefendersLider.PlayersInBlock[j].InWarWith.Add(attackersLider);
			DefendersLider.PlayersInBlock[j].RefreshPoliticSystemParameters();
		}
		ApplyWarRelationBetweenEnemyCountries(AttackersLider, DefendersLider, true);
		ApplyAlianceRelationBetweenCountriesInWar(AttackersLider, true);
		ApplyAlianceRelationBetweenCountriesInWar(DefendersLider, true);
		CalculateTravelPossibilities();
		DayWhenStarted = GlobalManager.Instance.timer.GetCurentTime();
		peaceNegotiationAttacker = new PeaceNegotiation(this, AttackersLider);
		peaceNegotiationDefender = new PeaceNegotiation(this, DefendersLider);
	}

	/// <summary>
	/// secondPlayerWillBeDestroyed is passed on to skip peace treaties and after-war programs;
	/// setRelations false leaves relation modifiers and embargoes untouched. The theatre is stopped
	/// and dropped in either case.
	/// </summary>
	public void WarEnd(bool secondPlayerWillBeDestroyed = false, bool setRelations = true)
	{
		if (AttackersLider != null)
		{
			for (int i = 0; i < AttackersLider.PlayersInBlock.Count; i++)
			{
				AttackersLider.PlayersInBlock[i].InWarWith.Remove(defendersLider);
			}
		}
		if (DefendersLider != null)
		{
			for (int j = 0; j < DefendersLider.PlayersInBlock.Count; j++)
			{
				DefendersLider.PlayersInBlock[j].InWarWith.Remove(attackersLider);
			}
		}
		if (setRelations)
		{
			ApplyWarRelationBetweenEnemyCountries(AttackersLider, DefendersLider, false, secondPlayerWillBeDestroyed);
			// Alliance modifiers are cleared only when the leader's InWarWith is empty after the
			// removals above, so a block still fighting another war keeps them; the removals must
			// come first.
			if (AttackersLider != null && AttackersLider.InWarWith.Count == 0)
			{
				ApplyAlianceRelationBetweenCountriesInWar(AttackersLider, false);
			}
			if (DefendersLider != null && DefendersLider.InWarWith.Count == 0)
			{
				ApplyAlianceRelationBetweenCountriesInWar(DefendersLider, false);
			}
		}
		EndTheatre();
	}

	/// <summary>
	/// Replaces each leader with its block's leader, so a side leader who has joined a block hands
	/// the side to that block's leader. isPlayerWar is only raised here, never cleared.
	/// </summary>
	public void UpdatePlayerReferences()
	{
		AttackersLider = GetLeader(AttackersLider);
		DefendersLider = GetLeader(DefendersLider);
		if (AttackersLider != null && AttackersLider.IsHumanPlayer)
		{
			isPlayerWar = true;
		}
		if (DefendersLider != null && DefendersLider.IsHumanPlayer)
		{
			isPlayerWar = true;
		}
		if (AttackersLider != null && DefendersLider != null)
		{
			// The riot check runs first; a war with a riot leader on either side is marked
			// internal and skips the terror branch.
			if (AttackersLider.IsRiotPlayer || DefendersLider.IsRiotPlayer)
			{
				IsInternalWar = true;
			}
			else if (CurrentTerrorism != null && AttackersLider.IsTemporaryPlayer || DefendersLider.IsTemporaryPlayer)
			{
				IsTerrorWar = true;
			}
		}
	}

	/// <summary>
	/// Returns the player unchanged when it is null or not in a block.
	/// </summary>
	private GlobalPlayer GetLeader(GlobalPlayer currentPlayer)
	{
		if (currentPlayer == null || currentPlayer.MemberOfBlock == null)
		{
			return currentPlayer;
		}
		return currentPlayer.MemberOfBlock.Leader;
	}

	/// <summary>
	/// Lifts embargoes both ways for every attacker-member and defender-member pair; since
	/// HandleEmbargo acts only on active embargoes, repeated calls have no further effect.
	/// </summary>
	public void RemoveEmbargo()
	{
		for (int i = 0; i < AttackersLider.PlayersInBlock.Count; i++)
		{
			for (int j = 0; j < DefendersLider.PlayersInBlock.Count; j++)
			{
				HandleEmbargo(AttackersLider.PlayersInBlock[i], DefendersLider.PlayersInBlock[j], false);
				HandleEmbargo(DefendersLider.PlayersInBlock[j], AttackersLider.PlayersInBlock[i], false);
			}
		}
	}

	/// <summary>
	/// Walks every cross-side pair of block members; a pair without a RelationMod is skipped
	/// entirely, including its embargo handling. For example, blocks of 2 and 3 give 6 pairs, each
	/// embargoed in both directions at war start.
	/// </summary>
	private void ApplyWarRelationBetweenEnemyCountries(GlobalPlayer firstSideLeader, GlobalPlayer secondSideLeader, bool onBeginOfWar, bool secondPlayerWillBeDestroyed = false)
	{
		if (firstSideLeader == null || secondSideLeader == null)
		{
			return;
		}
		Block firstBlock = firstSideLeader.MemberOfBlock;
		Block secondBlock = secondSideLeader.MemberOfBlock;
		GlobalManager globalManager = GlobalManager.Instance;
		for (int i = 0; i < firstSideLeader.PlayersInBlock.Count; i++)
		{
			for (int j = 0; j < secondSideLeader.PlayersInBlock.Count; j++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(firstSideLeader.PlayersInBlock[i].ID, secondSideLeader.PlayersInBlock[j].ID);
				if (relationClass == null)
				{
					continue;
				}
				if (onBeginOfWar)
				{
					relationClass.InWarMod = globalManager.relations.inWarRelation;
					HandleEmbargo(firstSideLeader.PlayersInBlock[i], secondSideLeader.PlayersInBlock[j], onBeginOfWar);
					HandleEmbargo(secondSideLeader.PlayersInBlock[j], firstSideLeader.PlayersInBlock[i], onBeginOfWar);
					continue;
				}
				relationClass.InWarMod = 0f;
				// True only when each player leads its block or its side has no block;
				// SetPeaceBetween receives it to tell leader-level peace from member-level peace.
				bool leaders = (firstBlock == null || firstBlock.Leader == firstSideLeader.PlayersInBlock[i]) && (secondBlock == null || secondBlock.Leader == secondSideLeader.PlayersInBlock[j]);
				// When the second side is to be destroyed or no longer exists, no peace treaty is
				// set and embargoes stay; only the peace notification is attempted.
				if (!secondPlayerWillBeDestroyed && !secondSideLeader.NoneExist)
				{
					globalManager.war.peaceHandler.SetPeaceBetween(firstSideLeader.PlayersInBlock[i], secondSideLeader.PlayersInBlock[j], leaders, PeaceHandler.EPeaceType.AFTER_WAR);
					HandleEmbargo(firstSideLeader.PlayersInBlock[i], secondSideLeader.PlayersInBlock[j], onBeginOfWar);
					HandleEmbargo(secondSideLeader.PlayersInBlock[j], firstSideLeader.PlayersInBlock[i], onBeginOfWar);
				}
				else
				{
					ShowPeaceNotification(firstSideLeader.PlayersInBlock[i], secondSideLeader.PlayersInBlock[j]);
				}
				if (!secondPlayerWillBeDestroyed)
				{
					globalManager.programs.ImplememntHiddenProgram(firstSideLeader.PlayersInBlock[i], secondSideLeader.PlayersInBlock[j], Program.ProgramType.afterWarRelations);
				}
			}
		}
	}

	/// <summary>
	/// Pushes a NewPeace hint naming each side by block name or, outside a block, by the country's
	/// interialName; nothing is shown for internal or terror wars or when either player no longer
	/// exists.
	/// </summary>
	private void ShowPeaceNotification(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer)
	{
		if (firstPlayer == null || secondPlayer == null || firstPlayer.NoneExist || secondPlayer.NoneExist || IsInternalWar || IsTerrorWar)
		{
			return;
		}
		Block firstBlock = firstPlayer.MemberOfBlock;
		Block secondBlock = secondPlayer.MemberOfBlock;
		string firstName = ((firstBlock != null) ? firstBlock.BlockName : firstPlayer.Country.interialName);
		string secondName = ((secondBlock != null) ? secondBlock.BlockName : secondPlayer.Country.interialName);
		NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;
		HintNotification notification = new HintNotification(notificationCenter.HintsLocalizationKeys.NewPeace, firstName, secondName);
		notificationCenter.PushNotification(notification);
	}

	/// <summary>
	/// One-directional: changes firstPlayer's stock exchange against secondPlayer's, so callers
	/// pass each pair twice with the arguments swapped. Checking the current state first means an
	/// embargo is issued or lifted only when that changes it.
	/// </summary>
	private void HandleEmbargo(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, bool warStarting)
	{
		if (firstPlayer == null || secondPlayer == null)
		{
			return;
		}
		PlayerStockExchange firstStockExchange = firstPlayer.Economy.StockExchange;
		PlayerStockExchange secondStockExchange = secondPlayer.Economy.StockExchange;
		bool embargoActive = firstStockExchange.IsEmbargoActive(secondStockExchange);
		if (warStarting)
		{
			if (!embargoActive)
			{
				firstStockExchange.IssueEmbargo(secondStockExchange, false);
			}
		}
		else if (embargoActive)
		{
			firstStockExchange.RemoveEmbargo(secondStockExchange, false);
		}
	}

	/// <summary>
	/// The inner loop runs j below i, so each unordered pair is visited once: a block of 3 yields
	/// (1,0), (2,0), (2,1). At war end the modifier is zeroed and the afterAlianceRelations program
	/// is applied per pair.
	/// </summary>
	private void ApplyAlianceRelationBetweenCountriesInWar(GlobalPlayer blockLeader, bool onBeginOfWar)
	{
		if (blockLeader == null)
		{
			return;
		}
		for (int i = 0; i < blockLeader.PlayersInBlock.Count; i++)
		{
			for (int j = 0; j < i; j++)
			{
				GlobalPlayer fromIDplayer = blockLeader.PlayersInBlock[i];
				GlobalPlayer toIDplayer = blockLeader.PlayersInBlock[j];
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(fromIDplayer.ID, toIDplayer.ID);
				if (relationClass != null)
				{
					if (onBeginOfWar)
					{
						relationClass.AlianceAtWarMod = GlobalManager.Instance.relations.alianceInWarRelation;
						continue;
					}
					relationClass.AlianceAtWarMod = 0f;
					GlobalManager.Instance.programs.ImplememntHiddenProgram(fromIDplayer, toIDplayer, Program.ProgramType.afterAlianceRelations);
				}
			}
		}
	}

	/// <summary>
	/// Compares every attacker-leader province with every defender province: a matching land
	/// neighbor id sets the land border, sea access on both sides sets the sea path, and distances
	/// to defender provinces with a capital land connection give the minimum. If no direct border
	/// is found the block-wide check runs, and army transport flags are updated last.
	/// </summary>
	public void CalculateTravelPossibilities()
	{
		bool attackerHasSeaAccess = false;
		bool defenderHasSeaAccess = false;
		isLandBorderBetween = false;
		float minDistance = float.MaxValue;
		List<ProvinceOnMap> defenderProvinces = null;
		// Such a defender is measured from its first province only.
		if (DefendersLider.IsTemporaryPlayer && !DefendersLider.IsRiotPlayer && DefendersLider.Provinces.Count > 0)
		{
			defenderProvinces = new List<ProvinceOnMap>();
			defenderProvinces.Add(DefendersLider.Provinces[0].InstanceOnMap);
		}
		else
		{
			defenderProvinces = DefendersLider.ProvincesOnMap;
		}
		for (int i = 0; i < AttackersLider.ProvincesOnMap.Count; i++)
		{
			if (AttackersLider.ProvincesOnMap[i] == null)
			{
				continue;
			}
			for (int j = 0; j < defenderProvinces.Count; j++)
			{
				// Null entries and a province listed by both sides are skipped.
				if (AttackersLider.ProvincesOnMap[i] == null || AttackersLider.ProvincesOnMap[i] == defenderProvinces[j] || defenderProvinces[j] == null)
				{
					continue;
				}
				for (int k = 0; k < AttackersLider.ProvincesOnMap[i].LandNeigbors.Count; k++)
				{
					if (AttackersLider.ProvincesOnMap[i].LandNeigbors[k] != null && AttackersLider.ProvincesOnMap[i].LandNeigbors[k].Id == defenderProvinces[j].Id)
					{
						isLandBorderBetween = true;
					}
				}
				// Defender sea access is only seen through pairs reached here, so it stays false
				// when the attacker has no usable provinces.
				if (defenderProvinces[j].HaveAccessSea)
				{
					defenderHasSeaAccess = true;
				}
				float distance = Vector3.Distance(AttackersLider.ProvincesOnMap[i].Pos, defenderProvinces[j].Pos);
				// Only connected defender provinces count: with distances 40 to a connected
				// province and 25 to an unconnected one, the minimum is 40.
				if (defenderProvinces[j].HaveLandConnectionToCapital && distance < minDistance)
				{
					minDistance = distance;
				}
			}
			if (AttackersLider.ProvincesOnMap[i].HaveAccessSea)
			{
				attackerHasSeaAccess = true;
			}
		}
		// The block-wide check runs only when the leaders' own provinces do not touch.
		if (!isLandBorderBetween)
		{
			UpdateLandBorderInfo();
		}
		// Called after the land-border value is final, so the transport requirement reflects it.
		UpdateBorderInfoForArmy(AttackersLider);
		UpdateBorderInfoForArmy(DefendersLider);
		isSeaPathBetween = attackerHasSeaAccess && defenderHasSeaAccess;
		minimalDistanceBetween = minDistance;
	}

	public void RecalculateLandInfo()
	{
		CalculateTravelPossibilities();
	}

	/// <summary>
	/// Looks for adjacency between any attacker-block member and any defender-block member,
	/// scanning both lists from the end; in a terror war it also counts a border when the terrorism
	/// side's first province is owned by the other side.
	/// </summary>
	private void UpdateLandBorderInfo()
	{
		List<GlobalPlayer> attackerBlockPlayers = attackersLider.PlayersInBlock;
		List<GlobalPlayer> defenderBlockPlayers = defendersLider.PlayersInBlock;
		bool bordersFound = false;
		// Once a border is found, the inner break ends the defender scan and the continue skips
		// the remaining attackers.
		for (int i = attackerBlockPlayers.Count - 1; i >= 0; i--)
		{
			GlobalPlayer attacker = attackerBlockPlayers[i];
			if (attacker == null || bordersFound)
			{
				continue;
			}
			for (int j = defenderBlockPlayers.Count - 1; j >= 0; j--)
			{
				GlobalPlayer defender = defenderBlockPlayers[j];
				if (defender != null)
				{
					bordersFound = attacker.HasAdjacentProvinces(defender);
					if (bordersFound)
					{
						break;
					}
				}
			}
		}
		GlobalPlayer normalPlayer;
		GlobalPlayer terrorismPlayer;
		GetTerrorismPlayer(out normalPlayer, out terrorismPlayer);
		// The terror fallback reads the terrorism player's first province, so that player needs at
		// least one province here.
		if (normalPlayer != null && terrorismPlayer != null && !bordersFound)
		{
			bordersFound = terrorismPlayer.Provinces[0].Owner == normalPlayer;
		}
		isLandBorderBetween = bordersFound;
	}

	/// <summary>
	/// Only in a terror war: the defender is the terrorism side when it is a temporary player,
	/// otherwise the attacker is taken as that side; both outputs are null in any other war.
	/// </summary>
	private void GetTerrorismPlayer(out GlobalPlayer normalPlayer, out GlobalPlayer terrorismPlayer)
	{
		if (IsTerrorWar)
		{
			if (DefendersLider.IsTemporaryPlayer)
			{
				normalPlayer = AttackersLider;
				terrorismPlayer = DefendersLider;
			}
			else
			{
				normalPlayer = DefendersLider;
				terrorismPlayer = AttackersLider;
			}
		}
		else
		{
			normalPlayer = null;
			terrorismPlayer = null;
		}
	}

	/// <summary>
	/// Transport units are required for this side's theatre army exactly when there is no land
	/// border; nothing happens without a theatre or participator.
	/// </summary>
	private void UpdateBorderInfoForArmy(GlobalPlayer leader)
	{
		if (Theatre != null)
		{
			TheatreParticipator participator = Theatre.GetParticipator(leader);
			if (participator != null)
			{
				participator.CurrentArmy.IsTransportUnitRequired = !IsLandBorderBetween;
			}
		}
	}

	/// <summary>
	/// Creates the theatre from the given side; the war manager is told only when GlobalManager and
	/// its war manager are available.
	/// </summary>
	public void StartTheatre(TheatreOfWar.ConflictSide side)
	{
		warTheatre = new TheatreOfWar(this, side);
		if (GlobalManager.Instance != null && GlobalManager.Instance.war != null)
		{
			GlobalManager.Instance.war.NotifyTheatreCreated(this);
		}
	}

	public void StartRiotTheatre()
	{
		StartRiotTheatre(new List<Operation>());
	}

	/// <summary>
	/// Opens the theatre from the attacker side with a land border assumed, finds which
	/// participator is the riot player, credits the given operations as won to the other side, and
	/// copies every unit type and available count of the riot player's army into its theatre army.
	/// </summary>
	public void StartRiotTheatre(List<Operation> advantageForPlayer)
	{
		isLandBorderBetween = true;
		TheatreOfWar.ConflictSide side = TheatreOfWar.ConflictSide.Attacker;
		warTheatre = new TheatreOfWar(this, side);
		bool leftSideIsRiot = warTheatre.LeftSidePlayer.Player.IsRiotPlayer == true;
		TheatreParticipator nonRiotSide = (leftSideIsRiot ? warTheatre.RightSidePlayer : warTheatre.LeftSidePlayer);
		TheatreParticipator riotSide = (leftSideIsRiot ? warTheatre.LeftSidePlayer : warTheatre.RightSidePlayer);
		Dictionary<MilitaryUnit, ArmyUnit> units = riotSide.Player.Army.Units;
		isLandBorderBetween = true;
		for (int i = 0; i < advantageForPlayer.Count; i++)
		{
			nonRiotSide.OperationsWon.Add(advantageForPlayer[i]);
		}
		foreach (ArmyUnit value in units.Values)
		{
			riotSide.CurrentArmy.AddUnits(value.UnitDeff, value.AviableNumber, false);
		}
	}

	/// <summary>
	/// Opens the theatre from the attacker side with no land border, copies the right-side player's
	/// whole army into its theatre army, and applies the same transport-ignoring flag to both
	/// theatre armies.
	/// </summary>
	public void StartTerrorismTheatre(bool ignoreTransportRequirements = false)
	{
		warTheatre = new TheatreOfWar(this, TheatreOfWar.ConflictSide.Attacker);
		isLandBorderBetween = false;
		Army army = warTheatre.RightSidePlayer.Player.Army;
		Dictionary<MilitaryUnit, ArmyUnit> units = army.Units;
		foreach (ArmyUnit value in units.Values)
		{
			warTheatre.RightSidePlayer.CurrentArmy.AddUnits(value.UnitDeff, value.AviableNumber, true);
		}
		warTheatre.LeftSidePlayer.CurrentArmy.IgnoreTransportRequirements = ignoreTransportRequirements;
		warTheatre.RightSidePlayer.CurrentArmy.IgnoreTransportRequirements = ignoreTransportRequirements;
	}

	/// <summary>
	/// Stops the theatre before dropping the reference; WarEnd relies on this.
	/// </summary>
	public void EndTheatre()
	{
		if (warTheatre != null)
		{
			warTheatre.TheatreStop();
			warTheatre = null;
		}
	}

	/// <summary>
	/// Only sets the finish flag; the theatre stays in place.
	/// </summary>
	public void FinishTheatre()
	{
		if (warTheatre != null)
		{
			theatreFinish = true;
		}
	}

	/// <summary>
	/// Handles a country whose new block is led by a member of one side: that side is found by
	/// checking where the block leader sits, war modifiers and embargoes are set against the other
	/// side, alliance modifiers with its own side, and the side leader is refreshed. A country
	/// outside any block changes nothing.
	/// </summary>
	public void CountryJointToBlock(GlobalPlayer gp)
	{
		if (gp.MemberOfBlock == null)
		{
			return;
		}
		if (Theatre != null)
		{
			Theatre.UpdateTheatreParticlesSides();
		}
		if (AttackersLider.PlayersInBlock.Contains(gp.MemberOfBlock.Leader))
		{
			for (int i = 0; i < DefendersLider.PlayersInBlock.Count; i++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(gp.ID, DefendersLider.PlayersInBlock[i].ID);
				HandleEmbargo(gp, DefendersLider.PlayersInBlock[i], true);
				HandleEmbargo(DefendersLider.PlayersInBlock[i], gp, true);
				if (relationClass != null)
				{
					relationClass.InWarMod = GlobalManager.Instance.relations.inWarRelation;
				}
			}
			for (int j = 0; j < AttackersLider.PlayersInBlock.Count; j++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(gp.ID, AttackersLider.PlayersInBlock[j].ID);
				if (relationClass != null)
				{
					relationClass.AlianceAtWarMod = GlobalManager.Instance.relations.alianceInWarRelation;
				}
			}
			// AddAttacker sets the leader to the block leader of the joining country before the
			// theatre sides are refreshed.
			AddAttacker(gp);
			if (Theatre != null)
			{
				Theatre.UpdateTheatreSides();
				Theatre.LeftSidePlayer.BlockChanges();
			}
		}
		else if (DefendersLider.PlayersInBlock.Contains(gp.MemberOfBlock.Leader))
		{
			for (int k = 0; k < AttackersLider.PlayersInBlock.Count; k++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(gp.ID, AttackersLider.PlayersInBlock[k].ID);
				HandleEmbargo(gp, AttackersLider.PlayersInBlock[k], true);
				HandleEmbargo(AttackersLider.PlayersInBlock[k], gp, true);
				if (relationClass != null)
				{
					relationClass.InWarMod = GlobalManager.Instance.relations.inWarRelation;
				}
			}
			for (int l = 0; l < DefendersLider.PlayersInBlock.Count; l++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(gp.ID, DefendersLider.PlayersInBlock[l].ID);
				if (relationClass != null)
				{
					relationClass.AlianceAtWarMod = GlobalManager.Instance.relations.alianceInWarRelation;
				}
			}
			AddDefender(gp);
			if (Theatre != null)
			{
				Theatre.UpdateTheatreSides();
				Theatre.RightSidePlayer.BlockChanges();
			}
		}
		// Travel values and leaders are recomputed even when the block belongs to neither side.
		CalculateTravelPossibilities();
		UpdatePlayerReferences();
	}

	/// <summary>
	/// Removes a country from its side when it leaves the block led by lider, undoing its war and
	/// alliance modifiers, embargoes, InWarWith entry and theatre units, then recomputes
	/// isPlayerWar and travel values.
	/// </summary>
	public void CountryLeaveBlock(GlobalPlayer gp, GlobalPlayer lider)
	{
		// Internal war whose defender is this member's own riot player: the war ends without
		// relation changes, the member leaves the block, and a riot is recreated in its most
		// unhappy province, which is read before WarEnd runs.
		if (IsInternalWar && gp != lider && gp.RiotPlayer != null && !gp.RiotPlayer.NoneExist && gp.RiotPlayer == DefendersLider)
		{
			PlayerProvince provinceWithHighestUnhappyLevel = gp.TotalUnhappy.ProvinceWithHighestUnhappyLevel;
			WarEnd(true, false);
			if (lider.MemberOfBlock != null)
			{
				lider.MemberOfBlock.LeaveMember(gp, false);
			}
			GlobalManager.Instance.riot.CreateRiot(gp, provinceWithHighestUnhappyLevel, provinceWithHighestUnhappyLevel.CurrentUnhappy);
			return;
		}
		if (Theatre != null)
		{
			Theatre.UpdateTheatreParticlesSides();
		}
		// Handled only when both the leaving country and lider are on the same side; otherwise
		// only the flag and travel values below are refreshed.
		if (AttackersLider.PlayersInBlock.Contains(gp) && AttackersLider.PlayersInBlock.Contains(lider))
		{
			RecallBlockMemberUnits(gp);
			for (int i = 0; i < DefendersLider.PlayersInBlock.Count; i++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(gp.ID, DefendersLider.PlayersInBlock[i].ID);
				HandleEmbargo(gp, DefendersLider.PlayersInBlock[i], false);
				HandleEmbargo(DefendersLider.PlayersInBlock[i], gp, false);
				if (relationClass != null)
				{
					relationClass.InWarMod = 0f;
					GlobalManager.Instance.programs.ImplememntHiddenProgram(gp, DefendersLider.PlayersInBlock[i], Program.ProgramType.afterWarRelations);
				}
			}
			for (int j = 0; j < AttackersLider.PlayersInBlock.Count; j++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(gp.ID, AttackersLider.PlayersInBlock[j].ID);
				if (relationClass != null)
				{
					relationClass.AlianceAtWarMod = 0f;
					GlobalManager.Instance.programs.ImplememntHiddenProgram(gp, AttackersLider.PlayersInBlock[j], Program.ProgramType.afterAlianceRelations);
				}
			}
			gp.InWarWith.Remove(defendersLider);
			if (Theatre != null)
			{
				Theatre.LeftSidePlayer.BlockChanges();
			}
		}
		else if (DefendersLider.PlayersInBlock.Contains(gp) && DefendersLider.PlayersInBlock.Contains(lider))
		{
			RecallBlockMemberUnits(gp);
			for (int k = 0; k < AttackersLider.PlayersInBlock.Count; k++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(gp.ID, AttackersLider.PlayersInBlock[k].ID);
				HandleEmbargo(gp, AttackersLider.PlayersInBlock[k], false);
				HandleEmbargo(AttackersLider.PlayersInBlock[k], gp, false);
				if (relationClass != null)
				{
					relationClass.InWarMod = 0f;
					GlobalManager.Instance.programs.ImplememntHiddenProgram(gp, AttackersLider.PlayersInBlock[k], Program.ProgramType.afterWarRelations);
				}
			}
			for (int l = 0; l < DefendersLider.PlayersInBlock.Count; l++)
			{
				RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(gp.ID, DefendersLider.PlayersInBlock[l].ID);
				if (relationClass != null)
				{
					relationClass.AlianceAtWarMod = 0f;
					GlobalManager.Instance.programs.ImplememntHiddenProgram(gp, DefendersLider.PlayersInBlock[l], Program.ProgramType.afterAlianceRelations);
				}
			}
			gp.InWarWith.Remove(attackersLider);
			if (Theatre != null)
			{
				Theatre.RightSidePlayer.BlockChanges();
			}
		}
		GlobalPlayer player = GlobalManager.Instance.Player;
		// The human player stays in the war as a side leader or a remaining member; a human player
		// who is the leaving country counts only as a side leader.
		isPlayerWar = AttackersLider == player || DefendersLider == player || (player != gp && CountryParticipateInThisWar(player));
		CalculateTravelPossibilities();
	}

	/// <summary>
	/// Pulls the member's units out of its side's theatre army when a theatre and participator
	/// exist.
	/// </summary>
	private void RecallBlockMemberUnits(GlobalPlayer blockMember)
	{
		if (Theatre != null)
		{
			TheatreParticipator participator = Theatre.GetParticipator(blockMember);
			if (participator != null)
			{
				participator.CurrentArmy.RecallPlayerUnits(blockMember);
			}
		}
	}

	public void AddAttacker(GlobalPlayer gp)
	{
		AttackersLider = AddCoutryToWar(gp, AttackersLider);
	}

	public void AddDefender(GlobalPlayer gp)
	{
		DefendersLider = AddCoutryToWar(gp, DefendersLider);
	}

	/// <summary>
	/// Returns the country's block leader, or the country itself outside a block, and raises
	/// isPlayerWar when the country is the human player.
	/// </summary>
	private GlobalPlayer AddCoutryToWar(GlobalPlayer gp, GlobalPlayer currLeader)
	{
		if (gp == GlobalManager.Instance.Player)
		{
			isPlayerWar = true;
		}
		if (gp.MemberOfBlock != null)
		{
			return gp.MemberOfBlock.Leader;
		}
		return gp;
	}

	/// <summary>
	/// Detaches this war from every member's RunningWars on both sides and refreshes their
	/// political parameters; a missing leader skips its side.
	/// </summary>
	public void RemoveWarFromPlayers()
	{
		if (AttackersLider != null)
		{
			for (int i = 0; i < AttackersLider.PlayersInBlock.Count; i++)
			{
				AttackersLider.PlayersInBlock[i].RunningWars.Remove(this);
				AttackersLider.PlayersInBlock[i].RefreshPoliticSystemParameters();
			}
		}
		if (DefendersLider != null)
		{
			for (int j = 0; j < DefendersLider.PlayersInBlock.Count; j++)
			{
				DefendersLider.PlayersInBlock[j].RunningWars.Remove(this);
				DefendersLider.PlayersInBlock[j].RefreshPoliticSystemParameters();
			}
		}
	}

	/// <summary>
	/// True when one player is on each side, in either order; null players give false, and both
	/// leaders must be set.
	/// </summary>
	public bool CountriesIsInWar(GlobalPlayer player, GlobalPlayer other)
	{
		if (player != null && other != null)
		{
			return (AttackersLider.PlayersInBlock.Contains(player) && DefendersLider.PlayersInBlock.Contains(other)) || (AttackersLider.PlayersInBlock.Contains(other) && DefendersLider.PlayersInBlock.Contains(player));
		}
		return false;
	}

	/// <summary>
	/// Membership on either side counts; both leaders must be set.
	/// </summary>
	public bool CountryParticipateInThisWar(GlobalPlayer player)
	{
		if (AttackersLider.PlayersInBlock.Contains(player))
		{
			return true;
		}
		if (DefendersLider.PlayersInBlock.Contains(player))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The participator is found through the old leader, so it must be retargeted before
	/// AttackersLider is replaced.
	/// </summary>
	private void SetAttackersLider(GlobalPlayer newLeader)
	{
		if (Theatre != null)
		{
			TheatreParticipator participator = Theatre.GetParticipator(AttackersLider);
			if (participator != null)
			{
				participator.Player = newLeader;
			}
		}
		AttackersLider = newLeader;
	}

	/// <summary>
	/// Reads the optional nuclear block written by the keyed SaveNuclearAttack, using the ATTACKER
	/// or DEFENDER prefix; null when no preparation was saved.
	/// </summary>
	private NuclearAttackInfo LoadNuclearAttackInfo(string playerId, GlobalPlayer player, SerializationInfo info)
	{
		bool @boolean = info.GetBoolean(string.Format("{0}_IS_PREPARATION_SET", playerId));
		if (@boolean)
		{
			return new NuclearAttackInfo
			{
				AttackID = info.GetString(string.Format("{0}_ATTACK_ID", playerId)),
				DaysToActivation = info.GetInt32(string.Format("{0}_DAYS_TO_ACTIVATION", playerId)),
				WarheadsUsed = info.GetInt32(string.Format("{0}_USED_WARHEADS", playerId))
			};
		}
		return null;
	}

	/// <summary>
	/// Reads the optional block written by the binary SaveNuclearAttack: a flag, then id, days and
	/// warheads only when set.
	/// </summary>
	private NuclearAttackInfo LoadNuclearAttackInfo(GlobalPlayer player, BinaryReader reader)
	{
		bool hasAttack = reader.ReadBoolean();
		if (hasAttack)
		{
			return new NuclearAttackInfo
			{
				AttackID = reader.ReadString(),
				DaysToActivation = reader.ReadInt32(),
				WarheadsUsed = reader.ReadInt32()
			};
		}
		return null;
	}

	/// <summary>
	/// Writes a flag and then three values only when the leader's current preparation belongs to
	/// this war; a preparation for another war is saved as absent.
	/// </summary>
	private void SaveNuclearAttack(GlobalPlayer player, BinaryWriter writer)
	{
		NuclearAttackBase currentNuclearAttackPreparation = player.NuclearPotential.CurrentNuclearAttackPreparation;
		bool isPreparationForThisWar = currentNuclearAttackPreparation != null && currentNuclearAttackPreparation.CurrentWar == this;
		writer.Write(isPreparationForThisWar);
		if (isPreparationForThisWar)
		{
			string uniqueID = currentNuclearAttackPreparation.UniqueID;
			int daysToActivation = currentNuclearAttackPreparation.DaysToActivation;
			int warheadsUsedToAttack = currentNuclearAttackPreparation.WarheadsUsedToAttack;
			writer.Write(uniqueID);
			writer.Write(daysToActivation);
			writer.Write(warheadsUsedToAttack);
		}
	}

	/// <summary>
	/// Keyed counterpart of the binary version; a null player or a preparation for another war is
	/// saved as absent.
	/// </summary>
	private void SaveNuclearAttack(string playerId, GlobalPlayer player, SerializationInfo info)
	{
		NuclearAttackBase nuclearAttackBase = ((player != null) ? player.NuclearPotential.CurrentNuclearAttackPreparation : null);
		bool isPreparationForThisWar = nuclearAttackBase != null && nuclearAttackBase.CurrentWar == this;
		info.AddValue(string.Format("{0}_IS_PREPARATION_SET", playerId), isPreparationForThisWar);
		if (isPreparationForThisWar)
		{
			string uniqueID = nuclearAttackBase.UniqueID;
			int daysToActivation = nuclearAttackBase.DaysToActivation;
			int warheadsUsedToAttack = nuclearAttackBase.WarheadsUsedToAttack;
			info.AddValue(string.Format("{0}_ATTACK_ID", playerId), uniqueID);
			info.AddValue(string.Format("{0}_DAYS_TO_ACTIVATION", playerId), daysToActivation);
			info.AddValue(string.Format("{0}_USED_WARHEADS", playerId), warheadsUsedToAttack);
		}
	}

	/// <summary>
	/// Finds the saved attack by UniqueID among those available for this war, restores its days and
	/// warhead count and registers it again as the current preparation; a saved attack with no
	/// match is dropped without error.
	/// </summary>
	private void LoadNuclearAttack(GlobalPlayer player, NuclearAttackInfo attackInfo)
	{
		if (attackInfo != null)
		{
			PlayerNuclearPotential nuclearPotential = player.NuclearPotential;
			List<NuclearAttackBase> availableAttacks = nuclearPotential.GetAvailableAttacks(this);
			string attackId = attackInfo.AttackID;
			NuclearAttackBase nuclearAttackBase = availableAttacks.Find((NuclearAttackBase tmpAttack) => tmpAttack.UniqueID == attackId);
			if (nuclearAttackBase != null)
			{
				nuclearAttackBase.DaysToActivation = attackInfo.DaysToActivation;
				nuclearAttackBase.WarheadsUsedToAttack = attackInfo.WarheadsUsed;
				nuclearPotential.LoadAttackPreparation(nuclearAttackBase);
			}
		}
	}
}
