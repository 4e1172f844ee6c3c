/*
 * Tracks a player's natural resources: the income from provinces, block leadership and block
 * integration, and the amounts consumed by units, projects, warheads and buildings. TotalResources
 * sums the income sources, and AvailableResources subtracts ResourcesInUse from it.
 * UpdateResources recomputes the derived amounts from the owner's current state and pushes each
 * one into a static modifier, with consumption pushed as a negative value. Block integration pays
 * the block leader a share of every other member's total through RecalculateBlock. State is
 * persisted both through a SerializationInfo constructor and GetObjectData pair and through a
 * LoadObject and SaveObject binary pair whose field orders must match.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;


/// <summary>
/// Used to control personal player resources and in use resources.
/// </summary>
[Serializable]
public class PlayerResources : IntParameter
{

	/// <summary>
	/// Parameterless constructor; counters keep their default values.
	/// </summary>
	public PlayerResources ()
	{
	}

	/// <summary>
	/// Starts with unit and project consumption at zero.
	/// </summary>
	public PlayerResources (ParameterProvider.ParameterMappingType propertyMapping, GlobalPlayer owner) : base(propertyMapping, owner)
	{
		ResourcesInUseByUnits = 0;
		ResourcesInUseByProjects = 0;
	}

	/// <summary>
	/// Reads the keys written by GetObjectData. Setting ResourcesFromBlockIntegrationModifier runs
	/// RecalculateResourcesFromBlock, and the following line then replaces that result with the
	/// stored blockIntegrationResources.
	/// </summary>
	public PlayerResources(SerializationInfo info, StreamingContext context) : base(info,context)
	{
		NaturalResourcesMod = info.GetSingle (NATURAL_RESOURCES_MOD);
		AdditionalResources = info.GetInt32 (ADDITIONAL_RESOURCES_STRING);
		ResourcesInUseByUnits = (int)info.GetValue (RESOURCES_IN_USE_BY_UNITS, typeof(int));
		ResourcesInUseByProjects = (int)info.GetValue (RESOURCES_IN_USE_BY_PROJECTS, typeof(int));
		ResourcesInUseByWarheads = (int)info.GetValue (RESOURCES_IN_USE_BY_WARHEADS, typeof(int));
		ResourcesInUseByBuildings = info.GetInt32 (RESOURCES_IN_USE_BY_BUILDINGS);
		ResourcesForBlockLeader = (int)info.GetValue (RESOURCES_FOR_BLOCK_LEADER, typeof(int));
		ResourcesFromBlockIntegrationModifier = info.GetSingle (RESOURCES_FROM_BLOCK_INTEGRATION_MODIFIER);
		blockIntegrationResources = (int)info.GetValue (BLOCK_INTEGRATION_RESOURCES, typeof(int));
		CurrentResourcesFromProvinces = info.GetSingle (RESOURCES_FROM_PROVINCES);
	}


	/// <summary>
	/// Key names for SerializationInfo; renaming one breaks loading of data saved under the old
	/// key.
	/// </summary>
	private const string NATURAL_RESOURCES_MOD = "NATURAL_RESOURCES_MOD";
	private const string NGO_NATURAL_RESOURCES_MOD = "NGO_NATURAL_RESOURCES_MOD";
	private const string ADDITIONAL_RESOURCES_STRING = "ADDITIONAL_RESOURCES_STRING";
	private const string RESOURCES_IN_USE_BY_UNITS = "RESOURCES_IN_USE_BY_UNITS";
	private const string RESOURCES_IN_USE_BY_PROJECTS = "RESOURCES_IN_USE_BY_PROJECTS";
	private const string RESOURCES_IN_USE_BY_WARHEADS = "RESOURCES_IN_USE_BY_WARHEADS";
	private const string RESOURCES_IN_USE_BY_BUILDINGS = "RESOURCES_IN_USE_BY_BUILDINGS";
	private const string RESOURCES_FOR_BLOCK_LEADER = "RESOURCES_FOR_BLOCK_LEADER";
	private const string RESOURCES_FROM_BLOCK_INTEGRATION_MODIFIER = "RESOURCES_FROM_BLOCK_INTEGRATION_MODIFIER";
	private const string BLOCK_INTEGRATION_RESOURCES = "BLOCK_INTEGRATION_RESOURCES";
	private const string RESOURCES_FROM_PROVINCES = "RESOURCES_FROM_PROVINCES";
	/// <summary>
	/// Public effect names; BLOCK_INTEGRATOR is matched in CanShowModificatorIcons and
	/// GetBlockIntegratorValue.
	/// </summary>
	public const string BLOCK_INTEGRATOR = "ResourcesFromBlockIntegrationModifier";
	public const string ADDITIONAL_RESOURCES = "AdditionalResources";
	public const string IMPORT_EXPORT_RESOURCES = "ImportExportResources";
	public const string PROVINCE_RESOURCES = "ModifyResourcesInProvince";

	#region Modifiers

	/// <summary>
	/// Member values are the static modifier indices bound in OnAfterModifiersCreated (BaseLevel 0
	/// through UsedByWarheads 6).
	/// </summary>
	public enum ResourcesModifiers
	{
		BaseLevel,
		BonusForBlockLeader,
		BlockIntegrationModifier,
		UsedByUnits,
		UsedByProjects,
		UsedByBuildings,
		UsedByWarheads
	}

	private ParameterModifier BaseLevelModifier  { get; set; }
	private ParameterModifier UsedByProjectsModifier { get; set; }
	private ParameterModifier UsedByUnitsModifier { get; set; }
	private ParameterModifier UsedByBuildingsModifier { get; set; }
	private ParameterModifier UsedByWarheadsModifier { get; set; }
	private ParameterModifier BonusForBlockLeaderModifier { get; set; }
	private ParameterModifier BlockIntegrationModifier { get; set; }

	#endregion

	[SerializeField]
	private float ngoResourcesMod;

	/// <summary>
	/// Defaults to 1, so GetResourcesFromProvinces passes ParameterValue through unchanged until a
	/// modifier or the NGO offset applies.
	/// </summary>
	[SerializeField]
	private float resourcesMod = 1f;

	public float NaturalResourcesMod { 
		get {
			return resourcesMod;
		}
		set {
			resourcesMod = value;
		}
	}

	public float NgoNaturalResourcesMod {
		get {
			return ngoResourcesMod;
		}
		set {
			ngoResourcesMod = value;
		}
	}

	[SerializeField]
	private int additionalResources;

	public int AdditionalResources {
		get {
			return additionalResources;
		}
		set {
			additionalResources = value;
		}
	}

	[SerializeField]
	private int resourcesInUse;

	/// <summary>
	/// Sum of the four consumption counters; for example projects 4, units 7, warheads 2 and
	/// buildings 3 give 16.
	/// </summary>
	public int ResourcesInUse { get { return ResourcesInUseByProjects + ResourcesInUseByUnits + ResourcesInUseByWarheads + ResourcesInUseByBuildings; } }

	public int ResourcesInUseByUnits { get; private set; }

	private int resourcesUsedByProjects;

	public int ResourcesInUseByProjects 
	{ 
		get {
			return resourcesUsedByProjects; 
		} 
		// Also pushes the negated amount into the projects modifier, so the displayed modifier
		// follows every assignment.
		private set{ 
			resourcesUsedByProjects = value;
			SetModifierValue (-resourcesUsedByProjects, UsedByProjectsModifier);
		} 
	}

	public int ResourcesInUseByWarheads { get; private set; }

	public int ResourcesInUseByBuildings { get; private set; }

	private int resourcesForBlockLeader;

	public int ResourcesForBlockLeader 
	{ 
		get{ 
			// Reads as 0 unless the owner leads its block; the stored value is kept and returns if
			// leadership comes back.
			if (Owner == null || Owner.MemberOfBlock == null || Owner.MemberOfBlock.Leader != Owner)
			{
				return 0;
			}
			return resourcesForBlockLeader; 
		}
		private set
		{
			resourcesForBlockLeader = value;
		}
	}

	[SerializeField]
	private float resourcesFromBlockIntegrationModifier;

	private int blockIntegrationResources;

	public float ResourcesFromBlockIntegrationModifier 
	{ 
		get{ 
			return resourcesFromBlockIntegrationModifier; 
		} 
		// Assigning immediately recomputes the cached integration amount with the new multiplier.
		set { 
			resourcesFromBlockIntegrationModifier = value;
			RecalculateResourcesFromBlock ();
		} 
	}

	public int BlockIntegrationResources 
	{ 
		get{
			// A multiplier of exactly zero hides any cached amount, so it adds nothing to
			// TotalResources.
			if(resourcesFromBlockIntegrationModifier == 0)
			{
				return 0;
			}
			return blockIntegrationResources; 
		}
	}

	public int TotalResources
	{
		// Floors the province income and adds the other income sources; for example 46.25 from
		// provinces, 5 additional, 3 leader bonus and 0 integration give 46 + 5 + 3 + 0 = 54.
		// Consumption is not subtracted here.
		get 
		{ 
			int total = Mathf.FloorToInt(CurrentResourcesFromProvinces);
			total += AdditionalResources;
			total += ResourcesForBlockLeader;
			total += BlockIntegrationResources;
			return total; 
		}
	}

	public FloatPropertyWithTarget ModifyResourcesInProvince {
		private get {
			return FloatPropertyWithTarget.EmptyInstance;
		}
		// TargetId is a province id and Value a fraction of that province's current resources. A
		// province with 40 and a Value of 0.25 gains RoundToInt(10) = 10 and ends at 50, while
		// -0.5 removes 20. The owning player is then refreshed, and a province with no owner is
		// ignored.
		set {
			string targetProvinceId = value.TargetId;
			float resourcesModifier = value.Value;
			GlobalPlayer targetPlayer = GlobalManager.Instance.Countries.GetPlayerProvinceId (targetProvinceId);
			if (targetPlayer != null) {
				PlayerProvince targetProvince = targetPlayer.GetProvince (targetProvinceId);

				int changeInResources = Mathf.RoundToInt (targetProvince.Resources * resourcesModifier);
				targetProvince.Resources += changeInResources;
				targetPlayer.AfterChangeProvinceNumber ();
				targetPlayer.Economy.NaturalResources.UpdateResources ();
			}
		}
	}

	/// <summary>
	/// Can go negative when consumption exceeds total income.
	/// </summary>
	public int AvailableResources { get { return TotalResources - ResourcesInUse; } }

	/// <summary>
	/// Fractional province income, set by UpdateResources, LoadValues and both loaders.
	/// </summary>
	public float CurrentResourcesFromProvinces { get; private set; }

	public override Type ModifierTypes
	{
		get { return typeof(ResourcesModifiers); }
	}

	/// <summary>
	/// Stores values read through their getters, so the leader bonus is saved as 0 for a non-leader
	/// and the integration amount as 0 when its multiplier is zero.
	/// </summary>
	public override void GetObjectData (SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData (info, context);
		info.AddValue (NATURAL_RESOURCES_MOD, NaturalResourcesMod);
		info.AddValue (ADDITIONAL_RESOURCES_STRING, AdditionalResources);
		info.AddValue (RESOURCES_IN_USE_BY_UNITS, ResourcesInUseByUnits);
		info.AddValue (RESOURCES_IN_USE_BY_PROJECTS, ResourcesInUseByProjects);
		info.AddValue (RESOURCES_IN_USE_BY_WARHEADS, ResourcesInUseByWarheads);
		info.AddValue (RESOURCES_IN_USE_BY_BUILDINGS, ResourcesInUseByBuildings);
		info.AddValue (RESOURCES_FOR_BLOCK_LEADER, ResourcesForBlockLeader);
		info.AddValue (RESOURCES_FROM_BLOCK_INTEGRATION_MODIFIER, ResourcesFromBlockIntegrationModifier);
		info.AddValue (BLOCK_INTEGRATION_RESOURCES, BlockIntegrationResources);
		info.AddValue (RESOURCES_FROM_PROVINCES, CurrentResourcesFromProvinces);
	}

	internal override void LoadObject(BinaryReader reader)
	{
		// Field order and types must mirror SaveObject exactly: Single, five Int32, Single, Int32,
		// Single.
		base.LoadObject(reader);
		NaturalResourcesMod =  reader.ReadSingle();
		ResourcesInUseByUnits =  reader.ReadInt32();
		ResourcesInUseByProjects =  reader.ReadInt32();
		ResourcesInUseByWarheads =  reader.ReadInt32();
		ResourcesInUseByBuildings =  reader.ReadInt32();
		ResourcesForBlockLeader =  reader.ReadInt32();
		// The setter recalculates the integration amount, and the next line overwrites it with the
		// saved value.
		ResourcesFromBlockIntegrationModifier =  reader.ReadSingle();
		blockIntegrationResources =  reader.ReadInt32();
		CurrentResourcesFromProvinces =  reader.ReadSingle();
	}

	internal override void SaveObject(BinaryWriter writer)
	{
		// Write order must stay in step with LoadObject.
		base.SaveObject(writer);
		writer.Write (NaturalResourcesMod);
		writer.Write (ResourcesInUseByUnits);
		writer.Write (ResourcesInUseByProjects);
		writer.Write (ResourcesInUseByWarheads);
		writer.Write (ResourcesInUseByBuildings);
		writer.Write (ResourcesForBlockLeader);
		writer.Write (ResourcesFromBlockIntegrationModifier);
		writer.Write (BlockIntegrationResources);
		writer.Write (CurrentResourcesFromProvinces);
	}

	protected override void OnAfterModifiersCreated()
	{
		// Assignments are not in index order, but each index equals the value of the matching
		// ResourcesModifiers member.
		BaseLevelModifier = StaticModificator[0];
		UsedByProjectsModifier = StaticModificator[4];
		UsedByUnitsModifier = StaticModificator[3];
		BonusForBlockLeaderModifier = StaticModificator[1];
		BlockIntegrationModifier = StaticModificator[2];
		UsedByBuildingsModifier = StaticModificator[5];
		UsedByWarheadsModifier = StaticModificator[6];
	}

	/// <summary>
	/// Loads the resources values from the JSON definition file.
	/// </summary>
	/// <param name="playerSource">The object cotaining the loaded JSON info</param>
	public override void LoadValues (GlobalPlayerDefinition playerSource)
	{
		base.LoadValues (playerSource);
		PlayerResources resources = playerSource.NaturalResources;
		// Copies the definition's values first; UpdateResources below then recomputes the province
		// income, project use, leader bonus and warhead use from live state, replacing the copied
		// values for those four.
		ParameterValue = resources.ParameterValue;
		NaturalResourcesMod = resources.NaturalResourcesMod;
		ResourcesInUseByProjects = resources.ResourcesInUseByProjects;
		ResourcesInUseByUnits = resources.ResourcesInUseByUnits;
		ResourcesInUseByWarheads = resources.ResourcesInUseByWarheads;
		ResourcesForBlockLeader = resources.ResourcesForBlockLeader;
		ResourcesInUseByBuildings = resources.ResourcesInUseByBuildings;
		CurrentResourcesFromProvinces = resources.CurrentResourcesFromProvinces;
		UpdateResources ();
	}

	/// <summary>
	/// Checks if the icon of the indicated modifier can be shown. Block integration modifiers are never shown.
	/// </summary>
	/// <returns><c>true</c> to show the modifier icon, <c>false</c> otherwise.</returns>
	/// <param name="dynamicMod">Dynamic modifier.</param>
	public override bool CanShowModificatorIcons (ParameterModifierDynamic dynamicMod, GlobalPlayer selectedPlayer, PlayerProvince selectedProvince)
	{
		if (dynamicMod.CurrEffect.ParameterToModify == BLOCK_INTEGRATOR)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// For the block integration effect, returns what the given multiplier would yield through
	/// RecalculateBlock without caching it; other effects defer to the base class.
	/// </summary>
	public override float GetBlockIntegratorValue(float modifierValue, string effectName)
	{
		if (effectName == BLOCK_INTEGRATOR)
		{
			return RecalculateBlock (modifierValue);
		}
		return base.GetBlockIntegratorValue (modifierValue, effectName);
	}

	/// <summary>
	/// Only province income, project use, leader bonus and warhead use are recomputed. Unit and
	/// building use come from the Add methods and the integration amount from
	/// RecalculateResourcesFromBlock, so those cached values are only pushed to their modifiers.
	/// </summary>
	public void UpdateResources()
	{
		CurrentResourcesFromProvinces = GetResourcesFromProvinces ();
		ResourcesInUseByProjects = GetResourcesInUseByProjects();
		ResourcesForBlockLeader = GetResourcesForBlockLeader();
		ResourcesInUseByWarheads = GetResourcesInUseByWarheads ();
		SetModifierValue (CurrentResourcesFromProvinces, BaseLevelModifier);
		SetModifierValue (ResourcesForBlockLeader, BonusForBlockLeaderModifier);
		SetModifierValue (BlockIntegrationResources, BlockIntegrationModifier);
		SetModifierValue (-ResourcesInUseByProjects, UsedByProjectsModifier);
		SetModifierValue (-ResourcesInUseByBuildings, UsedByBuildingsModifier);
		SetModifierValue (-ResourcesInUseByWarheads, UsedByWarheadsModifier);
		SetModifierValue (-ResourcesInUseByUnits, UsedByUnitsModifier);
	}

	/// <summary>
	/// Sets the resources in use by units. Called each turn by all units, divided so that the resources used by its
	/// maintenance cost are only consumed by their direct owners.
	/// </summary>
	/// <param name="value">Value of maintenance cost for a division, battalion or ship.</param>
	public void AddResourcesUsedByUnits(int value)
	{
		// Accumulates rather than replaces: adding 3 then 4 leaves 7, and the units modifier shows
		// -7.
		ResourcesInUseByUnits += value;
		SetModifierValue(-ResourcesInUseByUnits, UsedByUnitsModifier);
	}

	public void AddResourcesInUseByBuildings(int value)
	{
		// Accumulates like AddResourcesUsedByUnits and shows the negated total in the buildings
		// modifier.
		ResourcesInUseByBuildings += value;
		SetModifierValue(-ResourcesInUseByBuildings, UsedByBuildingsModifier);
	}

	public void RecalculateResourcesFromBlock()
	{
		// Caches the integration amount for the current multiplier; BlockIntegrationResources
		// reads this cache.
		blockIntegrationResources = RecalculateBlock (resourcesFromBlockIntegrationModifier);
	}

	public int RecalculateBlock(float modifier)
	{
		// Yields 0 without an owner, outside a block, or when the owner is not the block leader.
		if (Owner == null)
		{
			return 0;
		}
		Block block = Owner.MemberOfBlock;
		int resourcesFromBlock = 0;
		if (block != null && block.Leader == Owner)
		{
			GlobalPlayer leader = Owner;
			float leaderGDP = leader.Economy.GDP.ParameterValue;
			for (int i = 0; i < Owner.PlayersInBlock.Count; i++) {
				if (Owner.PlayersInBlock [i] == leader) {
					continue;
				}
				// Each non-leader member is refreshed before its total is read, then its share is
				// rounded separately. Totals of 40 and 25 with a multiplier of 0.1 give 4 +
				// RoundToInt(2.5) = 4 + 2 = 6, since Mathf.RoundToInt rounds halves to even.
				Owner.PlayersInBlock [i].Economy.NaturalResources.UpdateResources ();
				float currentPlayerIncome = Owner.PlayersInBlock [i].Economy.NaturalResources.TotalResources * modifier;
				resourcesFromBlock += Mathf.RoundToInt (currentPlayerIncome);
			}
		}
		return resourcesFromBlock;
	}

	/// <summary>
	/// Checks against the owner's current industry level.
	/// </summary>
	public bool CheckIndustryLevelResources()
	{
		IndustryLevel currentLevel = Owner.Economy.CurrentIndustryLevel;
		return CheckIndustryLevelResources (currentLevel);
	}

	public bool CheckIndustryLevelResources(IndustryLevel industryLevelToCheck)
	{
		// Both sides are floored before comparing; 12 available against a requirement of 12.7
		// passes because 12 >= 12.
		int owedResources = Mathf.FloorToInt(AvailableResources);
		int resourcesNeeded = Mathf.FloorToInt(industryLevelToCheck.GetRequiredResources(Owner));
		bool resourcesAvailable = owedResources >= resourcesNeeded;
		return resourcesAvailable;
	}

	/// <summary>
	/// Scales ParameterValue by the sum of both multipliers and floors; 37 * (1 + 0.25) = 46.25
	/// becomes 46.
	/// </summary>
	public float GetResourcesFromProvinces()
	{
		WorldEconomy manager = GlobalManager.Instance.economy;
		float unroundedValue = ParameterValue * (NaturalResourcesMod + NgoNaturalResourcesMod);
		return Mathf.Floor (unroundedValue);
	}

	/// <summary>
	/// Only the block leader receives the block's bonus resources; every other player gets 0.
	/// </summary>
	private int GetResourcesForBlockLeader()
	{
		int resources;
		Block block = Owner.MemberOfBlock;
		if (block != null && block.Leader == Owner)
		{
			resources = block.GetBonusResourcesForBlockLeader();
		}else
		{
			resources = 0;
		}
		return resources;
	}

	private int GetResourcesInUseByWarheads()
	{
		// Warhead consumption is taken as-is from the owner's nuclear potential.
		return Owner.NuclearPotential.WarheadsResourcesCost;
	}

	private int GetResourcesInUseByProjects()
	{
		// Adds the cost of active projects to the cost of running programs that are projects.
		return GetResourcesInUseByActiveProjects() + GetResourcesInUseByImplementingProjects();
	}

	private int GetResourcesInUseByActiveProjects()
	{
		// Sums the resource cost of every project in the owner's list that reports itself active.
		int projectResouresInUse = 0;
		List<Project> projects = Owner.Programs.Projects;
		for (int j = 0; j < projects.Count; j++) {
			var project = projects [j];
			if (project.IsProjectActive) {
				projectResouresInUse += project.GetProjectResourcesCost (Owner);
			}
		}
		return projectResouresInUse;
	}

	private int GetResourcesInUseByImplementingProjects()
	{
		int projectResouresInUse = 0;
		List<ProgramInProcess> programsInProcess = Owner.Programs.RunningPrograms;
		// Walks the running programs backwards, skipping null entries and any not in the
		// implementing or active state, and counts only those whose current program is a project.
		for (int j = programsInProcess.Count - 1; j >= 0; j--) {
			ProgramInProcess process = programsInProcess [j];
			if (process == null)
				continue;
			var state = process.State;
			if (state != Program.ProgramState.Inplementing && state != Program.ProgramState.Active) { //The projects that are currently implementing, spend resources
				continue;
			}
			Program programToImplement = process.CurrentProgram;
			if (programToImplement.IsProject) {
				Project project = (Project)programToImplement;
				projectResouresInUse += project.GetProjectResourcesCost (Owner);
			}
		}
		return projectResouresInUse;
	}
}
