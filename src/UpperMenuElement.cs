/*
 * Base for top-bar elements that show a player statistic and a breakdown tooltip. Start localizes
 * the category name into header lines and the iconsKeys placeholder texts. Subclasses set values
 * on iconsKeys entries through AddTooltipLine or AddTooltipLineFloat, matched by type number,
 * during SetupTooltip after calling the base header. RefreshTooltips then draws one line per entry
 * and hides any line whose value is zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpperMenuElement : UiBasicView
{
	public string categoryNameKey;
	protected string categoryName;
	private string[] tooldtipLines;
	private static string string_format = "F0";
	public List<TooltipLineIconKey> iconsKeys = new List<TooltipLineIconKey>();
	public enum TooltipIconTypes { IncomeActionPointsProvinces, IncomeProductionBlock, IncomeActionPointsPopulation, ExpensesProjects, ExpensesOperation, ExpensesBlock, IncomeActionPointsBasic, IncomeActionPointsNgo } // action point lines, in UpperMenuActionPoints.IconTypes order

	[Serializable]
	public class TooltipLineIconKey
	{
		/// <summary>
		/// Matched against the modifierType passed to AddTooltipLine and AddTooltipLineFloat; only
		/// the first entry with that number is updated.
		/// </summary>
		public int type;
		public string placeholderName;
		public Sprite icon;
		public string locKey;
		/// <summary>
		/// Runtime state hidden from the inspector; values stay on the entry until a later Add call
		/// overwrites them.
		/// </summary>
		[HideInInspector] public float value;
		[HideInInspector] public bool minus;
		[HideInInspector] public bool multiply;
		[HideInInspector] public bool percent;
		[HideInInspector] public string format = string_format;
	}

	public virtual string[] GetEnum()
	{
		return null;
	}

	private void Start()
	{
		categoryName = LanguageManager.Instance.GetValue(categoryNameKey);
		tooldtipLines = SplitLines(categoryName);

		//Usuwa wszysytkie sounds on clickable z dziecie klasy
		SoundOnClickableElemment[] soundsList = GetComponentsInChildren<SoundOnClickableElemment>();

		if (soundsList != null)
		{
			for (int i = 0; i < soundsList.Length; i++)
			{
				Destroy(soundsList[i]);
			}
		}

		for (int i = 0; i < iconsKeys.Count; i++)
		{
			// An empty locKey keeps the placeholderName entered in the inspector.
			if (iconsKeys[i].locKey != string.Empty)
			{
				iconsKeys[i].placeholderName = LanguageManager.Instance.GetValue(iconsKeys[i].locKey);
			}
		}
	}

	protected override bool SetupTooltip()
	{
		// Resets the shared line counter; after the loop it equals the number of lines added below
		// the first header line.
		lineIndex = 0;

		if (tooldtipLines != null)
		{
			UiTooltipLine toolLine = null;
			CurrTooltip.SetLine(tooldtipLines[0], null);

			for (int i = 1; i < tooldtipLines.Length; i++)
			{
				toolLine = CurrTooltip.AddLine(tooldtipLines[i], null, false);
				lineIndex++;
			}

			// With a one-line category name the loop never runs, so toolLine is still null here.
			CurrTooltip.AddSeparator(toolLine);
		}

		return true;
	}

	public void AddTooltipLine(int modifierType, int value, bool minus = false)
	{
		if (minus == true)
		{
			// Negates the value and records the minus flag, so 12 is stored as -12; multiply,
			// percent and format are reset to plain F0.
			value *= -1;
		}

		for (int i = 0; i < iconsKeys.Count; i++)
		{
			if (iconsKeys[i].type == modifierType)
			{
				iconsKeys[i].value = value;
				iconsKeys[i].minus = minus;
				iconsKeys[i].multiply = false;
				iconsKeys[i].percent = false;
				iconsKeys[i].format = string_format;
				break;
			}
		}
	}

	public void AddTooltipLineFloat(int modifierType, float value, bool multiply = false, bool percent = false, string format = "F0")
	{
		for (int i = 0; i < iconsKeys.Count; i++)
		{
			if (iconsKeys[i].type == modifierType)
			{
				iconsKeys[i].value = value;
				iconsKeys[i].minus = false;
				iconsKeys[i].multiply = multiply;
				iconsKeys[i].percent = percent;
				iconsKeys[i].format = format;
				break;
			}
		}
	}

	protected void RefreshTooltips()
	{
		for (int i = 0; i < iconsKeys.Count; i++)
		{
			UiTooltipLine addedLine = CurrTooltip.AddLineValueTextFloat(iconsKeys[i].value, iconsKeys[i].placeholderName, iconsKeys[i].icon, iconsKeys[i].multiply, iconsKeys[i].percent, iconsKeys[i].format);

			// Only an exact zero is hidden, so the line is still added and then deactivated.
			if (iconsKeys[i].value == 0)
			{
				addedLine.gameObject.SetActive(false);
			}
		}
	}
}
