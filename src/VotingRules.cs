/*
 * Holds the designer-tuned rules of the political system: modifier tables, curves that turn
 * political parameters into economic and military effects, the list of political systems,
 * localization keys and text for the simulation window. Awake loads each system's localization and
 * builds a lookup list in a fixed order, so GetPoliticSystem works only after Awake has run. Start
 * then registers each system's two follow-up events with the global event manager. When a player
 * ignores a parameter or a voting, the matching event is applied for that player. For the human
 * player it is shown in a window instead. Every curve getter scales its integer parameter by the
 * same factor before evaluating the curve.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VotingRules : MonoBehaviour
{
	public int maxParemetersChange = 2;
	public const int PARAMETERS_NR = 3;

	[Header("Economy Control world effects")]
	public float worldEconomyHossa;
	public int worldHossaEconomyControlMod;
	public float worldEconomyBessa;
	public int worldBessaEconomyControlMod;

	[Header("Economy desicion effects")]
	public int ED_LowEconomyControlMod;
	public int ED_MedEconomyControlMod;
	public int ED_HightEconomyControlMod;
	public int warEconomyControlMod;

	[Header("Personal desicion effects")]
	public int ED_LowControlMod;
	public int ED_MedControlMod;
	public int ED_HightControlMod;
	public int warControlMod;

	[Header("Military desicion effects")]
	public int coreInOtherCntControlMod;
	public int otherCntHaveCoreControlMod;
	public int warMilitaryMod;
	public int coreInOtherCntMilitaryMod;
	public int otherCntHaveCoreMilitaryMod;

	[Header("Economy Control mods depending on economy statistics")]
	public List<RangeMod> unemployedEconomyControlMod = new List<RangeMod>();

	[Header("Military mods depending on economy statistics")]
	public List<RangeMod> populatioGrowMilitaryMod = new List<RangeMod>();

	[Header("Politic system curves")]
	public AnimationCurve economyControlToGdbBonus;
	public AnimationCurve economyControlToMinTaxes;
	public AnimationCurve economyControlToMaxTaxes;
	public AnimationCurve economyControlToDebtBonus;
	public AnimationCurve economyControlToProjectCost;
	public AnimationCurve controlToUnheappy;
	public AnimationCurve militarismToArmyMaintenceBonus;
	public AnimationCurve militarismToArmyLimitMod;

	[Header("Voting")]
	public List<PoliticSystem> politicSystems = new List<PoliticSystem>();

	[Header("Localization Keys")]
	public string votingResultKey;
	public string votingSimulationKey;
	public string electionChangeKey;
	public string incomingElectionChangeKey;
	public string playerPoliticalSystemChangeKey = "HINT_POLITICAL_SYSTEM_CHANGE";

	[Serializable]
	public class RangeMod
	{
		public float rangeMin;
		public int mod;
	}

	public enum ParametersTypeForRevoke{ None, All, EconomyControl, PersonalControl, Militarism }
	public enum ParametersTypeSingle{ EconomyControl, PersonalControl, Militarism }

	[Serializable]
	public class ParametersDescription
	{
		public ParametersTypeSingle parameterType;
		public string windowTitleKey;
		public Sprite mainIcon;
		public List<DescriptionParagraphy> descriptions;
	}
	[Serializable]
	public class SystemDescription
	{
		public PoliticSystem.Type politicSystem;
		public string windowTitleKey;
		public Sprite mainIcon;
		public List<DescriptionParagraphy> descriptions;
		public List<SystemIcons> modificators;
	}
	[Serializable]
	public class DescriptionParagraphy
	{
		public string paragraphyTitleKey;
		public Sprite paragraphyIcon;
		public string paragraphyTextKey;
	}
	[Serializable]
	public class SystemIcons
	{
		public Sprite spriteIcon;
		public string iconTextKey;
	}
	[SerializeField]
	public List<SystemDescription> simulationWindowSystemDescription = new List<SystemDescription>();
	[SerializeField]
	public List<ParametersDescription> simulationWindowParameterDescription = new List<ParametersDescription>();

	[Serializable]
	public class SystemEffectsLocalizationKeys
	{
		public string warRequireNegativeRelationsTextKey = "RELATION_BELOW";
		public string warRequireCasusBelliTextKey = "CASUS_BELLI";
		public string warRequireUeResolutionTextKey = "UN_RESOLUTION_REQ";
		public string noRequiresTextKey = "NO_REQUIREMENTS";
		public string orTextKey = "OR";

		public string coreRequireToAnnexationText = "CORE_PROVINCE";
	}
	public SystemEffectsLocalizationKeys systemEffectsKeys;

	private const string localizationNotSet = "NOT SET";
	/// <summary>
	/// Filled only in Awake, with one slot per system in the order Democracy, Autoritarism,
	/// Totalitarim; a type missing from politicSystems leaves a null in its slot, because List.Find
	/// returns null.
	/// </summary>
	private List<PoliticSystem> politicSystemsArray = new List<PoliticSystem>();

	private void Awake()
	{
		for(int i = 0; i < politicSystems.Count; i++)
		{
			politicSystems[i].LoadLocalization();
		}

		// The order of these three additions decides which system each enum value maps to in
		// GetPoliticSystem.
		var system1 = politicSystems.Find( system => system.type == PoliticSystem.Type.Democracy );
		politicSystemsArray.Add(system1);
		var system2 = politicSystems.Find( system => system.type == PoliticSystem.Type.Autoritarism );
		politicSystemsArray.Add(system2);
		var system3 = politicSystems.Find( system => system.type == PoliticSystem.Type.Totalitarim );
		politicSystemsArray.Add(system3);
	}

	private void Start()
	{
		var events = GlobalManager.Instance.events;
		// Both follow-up events of every system are localized and added to the global list,
		// whether or not the system's use flags are set.
		for(int i = 0; i < politicSystems.Count; i++)
		{
			politicSystems[i].afterIgnoreParameter.LoadLocalization();
			events.AddEventToGlobalList(politicSystems[i].afterIgnoreParameter);

			politicSystems[i].afterIgnoreVoting.LoadLocalization();
			events.AddEventToGlobalList(politicSystems[i].afterIgnoreVoting);
		}
	}

	public PoliticSystem GetPoliticSystem(PoliticSystem.Type type)
	{
		// Indexes by the enum's integer value, so it relies on that value matching the insertion
		// order in Awake; before Awake the list is empty and this throws.
		return politicSystemsArray[(int)type];
	}

	public float PoliticalParamterCurvesMultiplayer
	{
		get{
			// Maps a parameter equal to MAX_SYSTEM_PARAMETERS to 1 and half of it to 0.5, so the
			// curves are read over 0 to 1 for in-range values; the float literal keeps this from
			// being integer division.
			return 1f / GlobalPlayer.MAX_SYSTEM_PARAMETERS;
		}
	}

	public void PlayerIgnoredParameter(GlobalPlayer player)
	{
		PoliticSystem playerPolitics = player.PoliticSystem;
		if( playerPolitics.useIgnoreParameterEvent )
		{
			WorldEvent ignoreParamterEvent = playerPolitics.afterIgnoreParameter;
			// An event with no options is skipped, because the automatic path below needs option
			// 0.
			if(ignoreParamterEvent == null || ignoreParamterEvent.options.Count == 0)
				return;

            // The player is set on the shared template before the copy is taken, and the copy is
            // what gets applied or shown.
            ignoreParamterEvent.eventPlayer = player;
			EventManager eventManager = GlobalManager.Instance.events;
            WorldEvent ignoreParameterCopy = ignoreParamterEvent.GetCopy();

			// Any player other than the local one gets the first option applied automatically. The
			// local player is shown the event window and chooses.
			if (player != GlobalManager.Instance.Player && ignoreParameterCopy.options.Count > 0) {
				eventManager.SelectEventOption( ignoreParameterCopy, ignoreParameterCopy.options [0], player, true );
			} else {
				eventManager.ShowEventWindow (ignoreParameterCopy, player);
			}
		}
	}

    public void PlayerIgnoredVoting(GlobalPlayer player)
	{
		PoliticSystem playerPolitics = player.PoliticSystem;
		if( playerPolitics.useIgnoreVotingEvent )
		{
			WorldEvent ignoreVotingEvent = playerPolitics.afterIgnoreVoting;
			if(ignoreVotingEvent == null || ignoreVotingEvent.options.Count == 0)
				return;

			// Unlike PlayerIgnoredParameter, this works on the shared event itself rather than on
			// a copy.
			ignoreVotingEvent.eventPlayer = player;
			EventManager eventManager = GlobalManager.Instance.events;

			if (player != GlobalManager.Instance.Player && ignoreVotingEvent.options.Count > 0) {
				eventManager.SelectEventOption( ignoreVotingEvent, ignoreVotingEvent.options [0], player, true );
			} else {
				eventManager.ShowEventWindow (ignoreVotingEvent, player);
			}
		}

		// The achievement check runs for human players even when the system does not use the
		// ignore-voting event; it is skipped if no AchievementsManager instance exists.
		AchievementsManager achievements = AchievementsManager.Instance;
		if(player.IsHumanPlayer &&  achievements != null){
			achievements.CheckAchievement( achievements.IgnoredVotingAchievement );
		}
	}

	public SystemDescription GetSystemDescription(PoliticSystem.Type currentSystem)
	{
		// Returns the first entry whose system matches, or null if none does, so callers must
		// handle a missing description.
		for(int i = 0; i < simulationWindowSystemDescription.Count; i++)
		{
			if( simulationWindowSystemDescription[i].politicSystem == currentSystem )
			{
				return simulationWindowSystemDescription[i];
			}
		}
		return null;
	}

	public ParametersDescription GetPoliticParameterDescription(ParametersTypeSingle currentParameter)
	{
		// Same linear search as GetSystemDescription: first match by parameter type, else null.
		for(int i = 0; i < simulationWindowParameterDescription.Count; i++)
		{
			if( simulationWindowParameterDescription[i].parameterType == currentParameter )
			{
				return simulationWindowParameterDescription[i];
			}
		}
		return null;
	}

	public float GetGdpGrowBonus(int economyControl)
	{
		// Like each curve getter below, this scales the raw parameter through
		// PoliticalParamterCurvesMultiplayer and reads the curve at that point; values past the
		// curve's keys follow the curve's wrap settings.
		return economyControlToGdbBonus.Evaluate( economyControl * PoliticalParamterCurvesMultiplayer );
	}

	public float GetMinTaxes(int economyControl)
	{
		return economyControlToMinTaxes.Evaluate( economyControl * PoliticalParamterCurvesMultiplayer );
	}

	public float GetMaxTaxes(int economyControl)
	{
		return economyControlToMaxTaxes.Evaluate( economyControl * PoliticalParamterCurvesMultiplayer );
	}

	public float GetDebtBonus(int economyControl)
	{
		return economyControlToDebtBonus.Evaluate( economyControl * PoliticalParamterCurvesMultiplayer );
	}

	public float GetProjectCostBonus(int economyControl)
	{
		return economyControlToProjectCost.Evaluate( economyControl * PoliticalParamterCurvesMultiplayer );
	}

	public float GetUnheappyMod(int personalControl)
	{
		return controlToUnheappy.Evaluate(personalControl * PoliticalParamterCurvesMultiplayer);
	}

	public float GetArmyCostMod(int militarism)
	{
		return militarismToArmyMaintenceBonus.Evaluate(militarism * PoliticalParamterCurvesMultiplayer);
	}

	public float GetArmyLimitMod(int militarism)
	{
		return militarismToArmyLimitMod.Evaluate(militarism * PoliticalParamterCurvesMultiplayer);
	}

	public int UnemployedMod(float unwork)
	{
		// Returns the mod of the last entry whose rangeMin is strictly below the value. With
		// entries {0:1}, {5:2}, {10:3}: 7 gives 2, 5 gives 1 because 5 > 5 is false, and 0 or less
		// gives 0.
		for(int i = unemployedEconomyControlMod.Count - 1; i >= 0; i--)
		{
			if(unwork > unemployedEconomyControlMod[i].rangeMin)
			{
				return unemployedEconomyControlMod[i].mod;
			}
		}
		return 0;
	}

	public int PopulationGrowMod(float grow)
	{
		// Same backward threshold search as UnemployedMod, over the population-growth table; a
		// value at or below every rangeMin yields 0.
		for(int i = populatioGrowMilitaryMod.Count - 1; i >= 0; i--)
		{
			if(grow > populatioGrowMilitaryMod[i].rangeMin)
			{
				return populatioGrowMilitaryMod[i].mod;
			}
		}
		return 0;
	}
}
