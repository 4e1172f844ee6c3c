/*
 * Holds serialized national-project settings for a scenario: each value sits in a private field
 * that Unity serializes and is read or replaced through a matching public property, with no logic
 * in between.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The project categories of a scenario, the bonus project slots per score rank and the unique
/// project text keys.
/// </summary>
[Serializable]
public class NationalProjectsList
{
	/// <summary>
	/// Players ranked at or above ScoreRankHigherOrEqual get AdditionalSlots project slots.
	/// </summary>
	[Serializable]
	public class ScoreRankSlots
	{
		/// <summary>
		/// The inspector edits these fields while code goes through the properties below.
		/// </summary>
		[SerializeField]
		private int scoreRankHigherOrEqual;
		[SerializeField]
		private int additionalSlots;

		public int ScoreRankHigherOrEqual
		{
			get { return scoreRankHigherOrEqual; }
			set { scoreRankHigherOrEqual = value; }
		}

		public int AdditionalSlots
		{
			get { return additionalSlots; }
			set { additionalSlots = value; }
		}
	}

	/// <summary>
	/// The getter hands out this same list rather than a copy, so adding or removing entries
	/// changes the stored categories; the setter swaps the whole list.
	/// </summary>
	[SerializeField]
	private List<NationalProjects> projetCategories = new List<NationalProjects>();
	/// <summary>
	/// Entries stay in the order set in the inspector or by the setter; nothing here sorts them or
	/// checks that ranks differ.
	/// </summary>
	[SerializeField]
	private List<ScoreRankSlots> scoreForRank = new List<ScoreRankSlots>();
	/// <summary>
	/// These three strings default to empty rather than null until the inspector or a setter fills
	/// them.
	/// </summary>
	[SerializeField]
	private string uniqueProjectPopupTitle = string.Empty;
	[SerializeField]
	private string uniqueProjectImplementedByOther = string.Empty;
	[SerializeField]
	private string uniqueProjectImplementedSuccess = string.Empty;

	public List<NationalProjects> ProjetCategories
	{
		get { return projetCategories; }
		set { projetCategories = value; }
	}

	public List<ScoreRankSlots> ScoreForRank
	{
		get { return scoreForRank; }
		set { scoreForRank = value; }
	}

	public string UniqueProjectPopupTitle
	{
		get { return uniqueProjectPopupTitle; }
		set { uniqueProjectPopupTitle = value; }
	}

	public string UniqueProjectImplementedByOther
	{
		get { return uniqueProjectImplementedByOther; }
		set { uniqueProjectImplementedByOther = value; }
	}

	public string UniqueProjectImplementedSuccess
	{
		get { return uniqueProjectImplementedSuccess; }
		set { uniqueProjectImplementedSuccess = value; }
	}
}
