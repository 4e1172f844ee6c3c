/*
 * Top-bar natural resources element: the label shows the resources available, red when below zero,
 * and the tooltip lists what the player gains and what units, projects, warheads and buildings
 * use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpperMenuResources : UpperMenuElement
{
	public override string[] GetEnum()
	{
		return Enum.GetNames(typeof(IconTypes));
	}

	protected override bool SetupTooltip()
	{
		base.SetupTooltip();

		PlayerResources resources = CurrentPlayer.Economy.NaturalResources;

		// Each type number follows a position in IconTypes: 8 is ResourcesInUseByBuildings and 1,
		// NaturalResourcesMod, is left unset here.
		AddTooltipLine(0, Mathf.FloorToInt(resources.GetResourcesFromProvinces()), false);

		int recoursesMod = resources.AdditionalResources;
		AddTooltipLine(2, recoursesMod, false);

		// Usage lines pass minus as true, so they are stored and shown as negative amounts.
		AddTooltipLine(3, resources.ResourcesInUseByUnits, true);
		AddTooltipLine(4, resources.ResourcesInUseByProjects, true);
		AddTooltipLine(5, resources.ResourcesInUseByWarheads, true);
		AddTooltipLine(8, resources.ResourcesInUseByBuildings, true);

		AddTooltipLine(6, resources.BlockIntegrationResources, false);
		AddTooltipLine(7, resources.ResourcesForBlockLeader, false);

		RefreshTooltips();

		return true;
	}

	public override void UpdateMe()
	{
		int available = CurrentPlayer.Economy.NaturalResources.AvailableResources;

		if (available >= 0)
		{
			Label.color = Color.white;
		}
		else
		{
			Label.color = Color.red;
		}

		Label.text = available.ToString();
	}

	public enum IconTypes
	{
		NaturalResources,
		NaturalResourcesMod,
		AdditionalResources,
		ResourcesInUseByUnits,
		ResourcesInUseByProjects,
		ResourcesInUseByWarheads,
		BlockIntegrationResources,
		ResourcesForBlockLeader,
		ResourcesInUseByBuildings,
		NGO
	}
}
