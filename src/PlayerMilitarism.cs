using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Militarism level of a country; like the other system parameters it moves towards its target
/// at elections.
/// </summary>
[Serializable]
public class PlayerMilitarism : IntParameter, IVotingParameter
{
	protected int targetValue;
	protected int attackMod;

	public PlayerMilitarism()
	{
	}

	public PlayerMilitarism(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
	{
		UseMinValue = true;
		MinValue = GlobalPlayer.MIN_SYSTEM_PARAMETERS;
		UseMaxValue = true;
		MaxValue = GlobalPlayer.MAX_SYSTEM_PARAMETERS;
	}

	public PlayerMilitarism(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	public override void LoadValues(GlobalPlayerDefinition playerSource)
	{
		base.LoadValues(playerSource);
		ParameterValue = playerSource.Militarism.ParameterValue;
	}

	public int ParameterValueClamped
	{
		get { return Mathf.Clamp(ParameterValue, GlobalPlayer.MIN_SYSTEM_PARAMETERS, GlobalPlayer.MAX_SYSTEM_PARAMETERS); }
	}

	public int TargetValue
	{
		get { return targetValue; }
		set { targetValue = value; }
	}

	public int TargetValueClamped
	{
		get { return Mathf.Clamp(TargetValue, GlobalPlayer.MIN_SYSTEM_PARAMETERS, GlobalPlayer.MAX_SYSTEM_PARAMETERS); }
	}

	/// <summary>
	/// Attack bonus every unit of the country gets; effects change it by name.
	/// </summary>
	public int AttackMod
	{
		get { return attackMod; }
		set { attackMod = value; }
	}

	/// <summary>
	/// The target the next elections move militarism towards: the population growth mod, the
	/// core-province mods and the war mod of the voting rules.
	/// </summary>
	public override void CalculateValue()
	{
		if (Owner == null)
			return;

		VotingRules rules = GlobalManager.Instance.voting;
		int target = rules.PopulationGrowMod(Owner.Population.TotalPopulationGrow);
		if (Owner.HaveCoreProvinceInOtherCountry)
			target += rules.coreInOtherCntMilitaryMod;
		if (Owner.OtherCountryHaveCoreProvineInIt)
			target += rules.otherCntHaveCoreMilitaryMod;
		if (Owner.InWar)
			target += rules.warMilitaryMod;
		TargetValue = target;
	}

	/// <summary>
	/// One election moves the value towards the target by at most maxParemetersChange, as for the
	/// other system parameters.
	/// </summary>
	public int GetParameterChangeInNextElection()
	{
		VotingRules rules = GlobalManager.Instance.voting;
		return Mathf.Clamp(TargetValueClamped - ParameterValueClamped, -rules.maxParemetersChange, rules.maxParemetersChange);
	}

	/// <summary>
	/// A unit with an unlocking project can be recruited once that project is active.
	/// </summary>
	public bool IsUnitUnlocked(MilitaryUnit unit)
	{
		return string.IsNullOrEmpty(unit.unlockProjectId) || Owner.Programs.IsProjectActive(unit.unlockProjectId);
	}
}
