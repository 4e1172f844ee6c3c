/*
 * Makes a player's diplomatic-relation parameter a target for scripted effects and a source for
 * scripted conditions. Effect setters are write-only in practice: their getters return zero or a
 * shared empty instance, and assigning a value forwards it to the global relation manager, the
 * block manager, or another player's RelationModificators. Condition methods read the current
 * relation, trade-embargo status or block membership between the owner and a country id.
 * OnAfterModifiersCreated binds nineteen static modifier slots by index, and CalculateModificators
 * then fills them from the relation data between the owner and the camera-selected player.
 */
using System;
using UnityEngine;

/// <summary>
/// Represents the diplomatic relations of the player. They are represented going into
/// -100% that means full hostility, until 100% meaning total cooperation.
/// </summary>
[Serializable]
public class PlayerRelation : FloatParameter
{
	/// <summary>
	/// Effect and condition names; CanShowModificatorIcons compares them against the modified
	/// parameter name of a dynamic modifier to choose the icon rule.
	/// </summary>
	public const string ADD_RELATION_EFFECT = "AddPlayerRelation";
	public const string ADD_RELATION_IN_BLOCK = "AddBlockRelation";
	public const string ADD_RELATION_IN_BLOCK_TO_COUNTRY = "AddBlockRelationInCountry";
	public const string ADD_RELATION_ALL_WORLD = "RelationModifierWithAll";
	public const string ADD_RELATION_ALL_WORLD_TO_COUNTRY = "RelationModifierWithAllToCountry";
	public const string RELATIONS_WITH_COUNTRY = "RelationsWithCountry";
	public const string HAVE_EMBARGO_WITH_COUNTRY = "HaveEmbargoWithCountry";
	public const string IS_PLAYER_IN_OUR_BLOCK = "IsPlayerInOurBlock";
	public const string ADD_RELATION_BLOCK_SPY = "AddSpyOperationBlockRelationInCountry";
	public const string NGO_ADD_RELATION_ALL_WORLD = "NgoRelationModifierWithAll";

	public PlayerRelation(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
	{
	}

	/// <summary>
	/// Static modifier slots, each bound in OnAfterModifiersCreated to the index of the matching
	/// RelationModificators member and filled in CalculateModificators from a RelationMod field.
	/// </summary>
	private ParameterModifier BaseModifier { get; set; }
	private ParameterModifier SameCultureModifier { get; set; }
	private ParameterModifier SameCivilizationModifier { get; set; }
	private ParameterModifier HaveCoreProvinceModifier { get; set; }
	private ParameterModifier EnemyFriendModifier { get; set; }
	private ParameterModifier PoliticSystemModifier { get; set; }
	private ParameterModifier HightMilitarismModifier { get; set; }
	private ParameterModifier InBlockModifier { get; set; }
	private ParameterModifier TradeModifier { get; set; }
	private ParameterModifier WarModifier { get; set; }
	private ParameterModifier AlianceModifier { get; set; }
	private ParameterModifier BadBoyModifier { get; set; }
	private ParameterModifier BetweenBlockLeadersModifier { get; set; }
	private ParameterModifier ToCountryLiberatorModifier { get; set; }
	private ParameterModifier HistoricalRelationModifier { get; set; }
	private ParameterModifier RelationWithAll { get; set; }
	private ParameterModifier ToLiberatedCountryOldOwnerModifier { get; set; }
	private ParameterModifier StockExchangeModifier { get; set; }
	private ParameterModifier BlockSpyOperationModifier { get; set; }


	/// <summary>
	/// Serialized world-wide relation offset; RelationModifierWithAllToCountry adds to it on
	/// another player's RelationModificators.
	/// </summary>
	[SerializeField]
	private float relationModifierWithAll;

	[SerializeField]
	private float ngoRelationModifierWithAll;

	/// <summary>
	/// Reports RelationModificators as this parameter's modifier set; its member order is the index
	/// order OnAfterModifiersCreated relies on.
	/// </summary>
	public override Type ModifierTypes
	{
		get { return typeof (RelationModificators); }
	}

	public float RelationModifierWithAll {
		get {
			return relationModifierWithAll;
		}
		set {
			relationModifierWithAll = value;
		}
	}

	public float NgoRelationModifierWithAll {
		get {
			return ngoRelationModifierWithAll;
		}
		set {
			ngoRelationModifierWithAll = value;
		}
	}

	/// <summary>
	/// Reading always gives 0; assigning adds the value to the human player's NGO world-wide
	/// offset, so setting 5 twice adds 10, and nothing happens when GlobalManager has no human
	/// player.
	/// </summary>
	public float NgoRelationModifierWithAllToPlayer {
		get {
			return 0f;
		}
		set {
			GlobalPlayer player = GlobalManager.Instance.Player;
			if (player != null)
			{
				player.RelationModificators.NgoRelationModifierWithAll += value;
			}
		}
	}

	/// <summary>
	/// The value's TargetId is a country id; its Value is added to the world-wide offset of the
	/// player owning that country, and an unknown country is ignored.
	/// </summary>
	public FloatPropertyWithTarget RelationModifierWithAllToCountry {
		get {
			return FloatPropertyWithTarget.EmptyInstance;
		}
		set {
			GlobalManager manager = GlobalManager.Instance;
			GlobalPlayer player = manager.Countries.GetPlayerFromCountryId (value.TargetId);
			if (player != null)
			{
				player.RelationModificators.RelationModifierWithAll += value.Value;
			}
		}
	}

	[NeutralizeParameter]
	public FloatPropertyWithTarget AddPlayerRelation {
		private get {
			return FloatPropertyWithTarget.EmptyInstance;
		}
		set {
			GlobalManager manager = GlobalManager.Instance;
			GlobalPlayer player = manager.Countries.GetPlayerFromCountryId (value.TargetId);
			if (player != null)
			{
				manager.relations.AddPlayerRelation(Owner, player, value.Value);
			}
		}
	}

	[NeutralizeParameter]
	public float AddBlockRelation {
		private get {
			return 0f;
		}
		set {
			Block block = Owner.MemberOfBlock;
			if (block != null) {
				RelationManager relations = GlobalManager.Instance.relations;
				GlobalManager.Instance.blocks.RecalculateRelationInWholeBlock (block, value, false);
			}
		}
	}

	[NeutralizeParameter]
	public FloatPropertyWithTarget AddBlockRelationInCountry {
		private get {
			return FloatPropertyWithTarget.EmptyInstance;
		}
		set {
			GlobalManager manager = GlobalManager.Instance;
			GlobalPlayer player = manager.Countries.GetPlayerFromCountryId (value.TargetId);

			if (value != null && player != null && player.MemberOfBlock != null) {
				RelationManager relations = GlobalManager.Instance.relations;
				GlobalManager.Instance.blocks.RecalculateRelationInWholeBlock (player.MemberOfBlock, value.Value,false);
			}
		}
	}

	[NeutralizeParameter]
	public FloatPropertyWithTarget AddSpyOperationBlockRelationInCountry {
		private get {
			return FloatPropertyWithTarget.EmptyInstance;
		}
		set {
			GlobalManager manager = GlobalManager.Instance;
			GlobalPlayer player = manager.Countries.GetPlayerFromCountryId (value.TargetId);

			if (value != null && player != null && player.MemberOfBlock != null) {
				RelationManager relations = GlobalManager.Instance.relations;
				GlobalManager.Instance.blocks.RecalculateRelationInWholeBlockSpy (player.MemberOfBlock, value.Value,false);
			}
		}
	}

	/// <summary>
	/// Decides per effect whether a dynamic modifier icon appears while selectedPlayer is
	/// inspected; effects not named below keep the default of showing.
	/// </summary>
	public override bool CanShowModificatorIcons(ParameterModifierDynamic dynamicMod, GlobalPlayer selectedPlayer,
		PlayerProvince selectedProvince)
	{
		bool show = true;
		string effect = dynamicMod.CurrEffect.ParameterToModify;
		if (effect == ADD_RELATION_EFFECT)
		{
			// Equivalent to showing only when OtherPlayer is set and is the selected player.
			if ((dynamicMod.OtherPlayer != null && dynamicMod.OtherPlayer != selectedPlayer) || dynamicMod.OtherPlayer == null)
				show = false;
		}
		else if (effect == ADD_RELATION_IN_BLOCK || effect == ADD_RELATION_IN_BLOCK_TO_COUNTRY || effect == ADD_RELATION_BLOCK_SPY)
		{
			// Block effects start hidden and are shown only if the block they resolve to contains
			// the human player.
			show = false;
			Block modifierBlock = null;
			// ADD_RELATION_IN_BLOCK with ToOtherPlayer set also enters here but matches neither
			// inner case, so modifierBlock stays null and the icon stays hidden.
			if (dynamicMod.CurrEffect.ToOtherPlayer || effect == ADD_RELATION_IN_BLOCK_TO_COUNTRY || effect == ADD_RELATION_BLOCK_SPY)
			{
				if (effect ==  ADD_RELATION_IN_BLOCK_TO_COUNTRY)
				{
					if (dynamicMod.OtherPlayer != null)
					modifierBlock = dynamicMod.OtherPlayer.MemberOfBlock;
				}
				else if (effect ==  ADD_RELATION_BLOCK_SPY)
				{
					Country country = null;
					// The spy effect resolves its block through the country named by TargetId, not
					// through OtherPlayer.
					if (!string.IsNullOrEmpty (dynamicMod.TargetId)) {
						country = GlobalManager.Instance.Countries.GetCountry (dynamicMod.TargetId);
					}
					if(country != null)
					modifierBlock = country.Owner.MemberOfBlock;
				}
			}
			else
			{
				// Without a target, the block is the one the parameter owner belongs to.
				modifierBlock = dynamicMod.BaseParameterOwner.Owner.MemberOfBlock;
			}

			if (modifierBlock != null && modifierBlock.IsPlayerInBlock(GlobalManager.Instance.Player))
				show = true;
		}
		else if (effect == ADD_RELATION_ALL_WORLD || effect == NGO_ADD_RELATION_ALL_WORLD)
		{
			show = true;
		}
		else if (effect == ADD_RELATION_ALL_WORLD_TO_COUNTRY)
		{
			show = true;
		}

		// Overrides every rule above: nothing is shown while the inspected player is the human
		// player.
		if (selectedPlayer == GlobalManager.Instance.Player)
			show = false;

		return show;
	}

	public override void ApplyEffect(EffectValue effect, float vaule, int elementType)
	{
		
	}

	/// <summary>
	/// Values are always relative to the camera-selected player; with no owner or no selection, or
	/// no relation data for the pair, the modifiers keep whatever they held before.
	/// </summary>
	public override void CalculateModificators()
	{
		GlobalPlayer player = GlobalManager.Instance.camSelector.SelectedPlayer;
		if (Owner == null || player == null)
		{
			return;
		}

		RelationManager relManager = GlobalManager.Instance.relations;
		RelationMod realtionClass = relManager.GetRelationClass (Owner.ID, player.ID);
		if (realtionClass != null) {
			// The base slot gets a fixed 50 rather than a value read from the relation data.
			SetModifierValue (50, BaseModifier);
			SetModifierValue (realtionClass.SameCultureMod, SameCultureModifier);
			SetModifierValue (realtionClass.SameCivilMod, SameCivilizationModifier);
			SetModifierValue (realtionClass.CoreToProvinceMod, HaveCoreProvinceModifier);
			SetModifierValue (realtionClass.EnemyFriendMod, EnemyFriendModifier);
			SetModifierValue (realtionClass.DemocracyToOtherMod, PoliticSystemModifier);
			SetModifierValue (realtionClass.HightMilitarismMod, HightMilitarismModifier);
			SetModifierValue (realtionClass.RelationBlock, InBlockModifier);
			SetModifierValue (realtionClass.TradeRelationMod, TradeModifier);
			SetModifierValue (realtionClass.InWarMod, WarModifier);
			SetModifierValue (realtionClass.AlianceAtWarMod, AlianceModifier);
			SetModifierValue (realtionClass.HightBadBoyMod, BadBoyModifier);
			SetModifierValue (realtionClass.BetweenBlockLeadersMod, BetweenBlockLeadersModifier);
			SetModifierValue (realtionClass.ToCountryLiberator, ToCountryLiberatorModifier);
			SetModifierValue (realtionClass.HistoricEnemyFriend, HistoricalRelationModifier);
			SetModifierValue (realtionClass.ToLiberatedCountryOldOwner, ToLiberatedCountryOldOwnerModifier);
			SetModifierValue (realtionClass.StockExchangeMod, StockExchangeModifier);
			SetModifierValue (realtionClass.BlockSpyOperation, BlockSpyOperationModifier);
			SetModifierValue (realtionClass.RelationWithAll, RelationWithAll);
		}
	}

	[ConditionDescription(negatedDesc: false, showRelationDrop: true, showValueDrop: true, showBoolDrop: false)]
	public float RelationsWithCountry(string playerId, float relations, bool boolValue)
	{
		float currentRelation = -100;
		GlobalManager manager = GlobalManager.Instance; 
		GlobalPlayer player = manager.Countries.GetPlayerFromCountryId (playerId);
		if(player != null)
		{
			currentRelation = manager.relations.GetPlayerRelation(Owner,player);
		}
		return currentRelation;
	}

	[ConditionDescription(negatedDesc: false, showRelationDrop: false, showValueDrop: true, showBoolDrop: false)]
	public float RelationsWithHumanCountry(string playerId, float relations, bool boolValue)
	{
		float currentRelation = -100;
		GlobalManager manager = GlobalManager.Instance; 
		GlobalPlayer player = manager.Player;
		if(player != null)
		{
			currentRelation = manager.relations.GetPlayerRelation(Owner,player);
		}
		return currentRelation;
	}

	[ConditionDescription(negatedDesc: false, showRelationDrop: true, showValueDrop: false, showBoolDrop: true)]
	public bool HaveEmbargoWithCountry(string playerId, float relations, bool haveEmbargo)
	{
		bool currentRelation = false;
		GlobalManager manager = GlobalManager.Instance; 
		GlobalPlayer player = manager.Countries.GetPlayerFromCountryId (playerId);
		if(player != null)
		{
			currentRelation = Owner.Economy.ExportEffiency.HaveTradeEmbargo (player);
		}
		if (!haveEmbargo) {
			currentRelation = !currentRelation;
		}
		return currentRelation;
	}

	[ConditionDescription(negatedDesc: false, showRelationDrop: true, showValueDrop: false, showBoolDrop: true)]
	public bool IsPlayerInOurBlock(string otherPlayerId, float uselessFloat, bool trueIfNotInBlock)
	{
		Block block = Owner.MemberOfBlock;
		bool currentPlayerInBlock = false;
		if (block != null) {
			var playersInBlock = Owner.PlayersInBlock;
			for (int i = 0; i < playersInBlock.Count; ++i) {
				var blockPlayer = playersInBlock [i];
				if (blockPlayer.Country.id == otherPlayerId) {
					currentPlayerInBlock = true;
					break;
				}
			}
		}
		if (trueIfNotInBlock) {
			currentPlayerInBlock = !currentPlayerInBlock;
		}
		return currentPlayerInBlock;
	}

	protected override void OnAfterModifiersCreated()
	{
		BaseModifier =  StaticModificator[0];
		SameCultureModifier =  StaticModificator[1];
		SameCivilizationModifier =  StaticModificator[2];
		HaveCoreProvinceModifier =  StaticModificator[3];
		EnemyFriendModifier =  StaticModificator[4];
		PoliticSystemModifier =  StaticModificator[5];
		HightMilitarismModifier =  StaticModificator[6];
		InBlockModifier =  StaticModificator[7];
		TradeModifier =  StaticModificator[8];
		WarModifier =  StaticModificator[9];
		AlianceModifier =  StaticModificator[10];
		BadBoyModifier =  StaticModificator[11];
		BetweenBlockLeadersModifier =  StaticModificator[12];
		ToCountryLiberatorModifier =  StaticModificator[13];
		HistoricalRelationModifier = staticModificator [14];
		ToLiberatedCountryOldOwnerModifier = staticModificator[15];
		StockExchangeModifier = staticModificator [16];
		BlockSpyOperationModifier = staticModificator [17];
		RelationWithAll = staticModificator [18];
	}

	#region Enums

	/// <summary>
	/// Member order is the static modifier index order used in OnAfterModifiersCreated and
	/// CalculateModificators.
	/// </summary>
	public enum RelationModificators
	{
		Base,
		SameCulture,
		SameCivilization,
		HaveCoreProvince,
		EnemyFriend,
		PoliticSystem,
		HightMilitarism,
		InBlock,
		Trade,
		War,
		Aliance,
		BadBoy,
		BetweenBlockLeaders,
		ToCountryLiberator,
		HistoricalRelation,
		ToLiberatedCountryOldOwner,
		StockExchange,
		BlockSpyOperation,
		RelationWithAll
	}

	#endregion
}
