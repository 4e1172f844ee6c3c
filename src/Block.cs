/*
 * Models an alliance of players with one leader: it holds membership, a name and integration
 * points, and sums costs, resources and military figures across members. Joining and leaving
 * change membership, move the leader to index 0, and then trigger relation, integrator, resource
 * and HDI recalculations through the global managers. Loading, through either the ISerializable
 * constructor or LoadObject, records only the leader and member ids. ReloadPlayersReference must
 * run afterwards, once players exist, to rebuild the player list and each player's block
 * reference. When integration points drop below 1, a peaceful annexation program in progress is
 * cancelled.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;


[Serializable]
public class Block : ISerializable {
	const string BLOCK_ID = "BLOCK_ID";
	private const string LEADER_ID = "LEADER_ID";
	private const string MEMBERS_COUNT = "MEMBERS_COUNT";
	private const string BLOCK_MEMBER = "BLOCK_MEMBER_{0}";
	private const string BLOC_INTEGRATION_POINTS = "BLOC_INTEGRATION_POINTS";
	private const string BLOC_NAME = "BLOC_NAME";

	string blockName;
	public string BlockName { get { return blockName; } set { blockName = value; } }
	
	/// <summary>
	/// Not serialized; each constructor reads it from the BlockManager configuration instead.
	/// </summary>
	[System.NonSerialized]
	float minimumNeededRelation;
	public float MinimumNeededRelation { get { return minimumNeededRelation; } set { minimumNeededRelation = value; } }
	
	[System.NonSerialized]
	string leaderCountryId;
	public string LeaderCountryId { get { return leaderCountryId; } set { leaderCountryId = value; } }
	
	/// <summary>
	/// Player ids are held here between loading and ReloadPlayersReference. The leader id stays -1
	/// until loaded.
	/// </summary>
	int leaderOfBlockId = -1;
	[System.NonSerialized]
	List<string> countriesInBlock = new List<string> ();
	
	[System.NonSerialized]
	GlobalPlayer leader;
	public GlobalPlayer Leader { get { return leader; } set { leader = value; } }
	
	[System.NonSerialized]
	List<GlobalPlayer> playersInBlock = new List<GlobalPlayer>();
	
	List<int> playersInBlockIds = new List<int>();
	
	/// <summary>
	/// Country ids are expected at the same indices as PlayersInBlock, because
	/// SetLeaderOnFirstPlace swaps both lists together.
	/// </summary>
	public List<string> CountriesInBlock {
		get {
			return countriesInBlock;
		}
	}
	
	public List<GlobalPlayer> PlayersInBlock {
		get {
			return playersInBlock;
		}
	}
	
	string startingBlockId;
	
	/// <summary>
	/// With no starting id, the name is generated from the current leader; otherwise the scenario
	/// supplies it.
	/// </summary>
	public string StartingBlocName {
		get {
			if(startingBlockId == null) {
				return GetGeneratedName();
			} else {
				return GlobalManager.Instance.Scenario.GetStartingBlockName(startingBlockId);
			}
		}
	}
	
	NotificationCenter GameNotifications { 
		get { return GlobalManager.Instance.notificationCenter; }
	}
	
	/// <summary>
	/// The guard covers the case where GlobalManager does not exist yet; MinimumNeededRelation then
	/// stays 0.
	/// </summary>
	public Block() {
		BlockName = string.Empty;
		leader = null;
		startingBlockId = null;

		if(GlobalManager.Instance != null) {
			MinimumNeededRelation = GlobalManager.Instance.blocks.jointToNeededRelation;
		}
	}
	
	/// <summary>
	/// Records only country ids. No players are joined here, so PlayersInBlock stays empty.
	/// </summary>
	public Block(StartingBlock source) {
		BlockName = source.BlockNameText;
		LeaderCountryId = source.leaderCountryId;
		startingBlockId = source.id;
		
		//getting configured values
		MinimumNeededRelation = GlobalManager.Instance.blocks.jointToNeededRelation;
		for(int i=0; i<source.countriesInBlock.Count; i++) {
			countriesInBlock.Add(source.countriesInBlock[i].countryId);
		}
	}
	
	/// <summary>
	/// Restores ids only; players are resolved later in ReloadPlayersReference. An empty BLOCK_ID
	/// maps back to a null starting id, mirroring GetObjectData.
	/// </summary>
	public Block(SerializationInfo info, StreamingContext context) {
		string _startId = info.GetString(BLOCK_ID);
		if (_startId != string.Empty) {
			startingBlockId = _startId;
		} else {
			startingBlockId = null;
		}
		leaderOfBlockId = info.GetInt32(LEADER_ID);
		int numOfMembers = info.GetInt32(MEMBERS_COUNT);
		MinimumNeededRelation = GlobalManager.Instance.blocks.jointToNeededRelation;
		for(int blockMemberIndex = 0; blockMemberIndex < numOfMembers; blockMemberIndex++) {
			int playerID = info.GetInt32(string.Format(BLOCK_MEMBER, blockMemberIndex.ToString()));
			playersInBlockIds.Add(playerID);
		}
		
		// If the name cannot be read, GenerateName runs, but with no leader yet it changes
		// nothing. ReloadPlayersReference later generates a name if the field is still null.
		try {
			BlockName = info.GetString(BLOC_NAME);
		} catch (Exception jjj)
		{
			GenerateName();
			Debug.LogError(jjj.Message + " setting default values");
		}
	}
	
	float blocIntegrationPoints;
	public float BlocIntegrationPoints { 
		get { return blocIntegrationPoints; } 
		// When points fall below 1 in a block of at least two members, an annexation program in
		// the Inplementing state is failed and dismissed. Leader must be set.
		set { 
			blocIntegrationPoints = value; 
			if(blocIntegrationPoints < 1 && playersInBlock.Count >= 2) {
				ProgramInProcess running = GetRunningAnnexationProgramProcess();
				if(running != null && running.State == Program.ProgramState.Inplementing) {
					GlobalManager.Instance.blocks.PeacefullAnnexationFailed(running.OtherPlayer);
					Leader.Programs.DismistProgram(running.CurrentProgram, running.OtherPlayer);
				}
			}
		} 
	}
	
	/// <summary>
	/// Possible only with at least 1 point and no annexation program already running for the
	/// leader.
	/// </summary>
	public bool IsPeacefulAnnexationPossible() {
		return (blocIntegrationPoints >= 1 && GetRunningAnnexationProgramProcess() == null);
	}
	
	public ProgramInProcess GetRunningAnnexationProgramProcess() {
		ProgramInProcess running = leader.Programs.RunningPrograms.Find(x => x.CurrentProgram.Type == Program.ProgramType.blocPeacefulAnnexation);
		return running;
	}
	
	/// <summary>
	/// Binary counterpart of the serialization constructor. It reads in SaveObject's order:
	/// starting id, leader id, member count, member ids, name.
	/// </summary>
	internal void LoadObject(BinaryReader reader) {
		string _startId = reader.ReadString();
		if (_startId != string.Empty) {
			startingBlockId = _startId;
		} else {
			startingBlockId = null;
		}
		leaderOfBlockId = reader.ReadInt32();
		int numOfMembers = reader.ReadInt32();
		MinimumNeededRelation = GlobalManager.Instance.blocks.jointToNeededRelation;
		for(int blockMemberIndex = 0; blockMemberIndex < numOfMembers; blockMemberIndex++) {
			int playerID = reader.ReadInt32();
			playersInBlockIds.Add(playerID);
		}
		
		try {
			BlockName = reader.ReadString();
		} catch (Exception jjj)
		{
			GenerateName();
			Debug.LogError(jjj.Message + " setting default values");
		}
	}
	
	public void GenerateName() {
		BlockManager bl = GlobalManager.Instance.blocks;
		if (leader != null) {
			//set name
			string blockOfKey = LanguageManager.Instance.GetValue(bl.BlockOfKEY);
			string countryName = LanguageManager.Instance.GetValue(leader.Country.localzationKey);
			
			blockName = GetGeneratedName();
		}
	}
	
	/// <summary>
	/// Uses the leader's localized country name when a localization key exists, otherwise its
	/// internal name. Carriage returns are stripped from the prefix. Returns an empty string when
	/// there is no leader.
	/// </summary>
	public string GetGeneratedName() {
		BlockManager bl = GlobalManager.Instance.blocks;
		if (leader != null) {
			//set name
			string blockOfKey = LanguageManager.Instance.GetValue(bl.BlockOfKEY);
			string countryName = leader.Country.interialName;
			if(leader.Country.localzationKey != null) {
				countryName = LanguageManager.Instance.GetValue(leader.Country.localzationKey);
			}
			return string.Format("{0} {1}", blockOfKey.Replace("\r",string.Empty), countryName);
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Returns early if the leader id matches no player, leaving the block empty. The leader joins
	/// first so it sits at index 0. The stored member ids include the leader, which the loop skips
	/// so it is not added twice. Members join with isScenarioSetup set, so no cooldown, hints or
	/// achievements fire. Relations are recalculated with zero deltas at the end.
	/// </summary>
	public void ReloadPlayersReference() {
		RelationManager rm = GlobalManager.Instance.relations;
		CountriesProvider cp = GlobalManager.Instance.Countries;
		
		GlobalPlayer leaderPlayer = cp.GetPlayerFromId(leaderOfBlockId);
		if(leaderPlayer == null) {
			return;
		}
	
		JoinLeader(leaderPlayer);
		leaderPlayer.MemberOfBlock = this;
		if(blockName == null) {
			GenerateName();
		}
		CountriesInBlock.Add(leaderPlayer.Country.id);
		
		for(int playerIndex=0; playerIndex < playersInBlockIds.Count; playerIndex++) {
			int playerIDToAdd = playersInBlockIds[playerIndex];
			GlobalPlayer playerToAdd = cp.GetPlayerFromId(playerIDToAdd);
			if(playerToAdd != null && playerToAdd != leaderPlayer) {
				CountriesInBlock.Add(playerToAdd.Country.id);
				JoinMember(playerToAdd, true);
				playerToAdd.MemberOfBlock = this;
			}
		}
		
		GlobalManager.Instance.blocks.RecalculateRelationInWholeBlock(this, 0, false);
		GlobalManager.Instance.blocks.RecalculateRelationInWholeBlockSpy(this, 0, false);
	}

	/// <summary>
	/// Member ids include the leader, normally at index 0. Leader must be set.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context) {
		if (startingBlockId != null) {
			info.AddValue(BLOCK_ID, startingBlockId);
		} else {
			info.AddValue(BLOCK_ID, string.Empty);
		}
		
		info.AddValue(LEADER_ID, Leader.ID);
		int numOfMembers = PlayersInBlock.Count;
		info.AddValue(MEMBERS_COUNT, numOfMembers);
		
		for(int blockMemberIndex = 0; blockMemberIndex < numOfMembers; blockMemberIndex++) {
			int member = playersInBlock[blockMemberIndex].ID;
			info.AddValue(string.Format(BLOCK_MEMBER, blockMemberIndex.ToString()), member);
		}
		
		info.AddValue(BLOC_NAME, blockName);
	}
	
	/// <summary>
	/// Writes the same fields in the same order LoadObject reads them, with a null starting id
	/// written as an empty string.
	/// </summary>
	internal void SaveObject(BinaryWriter writer) {
		if (startingBlockId != null) {
			writer.Write(startingBlockId);
		} else {
			writer.Write(string.Empty);
		}
		
		writer.Write(Leader.ID);
		int numOfMembers = PlayersInBlock.Count;
		writer.Write(numOfMembers);
		
		for(int blockMemberIndex = 0; blockMemberIndex < numOfMembers; blockMemberIndex++) {
			writer.Write(playersInBlock[blockMemberIndex].ID);
		}
		
		writer.Write(blockName);
	}

	public bool IsPlayerInBlock(GlobalPlayer gp) {
		return (playersInBlock.Find(pl => pl == gp) != null);
	}

	/// <summary>
	/// Returns false for a block containing only its leader.
	/// </summary>
	public bool IsPlayerLeader(GlobalPlayer gp) {
		return (leader == gp && playersInBlock.Count > 1);
	}
	
	/// <summary>
	/// The leader is assigned before the add so SetLeaderOnFirstPlace can find it.
	/// </summary>
	public void JoinLeader(GlobalPlayer member) {
		this.leader = member;
		member.MemberOfBlock = this;
		playersInBlock.Add(member);
		SetLeaderOnFirstPlace();
	}
	
	/// <summary>
	/// Order matters: the member is added and the leader moved to index 0 before relations are
	/// read, because the block relation is taken between the leader and the player at index 1.
	/// During scenario setup the leader's join-availability day is still set to now, but the
	/// cooldown, hint, resource update and achievement checks are skipped.
	/// </summary>
	public void JoinMember(GlobalPlayer member, bool isScenarioSetup = false) {		
		member.MemberOfBlock = this;
		playersInBlock.Add(member);
		SetLeaderOnFirstPlace();
		
		BlockManager blockManager = GlobalManager.Instance.blocks;
		Leader.DayWhenJoiningToBlockWillBeAvailable = GlobalManager.Instance.timer.GetCurentTime();
		
		if(!isScenarioSetup) {
			Leader.DayWhenJoiningToBlockWillBeAvailable +=  blockManager.cooldownAfterBlockJoiningNewCountry;
		
			BlockManagementHint(GameNotifications.HintsLocalizationKeys.AddCountryToBlock, member);
			
			
			Leader.Economy.NaturalResources.UpdateResources();
			
			AchievementsManager am = AchievementsManager.Instance;
			if (am != null && Leader != null && leader.IsHumanPlayer == true) {
				am.CheckAchievementsList<AchievementCreateBlock>(am.CreateBlockAchievements);
			}
		}
		
		RelationMod relationMod = GlobalManager.Instance.relations.GetRelationClass(leader.ID, playersInBlock[1].ID);
		
		if(relationMod != null) {
			blockManager.RecalculateRelationInWholeBlock(this, relationMod.RelationBlockDynamic, true);
			blockManager.RecalculateRelationInWholeBlockSpy(this, relationMod.BlockSpyOperation, true);
		}
		
		RecalculateIntegratorBonus();
		RecalculateRelationAfterBlockOperation(leader, member);
		
		leader.Economy.HDI.RecalculateHdiFromBlock();
		GlobalManager.Instance.relations.UpdateRelationsAfterChangeBlockLeader(leader);
	}

	/// <summary>
	/// A running annexation program is cancelled only when the leaving player is its target and the
	/// leader is human. After removal, the block relation value between the leaving player and each
	/// remaining member is reset to 0.
	/// </summary>
	public void LeaveMember(GlobalPlayer member, bool showHint = true) {
		ProgramInProcess running = GetRunningAnnexationProgramProcess();
		if(running != null && running.State == Program.ProgramState.Inplementing && member.ID == running.OtherPlayer.ID && Leader.IsHumanPlayer) {
			GlobalManager.Instance.blocks.PeacefullAnnexationFailed(running.OtherPlayer);
			Leader.Programs.DismistProgram(running.CurrentProgram, running.OtherPlayer);
		}

		member.MemberOfBlock = null;
		playersInBlock.Remove(member);
		SetLeaderOnFirstPlace();
		
		if(showHint) {
			BlockManagementHint(GameNotifications.HintsLocalizationKeys.RemoveCountryFromBlock, member);
		}
		
		Leader.Economy.NaturalResources.UpdateResources();
		
		RecalculateIntegratorBonus();
		RecalculateRelationAfterBlockOperation(leader, member);
		
		for(int playerIndex = 0; playerIndex < playersInBlock.Count; playerIndex++) {
			RelationMod relationMod = GlobalManager.Instance.relations.GetRelationClass(member.ID, playersInBlock[playerIndex].ID);
			if(relationMod != null) {
				relationMod.RelationBlockDynamic = 0;
			}
		}
	}
	
	/// <summary>
	/// Does nothing when no relation record exists between the two players.
	/// </summary>
	void RecalculateRelationAfterBlockOperation(GlobalPlayer leader, GlobalPlayer member) {
		RelationManager rm = GlobalManager.Instance.relations;
		
		RelationMod memberMod = rm.GetRelationClass(leader.ID, member.ID);
		if(memberMod != null) {
			rm.UpdateRelatioBetweenCountries(memberMod , leader, member, false);
		}
	}
	
	/// <summary>
	/// Sums each counted member's GDP times the per-member modifier, then adds the share given by
	/// the leader's maintenance modifier. Example: GDPs of 100 and 200 with modifier 0.1 give 30; a
	/// maintenance modifier of 0.5 raises this to 45, which is then rounded.
	/// </summary>
	public int GetBlockCosts(bool includeLeader) {
		float modifier = GlobalManager.Instance.blocks.ActionPointsToGDPPerMemberCost;
		float actionPointsCosts = 0.0f;
		
		for (int i = PlayersInBlock.Count - 1; i >= 0; i--) {
			GlobalPlayer player = PlayersInBlock[i];
			if (player != Leader || includeLeader) {
				int gdp = player.Economy.GDP.ParameterValue;
				
				float playerPoints = gdp * modifier;
				actionPointsCosts += playerPoints;
			}
		}
		
		float bonusFromPrograms = actionPointsCosts * Leader.ActionPoints.BlockMaintenanceActionPointsModifier;
		actionPointsCosts += bonusFromPrograms;
		
		int returnCost = Mathf.RoundToInt(actionPointsCosts);
		
		return returnCost;
	}
	
	public void DestroyBlock() {
		leader.MemberOfBlock = null;
		
		for(int i = 0; i < playersInBlock.Count; i++) {
			playersInBlock[i].MemberOfBlock = null;
		}
		playersInBlock.Clear();
	}
	
	public int GetBlockMilitaryPower() {
		int power = 0;
		
		for(int i = 0; i < playersInBlock.Count; i++) {
			power += playersInBlock[i].Army.ArmyPower;
		}
		
		return power;
	}
	
	/// <summary>
	/// Reruns the BlockManager bonus calculation for each active integrator attached to this block.
	/// </summary>
	public void RecalculateIntegratorBonus(){
		BlockManager bm = GlobalManager.Instance.blocks;
		List<BlockIntergrator> integratorIds = GetActiveIntegrators();
		
		for(int i = 0;i < integratorIds.Count;i++) {
			bm.CalculateBonusIntegrator(integratorIds[i]);
		}
	}
	
	public int GetBonusResourcesForBlockLeader() {
		float bonusPercent = GlobalManager.Instance.blocks.bonusResourcesForBlockLeader;
		int bonusResources = GetBonusResourcesForBlockLeader(bonusPercent);
		
		return bonusResources;
	}
	
	/// <summary>
	/// Adds the given percentage of each non-leader member's total resources, then rounds. Example:
	/// 0.1 with members at 120 and 80 gives 20.
	/// </summary>
	public int GetBonusResourcesForBlockLeader(float percentage) {
		float bonusResources = 0.0f;
		List<GlobalPlayer> players = PlayersInBlock;
		
		for (int i = players.Count - 1; i >= 0; i--) {
			GlobalPlayer player = players[i];
			if (player != null && player != Leader) {
				bonusResources += player.Economy.NaturalResources.TotalResources * percentage;
			}
		}
		
		return Mathf.RoundToInt(bonusResources);
	}
	
	public int GetUnitAmountInBlock(MilitaryUnit militaryUnit) {
		int amount = 0;
		
		for(int i = 0; i < PlayersInBlock.Count; i++) {
			GlobalPlayer player = PlayersInBlock[i];
			amount += player.Army.GetUnitNumber(militaryUnit);
		}
		
		return amount;
	}
	
	/// <summary>
	/// inWar takes precedence over totalNumber and counts units that are not available, that is,
	/// total minus available. playerToIgnore is skipped only when ignorePlayerArmy is true.
	/// </summary>
	public int GetUnitAmountInBlock(MilitaryUnit militaryUnit, bool ignorePlayerArmy, GlobalPlayer playerToIgnore, bool totalNumber = true, bool inWar = false) {
		int amount = 0;
		
		for(int i = 0; i < playersInBlock.Count; i++) {
			if(!ignorePlayerArmy || playersInBlock[i] != playerToIgnore) {
				if(inWar) {
					amount += playersInBlock[i].Army.GetUnitNumber(militaryUnit) - playersInBlock[i].Army.GetAvailableUnitsNumber(militaryUnit);
				} else if(totalNumber) {
					amount += playersInBlock[i].Army.GetUnitNumber(militaryUnit);
				} else {
					amount += playersInBlock[i].Army.GetAvailableUnitsNumber(militaryUnit);
				}
			}
		}
		
		return amount;
	}
	
	/// <summary>
	/// Filters BlockManager's integrator list to those attached to this block and in the active
	/// state.
	/// </summary>
	public List<BlockIntergrator> GetActiveIntegrators() {
		List<BlockIntergrator> integrators = new List<BlockIntergrator>();
		BlockManager blockManager = GlobalManager.Instance.blocks;
		
		for(int i = 0;i < blockManager.ActiveIntegrators.Count;i++) {
			if(blockManager.ActiveIntegrators[i].CurrentBlock == this && blockManager.ActiveIntegrators[i].CurrState == BlockIntergrator.State.active) {
				integrators.Add(blockManager.ActiveIntegrators[i]);
			}
		}
		return integrators;
	}
	
	/// <summary>
	/// Sums the ParameterValue of each member's army power, skipping null entries.
	/// </summary>
	public int GetArmyPower() {
		int totalArmyPower = 0;
		
		for (int i = PlayersInBlock.Count - 1; i >= 0; i--) {
			GlobalPlayer player = PlayersInBlock[i];
			if (player != null) {
				totalArmyPower += player.Army.ArmyPower.ParameterValue;
			}
		}
		
		return totalArmyPower;
	}

	public int GetArmyPowerLimit() {
		int totalArmyPower = 0;
		
		for (int i = PlayersInBlock.Count - 1; i >= 0; i--) {
			GlobalPlayer player = PlayersInBlock[i];
			if (player != null) {
				totalArmyPower += player.Army.ArmyPower.TotalPowerLimit;
			}
		}
		
		return totalArmyPower;
	}

	#region Notifications
	
	/// <summary>
	/// No hint is pushed when the target is the leader itself.
	/// </summary>
	void BlockManagementHint(string messageKey, GlobalPlayer target) {
		if(target != Leader) {
			HintNotification note = new HintNotification(messageKey, target.Country.interialName, Leader.Country.interialName);
			GameNotifications.PushNotification(note);
		}
	}
	
	#endregion
	
	/// <summary>
	/// Swaps the leader with the player at index 0 in both lists. It does nothing if the leader is
	/// already first or not present. CountriesInBlock must have an entry at the leader's index.
	/// </summary>
	private void SetLeaderOnFirstPlace() {
		if(PlayersInBlock.Count > 0 && PlayersInBlock[0] == Leader)
			return;
		
		for(int i=0; i<PlayersInBlock.Count; i++) {
			if(PlayersInBlock[i] == Leader) {
				GlobalPlayer tmpLeader = PlayersInBlock[0];
				string tmpID = CountriesInBlock[0];
				
				PlayersInBlock[0] = PlayersInBlock[i];
				CountriesInBlock[0] = CountriesInBlock[i];
				
				PlayersInBlock[i] = tmpLeader;
				CountriesInBlock[i] = tmpID;
				return;
			}
		}
	}

}
