/*
 * Defines the effect kinds that projects, perks and spy actions can carry, plus static helpers
 * that apply province-level effects between two players. Each helper first decides which player is
 * affected, from swapPlayers and whether the second player is null. It then works on that player's
 * provinces: adding one to a country's core, scaling its GDP or changing its culture.
 * AddRandomProvinceFromNeighborhoodToOurCore picks a candidate province and passes its id to
 * AddProvinceToCore, which does the actual core insertion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Property
{

	/// <summary>
	/// Unity serializes enum fields, such as PropertyDescription.effectType, by their integer
	/// value. Inserting, removing or reordering members therefore changes which type existing
	/// serialized assets point to.
	/// </summary>
	public enum Type
	{
		Relation,
		RelationInBlock,

		Money,
		Debt,
		DebtIntres,
		DebtLimit,

		Score,
		ActionPoints,
		Population,
		PopulationGrow,

		Gdp,
		GdpGrow,
		Unemployes,
		UnemployesGrow,

		TaxRate,
		TaxIncomeMod,
		ProjectCostMod,

		EconomyControl,
		PersonalControl,
		Militarism,

		Unhappy,
		TradeEffiency,
		TradeEmbargo,

		ArmyAttackMod,
		ArmyAddUnit,
		ArmyUnlockUnit,
		ArmyUnkeepMod,
		ArmyLimitMod,

		ResourcesMod,

		HdiLevel,

		BadBoy,
		BadBoyDecreaseMod,

		WarEuxhaution,
		WarEuxhautionDecreasedMod,

		// diplomatic perks
		AddProvinceToCore,
		AddCulture,

		// on election won - easiest way to refresh the ONZ
		SetONZresolutionToAttack,

		/// trigger harcoded event (creates new proposition)
		TriggerEvent,

		// spy
		ChanceToSpyOperationFail,
		ChangeSelectedProvinceCultureToAcceptable,
		IncreaseAnxietyInSelectedProvince,
		ChangeSelectedProvinceGDP,
		AddSelectedProvinceToOurCore,
		AddRandomProvinceFromNeighborhoodToOurCore,

		// for keeping old projects in the game in relict state, can be removed in new versions
		BonusScorePerBlockProvince,
		BonusGDPPerBlockProvince,
		BonusPopulationGrowthPerBlockPlayer,
		ModifyEconomyControlTarget,
		ModifyPersonalControlTarget,
		ModifyMilitarismTarget,
		AddUnitAttackModificator,
		BlockIntegrationBonusResources,
	};

	public Property()
	{
	}

	// return true if the property is related to a specific target object (id stored in targetId)
	public static bool UseTargetObjectId(Property.Type type, out bool showAlsoValue)
	{
		showAlsoValue = false;
		return false;
	}

	public static void ApplyEffect(Property.Type type, GlobalPlayer owner, GlobalPlayer other, float val, string targetId, bool swapPlayers) // also other can be null, expecially when we modify the target concept
	{
	}

	public static string FormatPropertyValue(Property.Type type, float value)
	{
		return string.Empty;
	}

	private static int GetIntValue(float value)
	{
		return Mathf.RoundToInt(value);
	}

	/// <summary>
	/// Without swapPlayers, owner receives and other gives up a province; with it, the roles
	/// reverse. Candidates are the giver's provinces adjacent to the receiver that are not already
	/// in the receiver's core. Random.Range with int bounds excludes the upper bound, so the index
	/// runs from 0 to count-1. With no candidates, or either player null, nothing changes.
	/// </summary>
	private static void AddRandomProvinceFromNeighborhoodToOurCore(GlobalPlayer owner, GlobalPlayer other, bool swapPlayers)
	{
		if (owner == null || other == null)
			return;

		GlobalPlayer receiver = null;
		GlobalPlayer potentialLender = null;

		if (!swapPlayers)
		{
			receiver = owner;
			potentialLender = other;
		}
		else
		{
			receiver = other;
			potentialLender = owner;
		}		

		Country receiverCountry = receiver.Country;
		List<PlayerProvince> potentialProvincesToLoan = potentialLender.GetProvincesAdjacentTo(receiver);
		List<PlayerProvince> potentialProvincesToAdd = new List<PlayerProvince>();
		for (int i = 0; i < potentialProvincesToLoan.Count; i++)
		{
			string provinceId = potentialProvincesToLoan[i].Prov.id;
			if (!receiverCountry.ProvinceInCountryCore(provinceId))			
				potentialProvincesToAdd.Add(potentialProvincesToLoan[i]);			
		}
		
		
		int count = potentialProvincesToAdd.Count;
		if (count > 0)
		{
			PlayerProvince provinceToRemove = potentialProvincesToAdd[UnityEngine.Random.Range(0, count)];
			AddProvinceToCore(receiver, provinceToRemove.Prov.id);		
		}
		

	}	

	/// <summary>
	/// value is a multiplier, not an increment. GDP 1000 with value 1.15 gives 1150, and the
	/// product is rounded to the nearest integer. An id the target player does not own leaves
	/// everything unchanged.
	/// </summary>
	private static void ChangeSelectedProvinceGDP(GlobalPlayer owner, GlobalPlayer other, string provinceId, float value, bool swapPlayers)
	{
		GlobalPlayer target = GetTargetPlayer(owner, other, swapPlayers);

		PlayerProvince pp = target.GetProvince(provinceId);

		if (pp != null)
		{
			float val = pp.GDP * value;
			pp.GDP = Mathf.RoundToInt(val);
		}
	}
	
	private static void AddProvinceToCore(GlobalPlayer owner, string provinceId)
	{
		if (owner == null )
			return;

		Country receiverCountry = owner.Country;			
		
		Province province = GlobalManager.Instance.WorldData.GetProvince(provinceId);
		GlobalPlayer provOwner = province != null && province.ProvinceContainer != null ? province.ProvinceContainer.Owner : null;
		// The province is added only when the world data knows the id and it is not already in the
		// owner's core, so repeated calls add it at most once.
		if (province != null && !receiverCountry.ProvinceInCountryCore(provinceId))		
			receiverCountry.AddCoreProvince(province.ProvinceContainer, owner);
	}

	private static void ChangeProvinceCultureToAcceptable(GlobalPlayer owner, GlobalPlayer other, string provinceId, bool swapPlayers)
	{
		GlobalPlayer target = GetTargetPlayer(owner, other, swapPlayers);

		target.ChangeProvinceCultureToAcceptable(provinceId);
	}

	private static void IncreaseAnxietyInProvince(GlobalPlayer owner, GlobalPlayer other, string provinceId, float value, bool swapPlayers)
	{
		GlobalPlayer target = GetTargetPlayer(owner, other, swapPlayers);

		PlayerProvince prov = target.GetProvince(provinceId);
		if (prov != null)		
		{
		}
	}

	/// <summary>
	/// Picks the player the effect lands on: other by default, but owner when swapPlayers is set or
	/// other is null. For example, owner A and other B with no swap gives B; with swap it gives A.
	/// </summary>
	private static GlobalPlayer GetTargetPlayer(GlobalPlayer owner, GlobalPlayer other, bool swapPlayers)
	{
		GlobalPlayer target = null;
		if (other == null || swapPlayers)
			target = owner;
		else
			target = other;
		return target;
	}
}
