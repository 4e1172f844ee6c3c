/*
 * Describes one kind of peace-deal term from inspector data, localizes its texts and computes
 * score rewards from two animation curves keyed on the opponent's GDP. Affect dispatches on the
 * term type to private handlers that change the loser, the winner or the listed provinces. These
 * handlers cover political takeover, army reduction, province transfer and liberation, and ending
 * project trees. Ending project trees also refreshes the AI's project handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class ProposeOfPeace
{
    public enum ProposeType
    {
        PoliticalVictory,
        Demilitarisation,
		AccuireProvince,
		ReleaseProvince,
		DisableStockExchangeProjects,
		DisableNuclearPotentialProjects,
    };

	public string name;
	public string nameLocalizationKey;
	public string surrenderName;
	public string surrenderNameLocalizationKey;
    public string description;
	public string descriptionKey;
    public string descriptionSurrender;
	public string descriptionSurrenderKey;
    public int neededScore;
	public int affectOnBadBoyWinner;
	public int affectOnBadBoyLoser;
    public ProposeType type;
	[HideInInspector]
	public int scorePointToWinner;
	[HideInInspector]
	public int scorePointToLoser;

	[SerializeField]
	private AnimationCurve scorePointsForWinner = new AnimationCurve();
	[SerializeField]
	private AnimationCurve scorePointsForLoser = new AnimationCurve();

	/// <summary>
	/// Province terms always report 0, whatever neededScore holds in the inspector.
	/// </summary>
	public int NeededScore
	{
		get
		{
			if (type == ProposeType.AccuireProvince || type == ProposeType.ReleaseProvince)
				return 0;
			return neededScore;
		}
	}

	/// <summary>
	/// Each text keeps its inspector value when the lookup returns an empty string. name is
	/// localized before surrenderName falls back to it, so the fallback copies the localized name.
	/// </summary>
	public void LoadLocalization()
	{
		LanguageManager lm = LanguageManager.Instance;
		string localize = lm.GetValue(nameLocalizationKey);
		if (localize != string.Empty)
			name = localize;

		localize = lm.GetValue(descriptionKey);
		if (localize != string.Empty)
			description = localize;

		localize = lm.GetValue(descriptionSurrenderKey);
		if (localize != string.Empty)
			descriptionSurrender = localize;

		if (!string.IsNullOrEmpty(surrenderNameLocalizationKey))
		{
			localize = lm.GetValue(surrenderNameLocalizationKey);
			if (localize != string.Empty)
				surrenderName = localize;
		}
		else
			surrenderName = name;
	}

    /// <summary>
    /// desc must use {0} for countryName and {1} for ownCountryName. Demilitarisation also fills
    /// {2} with the loss as a whole percent (0.25 gives "25") and {3} with the duration.
    /// </summary>
    public string ProcessDescription(string desc, string countryName, string ownCountryName)
    {
        if (type == ProposeType.Demilitarisation)
        {
            float percent = GlobalManager.Instance.war.demilitarisationPercentLose; // this is additional because we will include some army from block
            return string.Format(desc, countryName, ownCountryName, (percent * 100f).ToString("F0"), GlobalManager.Instance.war.demilitarisationDuration.ToString());
        }
        else
            return string.Format(desc, countryName, ownCountryName);        
    }

	/// <summary>
	/// The curve is sampled at the opponent's GDP and rounded up, so a curve value of 3.2 yields 4
	/// points.
	/// </summary>
	public int GetScorePointsReward(GlobalPlayer opponent, bool forLoser = false)
	{
		AnimationCurve ac = forLoser ? scorePointsForLoser : scorePointsForWinner;
		int opponentGdp = opponent.Economy.GDP.ParameterValue;
		float rawPointsFloat = ac.Evaluate(opponentGdp);
		int rawPoints = Mathf.CeilToInt(rawPointsFloat);

		return rawPoints;
	}

    /// <summary>
    /// Returns false only for PoliticalVictory; every other type, including one not handled by the
    /// switch, returns true. The province lists are read only by the matching province types.
    /// </summary>
    public bool Affect(ProposeType propositionType, GlobalPlayer winer, GlobalPlayer loser, List<PlayerProvince> provincesToAcquire = null, List<PlayerProvince> provincesToLiberate = null)
    {
        switch (propositionType)
        {
            case ProposeType.PoliticalVictory:
                HandlePoliticalVictory(winer, loser);
                return false;
            case ProposeType.Demilitarisation:
                HandleDemilitarisation(winer, loser);
                return true;
			case ProposeType.AccuireProvince:
				HandleProvincesAcquire(winer, loser, provincesToAcquire);
				break;
			case ProposeType.ReleaseProvince:
				HandleProvincesLiberation(winer, provincesToLiberate);
				break;
			case ProposeType.DisableStockExchangeProjects:
				DisableStockExchange(loser);
				break;
			case ProposeType.DisableNuclearPotentialProjects:
				DisableNuclearPotentialProjects(loser);
				break;
        }
        return true;
    }

	private void DisableNuclearPotentialProjects(GlobalPlayer loser)
	{
		var projs = GlobalManager.Instance.WarheadsManager.RequiredProjects;
		DisableProjects(loser, projs);
	}

	private void DisableStockExchange(GlobalPlayer loser)
	{
		var projs = GlobalManager.Instance.StockExchange.RequiredProjects;
		DisableProjects(loser, projs);
	}

	/// <summary>
	/// Each tree is ended before the AI's project handlers, in both the normal and war handler
	/// lists, recalculate their implemented projects. The recalculation therefore sees the trees
	/// already ended. Human players have no AIController and skip that step.
	/// </summary>
	private void DisableProjects(GlobalPlayer loser, List<string> projectsToDisable)
	{	
		PlayerPrograms pp = loser.Programs;
		for (int i = 0; i < projectsToDisable.Count; i++)
		{
			pp.EndProjectTree(projectsToDisable[i]);
		}

		AIPlayer aiPlayer = loser.AIController;
		if (aiPlayer != null)
		{
			RecalculateProjectsForAI(aiPlayer, aiPlayer.normalActionHandlers);
			RecalculateProjectsForAI(aiPlayer, aiPlayer.warActionHandlers);
		}
	}

	private void RecalculateProjectsForAI(AIPlayer aiPlayer, List<ActionHandler> handlersList)
	{
		var p = aiPlayer.GetHandler(handlersList, ActionHandler.Type.ProjectHandler);
		if(p is ProjectHandler)
		{
			var h = p as ProjectHandler;
			h.RecalculateImplementedProjects();
		}
	}

	/// <summary>
	/// Each province first goes into its current owner's core. A new country is then created from
	/// it with the owner and winner. The UI window receives the whole queue once, after the loop,
	/// and only for a human winner. A null list does nothing.
	/// </summary>
	private void HandleProvincesLiberation(GlobalPlayer winner, List<PlayerProvince> provincesToLiberate)
	{
		Queue<Country> liberatedCountries = new Queue<Country>();
		if (provincesToLiberate != null)
		{			
			for(int i = 0; i < provincesToLiberate.Count; i++)
			{				
				provincesToLiberate[i].Owner.AddProvinceToCountryCore(provincesToLiberate[i]);
				var gp = GlobalManager.Instance.Countries.CreateNewCountry(provincesToLiberate[i], provincesToLiberate[i].Owner, winner, null, false, true, true, true);
				liberatedCountries.Enqueue(gp.Country);

				if (winner.IsHumanPlayer && AchievementsManager.Instance != null)
				{
					AchievementsManager.Instance.CheckAchievement(AchievementsManager.Instance.LiberateProvinceNegotiationsAchievement);
				}
			}

			if (winner.IsHumanPlayer)
				UnityUiRoot.Instance.CreateLiberatedCountryWindow.SetLiberatedCountries(liberatedCountries);
		}
	}
	
	/// <summary>
	/// The current owner is looked up among all members of the loser's block, not only the loser. A
	/// transfer needs prevOwner.CanGiveProvince and either winner.CanTakeProvinces or debug war
	/// mode. The province then also goes into the previous owner's country core. Null entries are
	/// skipped.
	/// </summary>
	private void HandleProvincesAcquire(GlobalPlayer winner, GlobalPlayer loser, List<PlayerProvince> provincesToAcquire)
	{
		if (provincesToAcquire == null)
			return;

		for (int i = 0; i < provincesToAcquire.Count; i++)
		{
			if (provincesToAcquire[i] == null)
				continue;
			GlobalPlayer prevOwner = FindPlayerWithProvince(loser.PlayersInBlock, provincesToAcquire[i]);
			if (prevOwner != null)
			{
				if (provincesToAcquire[i] != null)
				{
                    string provinceId = provincesToAcquire[i].Prov.id;
					if (prevOwner.CanGiveProvince(provinceId))
					{
						if (winner.CanTakeProvinces(provinceId, loser) || GlobalManager.Instance.war.debugWarMode)
						{
							prevOwner.GiveProvinceToOtherPlayer(winner, provincesToAcquire[i], true, false, true, true);                            
                            prevOwner.Country.AddCoreProvince(provincesToAcquire[i], winner);
                            if (AchievementsManager.Instance != null && winner.IsHumanPlayer)
							    AchievementsManager.Instance.CheckAchievement(AchievementsManager.Instance.AcquireProvinceNegotiationsAchievement);							
						}
                    }
				}
			}
		}
	}

    private void HandleDemilitarisation(GlobalPlayer winner, GlobalPlayer loser)
    {
        loser.Army.DemilitarisationArmyAdd(GlobalManager.Instance.war.demilitarisationPercentLose, true);
    }

    /// <summary>
    /// The loser's block is dissolved first. The three parameter writes run while
    /// DisableSystemAutochange is true. The flag is cleared before GetPoliticSystem runs once at
    /// the end.
    /// </summary>
    private void HandlePoliticalVictory(GlobalPlayer winner, GlobalPlayer loser)
    {
        if (loser.MemberOfBlock != null)
            GlobalManager.Instance.blocks.DestroyBlockAndRemoveMembers(loser.MemberOfBlock, false);

        loser.DisableSystemAutochange = true;
        loser.EconomyControl.ParameterValue = winner.EconomyControl.ParameterValueClamped;
        loser.Control.ParameterValue = winner.Control.ParameterValueClamped;
        loser.Militarism.ParameterValue = winner.Militarism.ParameterValueClamped;
        loser.DisableSystemAutochange = false;
        loser.GetPoliticSystem();              
    }

	/// <summary>
	/// Matches by province id rather than by reference and returns the first block member that
	/// holds it, or null.
	/// </summary>
	private GlobalPlayer FindPlayerWithProvince(List<GlobalPlayer> block, PlayerProvince province)	 
	{
		for (int i = 0; i < block.Count; i++)
		{
            var result = block[i].Provinces.Find(pr => pr.Prov.id == province.Prov.id);
			if (result != null)
				return block[i];
		}
		return null;
	}
}
