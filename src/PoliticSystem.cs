/*
 * Holds the configurable data for one political system: how war may be declared, how elections can
 * be influenced, economic and relation modifiers, and a stepped table of relation penalties keyed
 * by warmonger score. LoadLocalization fills the display name and the system-change description
 * from the language manager. GetWarmongerMod maps a warmonger score to the relation value of the
 * highest step it exceeds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class PoliticSystem
{
	[System.Serializable]
	public class WarmongerMod
	{
		public int minWarmonger;
		public float relations;
	}
	public enum ElectionInfluence
	{
		NoInfluence,
		BanParameter,
		BanElection
	}
	public enum Type
	{
		Democracy,
		Autoritarism,
		Totalitarim,
	}
	public string id;
	public Type type;
	public Sprite icon;
	public string interialName;
	public string localzationKey;
	public string systemSpecficDescriptionOnChangeKey;

	public int minPolSystemLevel;
	public int votingFrequency;

	public bool warRequireCasusBelli;
	public bool warRequireNegativeRelations;
	public float warRqNegativeRelationVal;
	public bool warRequireUeResolution;
	public bool coreRequireToAnnexation;
	public ElectionInfluence electionInfluence;
	public float possibleDeficitModifier;
	public float democraciesRelationModifier;
	public float populationDissent;
	public bool haveNegativeRelationWithHightWarmongerCountry;
	public AnimationCurve BadBoyRelations;
	public List<WarmongerMod> badBoyRelationsSteps = new List<WarmongerMod>();

	public bool IsVisibleInEditor { get; set; }
	[HideInInspector]
	public bool useIgnoreVotingEvent;
	[HideInInspector]
	public bool useIgnoreParameterEvent;
	[HideInInspector]
	public string specificSystemChangeDescription;
	[HideInInspector]
	public WorldEvent afterIgnoreVoting;
	[HideInInspector]
	public WorldEvent afterIgnoreParameter;
	public void LoadLocalization ()
	{
		var ln = LanguageManager.Instance; 
		if (ln != null) {
			var n = ln.GetValue(localzationKey);
			// An empty lookup result leaves the name as a single space rather than blank.
			if (n != string.Empty)
				this.interialName = n;
			else
				this.interialName = " ";
			specificSystemChangeDescription = ln.GetValue(systemSpecficDescriptionOnChangeKey);
			// Turns literal backslash-n sequences from the localized text into real line breaks.
			specificSystemChangeDescription = specificSystemChangeDescription.Replace("\\n", "\n");
		}
	}
	public const int DEMOCRACY_INDEX = 0;
	public const int AUTORITARISM_INDEX = 1;
	public const int TOTALITARISM_INDEX = 2;

	public float GetWarmongerMod (int warmonger)
	{
		// Scans from the last step backwards and returns the first step whose minWarmonger is
		// strictly below the score, so steps must be sorted by ascending minWarmonger. Example
		// with steps {0: -5} and {10: -20}: score 15 gives -20, score 10 gives -5 because 10 is
		// not greater than 10, and score 0 gives 0.
		for (int i = badBoyRelationsSteps.Count-1; i >= 0; i--) {
			if (warmonger > badBoyRelationsSteps[i].minWarmonger) {
				return badBoyRelationsSteps[i].relations;
			}
		}
		// Reached when the list is empty or no step's threshold is exceeded.
		return 0;
	}
}
