using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class changes effect options of RiotEvent based on their values
/// </summary>
[Serializable]
public class RiotSupportRewardModifier 
{
	[Serializable]
	private class RiotSupportRewardSettings
	{
		public enum ModifierType
		{
			GDP_SCALE
		}
		// Parameter name e.g. player or general occupation
		[SerializeField]
		private ParameterProvider.ParameterMappingType propertyCategory;
		// Name of the effect parameter to modify
		[SerializeField]
		private string effectName = string.Empty;
		
		// What modification will be used with value modifier
		[SerializeField]
		private ModifierType valueScaleType;
		[SerializeField]
		private float valueModifier = 1f;

		/// <summary>
		/// Applies only when both the mapping category and the parameter name match. The effect
		/// value is overwritten, not scaled, with the reference value times valueModifier.
		/// </summary>
		public bool ModifyValue(GlobalPlayer player, EffectValue effectValue)
		{
			if (effectValue.ParameterMapping == propertyCategory && effectValue.ParameterToModify == effectName)
			{
				float refModifier;
				switch (valueScaleType)
				{
				case ModifierType.GDP_SCALE:
					refModifier = player.Economy.GDP.ParameterValue;
					
					break;
					
				// An unknown scale type sets the effect value to 0.
				default:
					refModifier = 0f;
					break;
				}
				effectValue.Value = refModifier * valueModifier;
					
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", propertyCategory, effectName);
		}
	}
	[SerializeField]
	private List<RiotSupportRewardSettings> rewardModifiersList  = new List<RiotSupportRewardSettings>();
	
	/// <summary>
	/// Null input leaves the option unchanged. Each effect is edited in place in the option's own
	/// list.
	/// </summary>
	public void ModifyEffectValues(GlobalPlayer sourcePlayer, WorldEventOption worldEventOption)
	{
		if (worldEventOption == null || sourcePlayer == null)
			return;

		List<EffectValue> effects = worldEventOption.effects;
		for (int i = 0; i < effects.Count; i++) 
		{
			EffectValue effectValue = effects[i];
			EditSingleEffectValue(sourcePlayer, effectValue);
		}
	}

	/// <summary>
	/// Edit single effect value
	/// </summary>
	/// <param name="sourcePlayer">Source player.</param>
	/// <param name="effectValue">Effect value.</param>
	private void EditSingleEffectValue(GlobalPlayer sourcePlayer, EffectValue effectValue)
	{
		if (effectValue == null)
			return;
		for (int i = 0; i < rewardModifiersList.Count; i++) 
		{
			RiotSupportRewardSettings rewardModifier = rewardModifiersList[i];
			if (rewardModifier == null)
				continue;
			// Only the first matching setting is applied to each effect.
			if (rewardModifier.ModifyValue(sourcePlayer, effectValue))
				return;
		}
	}
}
