/*
 * Snapshot of the resolutions manager for saving and loading, written in two parallel formats:
 * named SerializationInfo entries (GetObjectData and the deserialization constructor) and a
 * positional binary stream (SaveObject and LoadObject). Saving turns GlobalPlayer references into
 * integer IDs through ResolutionsManager.GetPlayerSaveID, while loading fills only ID fields, such
 * as ProposerID and the ID lists, on new ResolutionProposition objects. Both paths visit timers,
 * members, approved propositions, current propositions, then cooldowns and the lobby cooldown. Any
 * field added to one writer must be added to its matching reader, and to the other format.
 */
#region Using Directives

using SerializationExtensions;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

#endregion

[Serializable()]
public class ResolutionsManagerSaveState : ISerializable
{
	#region Protected members

	protected int nextElectionTime;
	protected int nextAiPropositionTime;
	protected List<int> membersIdList;
	protected List<ResolutionProposition> approvedResolutions;
	protected List<ResolutionProposition> currentPropositions;
	protected List<ResolutionsManager.PlayerCooldown> cooldownList;
	protected int currentLobbyCooldown;

	#endregion

	#region Private members

	/// <summary>
	/// Key templates for the SerializationInfo path; each placeholder is filled with string.Format
	/// from a list prefix, a section name or an index, so keys must match exactly between save and
	/// load.
	/// </summary>
	private const string NEXT_ELECTION_TIME = "UN_NEXT_ELECTION_TIME";
	private const string NEXT_AI_PROPOSITION = "UN_NEXT_AI_PROPOSITION";
	private const string MEMBERS_COUNT = "UN_MEMBERS_COUNT";
	private const string MEMBER_ID = "UN_MEMBER_ID_{0}";
	/// <summary>
	/// With prefix APPROVED this becomes UN_APPROVED_PROPOSITIONS_COUNT, and CURRENT gives
	/// UN_CURRENT_PROPOSITIONS_COUNT, keeping the two lists apart.
	/// </summary>
	private const string PROPOSITIONS_COUNT = "UN_{0}_PROPOSITIONS_COUNT";
	private const string PROPOSER_ID = "UN_{0}_PROPOSER_{1}";
	private const string VOTE_CANCEL = "UN_{0}_CANCEL_VOTE_{1}";
	private const string IS_CANCEL_PROPOSER = "UN_{0}_IS_CANCEL_PROPOSER_{1}";
	private const string CANCEL_PROPOSER_ID = "UN_{0}_CANCEL_PROPOSER_{1}";
	private const string VOTING_TIME = "UN_{0}_VOTING_TIME_{1}";
	private const string TIME_DURATION = "UN_{0}_DURATION_{1}";
	/// <summary>
	/// Filled as list prefix, section name, proposition index: the defined targets of approved
	/// proposition 0 are counted under UN_APPROVED_DEFINED_TARGETS_0_PLAYERS_COUNT.
	/// </summary>
	private const string TARGETS_COUNT = "UN_{0}_{1}_{2}_PLAYERS_COUNT";
	/// <summary>
	/// Adds the entry index last, e.g. UN_APPROVED_DEFINED_TARGETS_0_3_PLAYER_ID for the fourth
	/// defined target of that proposition.
	/// </summary>
	private const string TARGET_ID = "UN_{0}_{1}_{2}_{3}_PLAYER_ID";
	/// <summary>
	/// Takes list prefix and proposition index, e.g. UN_LOBBY_COUNT_CURRENT_2; the ID and value
	/// keys add the lobby entry index.
	/// </summary>
	private const string LOBBY_PLAYERS_COUNT = "UN_LOBBY_COUNT_{0}_{1}";
	private const string LOBBY_PLAYER_ID = "UN_LOBBY_ID_{0}_{1}_{2}";
	private const string LOBBY_PLAYER_VALUE = "UN_LOBBY_VALUE_{0}_{1}_{2}";
	private const string DEFINED_TARGETS = "DEFINED_TARGETS";
	private const string TARGETS = "TARGETS";
	private const string SUPPORTERS = "SUPPORTERS";
	private const string RESOLUTION_ID = "UN_{0}_RESOLUTION_ID_{1}";
	private const string CURRENT = "CURRENT";
	private const string APPROVED = "APPROVED";
	/// <summary>
	/// Cooldown keys carry no UN_ prefix; the per-entry keys take only the entry index, e.g.
	/// COOLDOWN_PLAYER_0.
	/// </summary>
	private const string COOLDOWN_COUNT = "COOLDOWN_COUNT";
	private const string COOLDOWN_PLAYER = "COOLDOWN_PLAYER_{0}";
	private const string COOLDOWN_DURATION = "COOLDOWN_DURATION_{0}";
	private const string LOBBY_COOLDOWN = "LOBBY_COOLDOWN";

	#endregion

	#region Encapsulated members

	public int NextElectionTime
	{
		get
		{
			return nextElectionTime;
		}
		set
		{
			nextElectionTime = value;
		}
	}

	public int NextAiPropositionTime
	{
		get
		{
			return nextAiPropositionTime;
		}
		set
		{
			nextAiPropositionTime = value;
		}
	}

	public List<int> MembersIdList
	{
		get
		{
			return membersIdList;
		}
		set
		{
			membersIdList = value;
		}
	}

	public List<ResolutionProposition> ApprovedResolutions
	{
		get
		{
			return approvedResolutions;
		}
		set
		{
			approvedResolutions = value;
		}
	}

	public List<ResolutionProposition> CurrentPropositions
	{
		get
		{
			return currentPropositions;
		}
		set
		{
			currentPropositions = value;
		}
	}

	public List<ResolutionsManager.PlayerCooldown> CooldownList
	{
		get
		{
			return cooldownList;
		}
		set
		{
			cooldownList = value;
		}
	}

	public int CurrentLobbyCooldown
	{
		get
		{
			return currentLobbyCooldown;
		}
		set
		{
			currentLobbyCooldown = value;
		}
	}

	#endregion

	#region Public methods

	public ResolutionsManagerSaveState()
	{
	}

	//Deserialization constructor
	public ResolutionsManagerSaveState(SerializationInfo info, StreamingContext context)
	{
		NextElectionTime = info.GetInt32(NEXT_ELECTION_TIME);
		NextAiPropositionTime = info.GetInt32(NEXT_AI_PROPOSITION);

		LoadMembers(info);

		// New lists are created before filling, so loaded propositions never mix with earlier
		// contents.
		ApprovedResolutions = new List<ResolutionProposition>();
		CurrentPropositions = new List<ResolutionProposition>();

		LoadPropositionsList(APPROVED, ApprovedResolutions, info);
		LoadPropositionsList(CURRENT, CurrentPropositions, info);
		LoadCooldowns(info);	
	}

	//Serialization function
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue(NEXT_ELECTION_TIME, NextElectionTime);
		info.AddValue(NEXT_AI_PROPOSITION, NextAiPropositionTime);

		SaveMembers(info);

		SavePropositionsList(APPROVED, ApprovedResolutions, info);
		SavePropositionsList(CURRENT, CurrentPropositions, info);
		SaveCooldowns(info);
	}

	/// <summary>
	/// Writes fields positionally with no keys or version marker, so LoadObject must read exactly
	/// the same types in exactly the same order; inserting or reordering a write shifts every later
	/// read.
	/// </summary>
	internal void SaveObject(BinaryWriter writer)
	{
		writer.Write(NextElectionTime);
		writer.Write(NextAiPropositionTime);

		SaveMembers(writer);

		SavePropositionsList(ApprovedResolutions, writer);
		SavePropositionsList(CurrentPropositions, writer);
		SaveCooldowns(writer);
	}

	/// <summary>
	/// Mirror of SaveObject: two Int32 timers, the member list, approved then current propositions,
	/// then cooldowns followed by the lobby cooldown.
	/// </summary>
	internal void LoadObject(BinaryReader reader)
	{
		NextElectionTime = reader.ReadInt32();
		NextAiPropositionTime = reader.ReadInt32();

		LoadMembers(reader);

		ApprovedResolutions = new List<ResolutionProposition>();
		CurrentPropositions = new List<ResolutionProposition>();

		LoadPropositionsList(ApprovedResolutions, reader);
		LoadPropositionsList(CurrentPropositions, reader);
		LoadCooldowns(reader);
	}

	#endregion

	#region Private methods

	private void LoadCooldowns(BinaryReader reader)
	{
		// Replaces any previous cooldown list; each entry is an Int32 player ID followed by an
		// Int32 duration, and the lobby cooldown follows the whole list.
		CooldownList = new List<ResolutionsManager.PlayerCooldown>();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			var cooldown = new ResolutionsManager.PlayerCooldown();
			cooldown.PlayerId = reader.ReadInt32();
			cooldown.Duration = reader.ReadInt32();
			CooldownList.Add(cooldown);
		}

		CurrentLobbyCooldown = reader.ReadInt32();
	}

	//Deserialization load cooldowns list
	private void LoadCooldowns(SerializationInfo info)
	{
		CooldownList = new List<ResolutionsManager.PlayerCooldown>();
		int count = info.GetInt32(COOLDOWN_COUNT);
		for (int i = 0; i < count; ++i)
		{
			string idPrefix = i.ToString();
			var cooldown = new ResolutionsManager.PlayerCooldown();
			// Only the saved player ID is read back, into PlayerId.
			cooldown.PlayerId = info.GetInt32(string.Format(COOLDOWN_PLAYER, idPrefix));
			cooldown.Duration = info.GetInt32(string.Format(COOLDOWN_DURATION, idPrefix));
			CooldownList.Add(cooldown);
		}

		CurrentLobbyCooldown = info.GetInt32(LOBBY_COOLDOWN);
	}

	//Serialization function
	private void SaveCooldowns(SerializationInfo info)
	{
		// Requires CooldownList to be non-null; an empty list writes a count of 0 and no entries,
		// then still writes LOBBY_COOLDOWN.
		int count = CooldownList.Count;
		info.AddValue(COOLDOWN_COUNT, count);
		for (int i = 0; i < count; ++i)
		{
			string idPrefix = i.ToString();
			ResolutionsManager.PlayerCooldown cooldown = CooldownList[i];
			info.AddValue(string.Format(COOLDOWN_PLAYER, idPrefix), ResolutionsManager.GetPlayerSaveID(cooldown.Player));
			info.AddValue(string.Format(COOLDOWN_DURATION, idPrefix), cooldown.Duration);
		}

		info.AddValue(LOBBY_COOLDOWN, CurrentLobbyCooldown);
	}

	private void SaveCooldowns(BinaryWriter writer)
	{
		int count = CooldownList.Count;
		writer.Write(count);
		for (int i = 0; i < count; ++i)
		{
			// The player reference is converted to its save ID here, matching the Int32 that
			// LoadCooldowns reads into PlayerId.
			writer.Write(ResolutionsManager.GetPlayerSaveID(CooldownList[i].Player));
			writer.Write(CooldownList[i].Duration);
		}

		writer.Write(CurrentLobbyCooldown);
	}

	//Deserialization load propositions list
	private void LoadPropositionsList(string idPrefix, List<ResolutionProposition> listToFill, SerializationInfo info)
	{
		// Entries for one list are read by index 0 to count-1 under keys built from the list
		// prefix and that index, so a missing key for any index makes the lookup throw.
		int propositionsCount = info.GetInt32(string.Format(PROPOSITIONS_COUNT, idPrefix));
		for (int i = 0; i < propositionsCount; i++)
		{
			var resProposition = new ResolutionProposition();
			string idPostfix = i.ToString();
			resProposition.ResolutionId = info.GetString(string.Format(RESOLUTION_ID, idPrefix, idPostfix));
			resProposition.ProposerID = info.GetInt32(string.Format(PROPOSER_ID, idPrefix, idPostfix));
			resProposition.VoteForCancel = info.GetBoolean(string.Format(VOTE_CANCEL, idPrefix, idPostfix));
			resProposition.IsCancelProposer = info.GetBoolean(string.Format(IS_CANCEL_PROPOSER, idPrefix, idPostfix));
			// The cancel proposer ID key exists only when the saved flag is true, so it must be
			// read only under that flag.
			if (resProposition.IsCancelProposer)
			{
				resProposition.CancelProposerID = info.GetInt32(string.Format(CANCEL_PROPOSER_ID, idPrefix, idPostfix));
			}

			resProposition.VotingTime = info.GetInt32(string.Format(VOTING_TIME, idPrefix, idPostfix));
			resProposition.TimeDuration = info.GetInt32(string.Format(TIME_DURATION, idPrefix, idPostfix));

			// The proposition index is passed as the resolution-prefix argument, placing it after
			// the section name in the key.
			LoadPlayerIdList(DEFINED_TARGETS, resProposition.DefinedTargetPlayersIdList, idPrefix, idPostfix, info);
			LoadPlayerIdList(TARGETS, resProposition.TargetPlayersIdList, idPrefix, idPostfix, info);
			LoadPlayerIdList(SUPPORTERS, resProposition.SupportersIdsList, idPrefix, idPostfix, info);
			LoadLobbyList(resProposition.LobbyIdsAndValues, idPrefix, idPostfix, info);

			listToFill.Add(resProposition);
		}
	}

	private void LoadPropositionsList(List<ResolutionProposition> listToFill, BinaryReader reader)
	{
		int propositionsCount = reader.ReadInt32();
		for (int i = 0; i < propositionsCount; ++i)
		{
			// Per proposition the stream holds: ResolutionId string, proposer Int32, cancel-vote
			// bool, has-cancel-proposer bool, an optional cancel proposer Int32, voting time,
			// duration, three ID lists and the lobby list.
			var resProposition = new ResolutionProposition();
			resProposition.ResolutionId = reader.ReadString();
			resProposition.ProposerID = reader.ReadInt32();

			resProposition.VoteForCancel = reader.ReadBoolean();
			resProposition.IsCancelProposer = reader.ReadBoolean();
			// The cancel proposer Int32 is present in the stream only when the preceding flag is
			// true; reading it unconditionally would misalign all later fields.
			if (resProposition.IsCancelProposer)
			{
				resProposition.CancelProposerID = reader.ReadInt32();
			}
			resProposition.VotingTime = reader.ReadInt32();

			resProposition.TimeDuration = reader.ReadInt32();

			LoadPlayerIdList(resProposition.DefinedTargetPlayersIdList, reader);
			LoadPlayerIdList(resProposition.TargetPlayersIdList, reader);
			LoadPlayerIdList(resProposition.SupportersIdsList, reader);
			LoadLobbyList(resProposition.LobbyIdsAndValues, reader);

			listToFill.Add(resProposition);
		}
	}

	//Serialization function
	private void SavePropositionsList(string idPrefix, List<ResolutionProposition> propositionsList, SerializationInfo info)
	{
		int count = propositionsList.Count;
		info.AddValue(string.Format(PROPOSITIONS_COUNT, idPrefix), count);
		for (int i = 0; i < count; ++i)
		{
			ResolutionProposition prop = propositionsList[i];
			string idPostfix = i.ToString();
			info.AddValue(string.Format(RESOLUTION_ID, idPrefix, idPostfix), prop.ResolutionId);
			info.AddValue(string.Format(PROPOSER_ID, idPrefix, idPostfix), ResolutionsManager.GetPlayerSaveID(prop.Proposer));
			info.AddValue(string.Format(VOTE_CANCEL, idPrefix, idPostfix), prop.VoteForCancel);
			// The flag is derived from whether CancelProposer is set, and the loader uses it to
			// decide whether to read the ID.
			var hasCancelPropser = prop.CancelProposer != null;
			info.AddValue(string.Format(IS_CANCEL_PROPOSER, idPrefix, idPostfix), hasCancelPropser);
			if (hasCancelPropser)
			{
				info.AddValue(string.Format(CANCEL_PROPOSER_ID, idPrefix, idPostfix), ResolutionsManager.GetPlayerSaveID(prop.CancelProposer));
			}

			info.AddValue(string.Format(VOTING_TIME, idPrefix, idPostfix), prop.VotingTime);
			info.AddValue(string.Format(TIME_DURATION, idPrefix, idPostfix), prop.TimeDuration);

			SavePlayersIdList(DEFINED_TARGETS, prop.DefinedTargetPlayers, idPrefix, idPostfix, info);
			SavePlayersIdList(TARGETS, prop.TargetPlayers, idPrefix, idPostfix, info);
			SavePlayersIdList(SUPPORTERS, prop.SupportersList, idPrefix, idPostfix, info);
			// Lobby data is saved from the proposition's Rating.LobbyPoints dictionary but loaded
			// into the flat LobbyIdsAndValues pair list.
			SaveLobbyList(prop.Rating.LobbyPoints, idPrefix, idPostfix, info);
		}
	}

	private void SavePropositionsList(List<ResolutionProposition> propositionsList, BinaryWriter writer)
	{
		int count = propositionsList.Count;
		writer.Write(count);
		for (int i = 0; i < count; ++i)
		{
			writer.Write(propositionsList[i].ResolutionId);
			writer.Write(ResolutionsManager.GetPlayerSaveID(propositionsList[i].Proposer));

			writer.Write(propositionsList[i].VoteForCancel);
			// Same rule as the keyed path: the ID follows only when this flag is written as true.
			bool hasCancelPropser = propositionsList[i].CancelProposer != null;
			writer.Write(hasCancelPropser);
			if (hasCancelPropser)
			{
				writer.Write(ResolutionsManager.GetPlayerSaveID(propositionsList[i].CancelProposer));
			}
			writer.Write(propositionsList[i].VotingTime);

			writer.Write(propositionsList[i].TimeDuration);

			// These three lists and the lobby list are written in the order the loader reads them
			// into DefinedTargetPlayersIdList, TargetPlayersIdList and SupportersIdsList.
			SavePlayersIdList(propositionsList[i].DefinedTargetPlayers, writer);
			SavePlayersIdList(propositionsList[i].TargetPlayers, writer);
			SavePlayersIdList(propositionsList[i].SupportersList, writer);
			SaveLobbyList(propositionsList[i].Rating.LobbyPoints, writer);
		}
	}

	//Deserialization load players id list
	private void LoadPlayerIdList(List<int> listToFill, BinaryReader reader)
	{
		// Appends without clearing the destination; each entry is one Int32 ID after the count.
		int count = reader.ReadInt32();
		for (var i = 0; i < count; ++i)
		{
			var playerId = reader.ReadInt32();
			listToFill.Add(playerId);
		}
	}

	//Deserialization load players id list
	private void LoadPlayerIdList(string text, List<int> listToFill, string idPrefix, string resolutionPrefix, SerializationInfo info)
	{
		int count = info.GetInt32(string.Format(TARGETS_COUNT, idPrefix, text, resolutionPrefix));
		for (var i = 0; i < count; ++i)
		{
			var playerId = info.GetInt32(string.Format(TARGET_ID, idPrefix, text, resolutionPrefix, i.ToString()));
			listToFill.Add(playerId);
		}
	}

	//Deserialization load lobby id list
	private void LoadLobbyList(List<Pair<int, float>> listToFill, string idPrefix, string resolutionPrefix, SerializationInfo info)
	{
		// Clears the destination first, unlike LoadPlayerIdList, so repeated loads do not
		// accumulate pairs.
		listToFill.Clear();
		int count = info.GetInt32(string.Format(LOBBY_PLAYERS_COUNT, idPrefix, resolutionPrefix));
		for (var i = 0; i < count; ++i)
		{
			string idPostfix = i.ToString();
			var playerId = info.GetInt32(string.Format(LOBBY_PLAYER_ID, idPrefix, resolutionPrefix, idPostfix));
			var value = info.GetSingle(string.Format(LOBBY_PLAYER_VALUE, idPrefix, resolutionPrefix, idPostfix));
			listToFill.Add(new Pair<int, float>(playerId, value));
		}
	}

	private void LoadLobbyList(List<Pair<int, float>> listToFill, BinaryReader reader)
	{
		listToFill.Clear();
		int count = reader.ReadInt32();
		for (var i = 0; i < count; ++i)
		{
			var playerId = reader.ReadInt32();
			var value = reader.ReadSingle();
			listToFill.Add(new Pair<int, float>(playerId, value));
		}
	}

	//Serialization function
	private void SaveLobbyList(Dictionary<GlobalPlayer, ResolutionRating.LobbySupport> lobbyDictionary, string idPrefix, string resolutionPrefix, SerializationInfo info)
	{
		int count = lobbyDictionary.Count;
		// Dictionaries have no index, so a manual counter numbers the keys in enumeration order; 3
		// entries produce indices 0, 1, 2, matching the loader's loop.
		int i = 0;
		info.AddValue(string.Format(LOBBY_PLAYERS_COUNT, idPrefix, resolutionPrefix), count);
		foreach (var player in lobbyDictionary.Keys)
		{
			string idPostfix = i.ToString();
			info.AddValue(string.Format(LOBBY_PLAYER_ID, idPrefix, resolutionPrefix, idPostfix), ResolutionsManager.GetPlayerSaveID(player));
			// Only each supporter's TotalValue float is kept; it is read back with GetSingle as
			// the pair's second value.
			info.AddValue(string.Format(LOBBY_PLAYER_VALUE, idPrefix, resolutionPrefix, idPostfix), lobbyDictionary[player].TotalValue);
			i++;
		}
	}

	private void SaveLobbyList(Dictionary<GlobalPlayer, ResolutionRating.LobbySupport> lobbyDictionary, BinaryWriter writer)
	{
		int count = lobbyDictionary.Count;
		writer.Write(count);
		foreach (var player in lobbyDictionary.Keys)
		{
			writer.Write(ResolutionsManager.GetPlayerSaveID(player));
			// Each entry is an Int32 save ID followed by a float TotalValue, matching ReadInt32
			// then ReadSingle in LoadLobbyList.
			writer.Write(lobbyDictionary[player].TotalValue);
		}
	}

	//Serialization function
	private void SavePlayersIdList(string text, List<GlobalPlayer> playersList, string idPrefix, string resolutionPrefix, SerializationInfo info)
	{
		// Requires a non-null list; an empty list saves only a count of 0.
		int count = playersList.Count;
		info.AddValue(string.Format(TARGETS_COUNT, idPrefix, text, resolutionPrefix), count);
		for (int i = 0; i < count; ++i)
		{
			info.AddValue(string.Format(TARGET_ID, idPrefix, text, resolutionPrefix, i.ToString()), ResolutionsManager.GetPlayerSaveID(playersList[i]));
		}
	}

	private void SavePlayersIdList(List<GlobalPlayer> playersList, BinaryWriter writer)
	{
		int count = playersList.Count;
		writer.Write(count);
		for (int i = 0; i < count; ++i)
		{
			writer.Write(ResolutionsManager.GetPlayerSaveID(playersList[i]));
		}
	}

	private void LoadMembers(BinaryReader reader)
	{
		// Reuses an existing list by clearing it, or creates one when none is set, so the members
		// list is never null after loading.
		if (membersIdList != null)
		{
			membersIdList.Clear();
		}
		else
		{
			membersIdList = new List<int>();
		}

		int count = reader.ReadInt32();
		for (var i = 0; i < count; ++i)
		{
			var memberId = reader.ReadInt32();
			membersIdList.Add(memberId);
		}
	}

	//Deserialization load members list
	private void LoadMembers(SerializationInfo info)
	{
		if (membersIdList != null)
		{
			membersIdList.Clear();
		}
		else
		{
			membersIdList = new List<int>();
		}

		int count = info.GetInt32(MEMBERS_COUNT);
		for (var i = 0; i < count; ++i)
		{
			// Keys run from UN_MEMBER_ID_0 up to the saved count minus one.
			var memberId = info.GetInt32(string.Format(MEMBER_ID, i.ToString()));
			membersIdList.Add(memberId);
		}
	}

	//Serialization function
	private void SaveMembers(SerializationInfo info)
	{
		// Requires MembersIdList to be set; unlike the loaders, the savers do not create missing
		// lists.
		int count = MembersIdList.Count;
		info.AddValue(MEMBERS_COUNT, count);
		for (int i = 0; i < count; ++i)
		{
			info.AddValue(string.Format(MEMBER_ID, i.ToString()), MembersIdList[i]);
		}
	}

	private void SaveMembers(BinaryWriter writer)
	{
		int count = MembersIdList.Count;
		writer.Write(count);
		for (int i = 0; i < count; ++i)
		{
			writer.Write(MembersIdList[i]);
		}
	}

	#endregion
}
