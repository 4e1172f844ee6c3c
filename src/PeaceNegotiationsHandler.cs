using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The peace negotiations of a country at war, through the calls of the negotiation window.
/// Answers at once the propositions made to it: a surrender is accepted; a peace once the theatre
/// is decided and the proposer's war score reaches what its terms need (nothing is given while the
/// theatre is fought); a white peace when the country is not ahead. Proposes in
/// the wars it leads: after a won theatre a peace taking the enemy provinces its war score pays for
/// (a white peace when none can be taken), and a white peace when the theatre asks for one
/// (TheatreOfWar.IsForcedWhitePeaceRequired).
/// </summary>
public class PeaceNegotiationsHandler : ActionHandler
{
    public int handlerInterval = 10;

    public PeaceNegotiationsHandler()
    {
        handlerName = "Peace Negotiations Handler";
        HandlerType = ActionHandler.Type.PeaceNegotiationsHandler;
    }

    /// <summary>
    /// Called by the negotiations at once: the propositions waiting for this country are answered,
    /// then the country proposes where it is due.
    /// </summary>
    public void HandleInstantAction()
    {
        List<War> wars = new List<War>(CurrentPlayer.RunningWars);
        for (int i = 0; i < wars.Count; i++)
        {
            AnswerProposition(wars[i].PeaceNegotiationAttacker);
            AnswerProposition(wars[i].PeaceNegotiationDefender);
        }
        HandleWarsList(false);
    }

    /// <summary>
    /// Proposes in each war the country leads where a proposition is due. After a win
    /// (afterWin, from the theatre's win) the won war's theatre is not yet stopped, so its
    /// proposition follows when it stops (HandleInstantAction); the other wars are handled here.
    /// </summary>
    public void HandleWarsList(bool afterWin)
    {
        List<War> wars = new List<War>(CurrentPlayer.RunningWars);
        for (int i = 0; i < wars.Count; i++)
        {
            War war = wars[i];
            if (war.IsInternalWar || war.IsTerrorWar || war.Theatre == null || !CurrentPlayer.RunningWars.Contains(war))
            {
                continue;
            }
            PeaceNegotiation negotiation = GetOwnNegotiation(war);
            if (negotiation == null || negotiation.DecisionState != PeaceNegotiation.ProposeState.Idle || !negotiation.CanMakePropose())
            {
                continue;
            }
            if (war.TheatreFinish && war.Theatre.TheatreState == TheatreOfWar.State.WasEnded && war.GetWarState(CurrentPlayer) > 0)
            {
                ProposeWinnersPeace(negotiation);
            }
            else if (war.Theatre.TheatreState == TheatreOfWar.State.WasStarted && war.Theatre.IsForcedWhitePeaceRequired())
            {
                Propose(negotiation, PeaceNegotiation.PeacePropoposeCategory.WhitePeace);
            }
        }
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        PeaceNegotiationsHandler copy = handlerObject.AddComponent<PeaceNegotiationsHandler>();
        copy.handlerInterval = handlerInterval;
        copy.Initialize(aiPlayer);
        return copy;
    }

    public override void HandleAction()
    {
        if (GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval))
        {
            HandleWarsList(false);
        }
    }

    private PeaceNegotiation GetOwnNegotiation(War war)
    {
        if (war.AttackersLider == CurrentPlayer)
        {
            return war.PeaceNegotiationAttacker;
        }
        if (war.DefendersLider == CurrentPlayer)
        {
            return war.PeaceNegotiationDefender;
        }
        return null;
    }

    private void AnswerProposition(PeaceNegotiation negotiation)
    {
        if (negotiation == null || negotiation.PlayerOponentProposer != CurrentPlayer
            || negotiation.DecisionState != PeaceNegotiation.ProposeState.WaitingForDecision)
        {
            return;
        }
        War war = negotiation.CurrWar;
        bool accept;
        if (negotiation.PeaceCategory == PeaceNegotiation.PeacePropoposeCategory.ProposeSurrender)
        {
            accept = true;
        }
        else if (negotiation.PeaceCategory == PeaceNegotiation.PeacePropoposeCategory.ProposePeace)
        {
            accept = war.TheatreFinish && war.GetWarState(negotiation.PlayerPeaceProposer) >= negotiation.NeededWarScoreToPeace;
        }
        else
        {
            accept = war.GetWarState(CurrentPlayer) <= 0;
        }
        if (accept)
        {
            negotiation.AcceptPeacePropose();
        }
        else
        {
            negotiation.RefusePeacePropose();
        }
    }

    /// <summary>
    /// The enemy's provinces that may be taken, one by one while the war score pays for them.
    /// </summary>
    private void ProposeWinnersPeace(PeaceNegotiation negotiation)
    {
        negotiation.PeacePropose();
        negotiation.SelectCategory(PeaceNegotiation.PeacePropoposeCategory.ProposePeace);
        ProposeOfPeace acquire = GlobalManager.Instance.war.GetPropositionOfPeace(ProposeOfPeace.ProposeType.AccuireProvince);
        GlobalPlayer enemy = negotiation.PlayerOponentProposer;
        int warScore = negotiation.CurrWar.GetWarState(CurrentPlayer);
        List<PlayerProvince> provinces = new List<PlayerProvince>(enemy.Provinces);
        for (int i = 0; acquire != null && i < provinces.Count; i++)
        {
            if (!negotiation.CanProvinceBeSelectedInNegotiations(provinces[i], enemy, CurrentPlayer, false))
            {
                continue;
            }
            negotiation.ToggleProvinceToAcquire(provinces[i], acquire);
            if (negotiation.NeededWarScoreToPeace > warScore)
            {
                negotiation.ToggleProvinceToAcquire(provinces[i], acquire);
            }
        }
        if (negotiation.ProvinceToTake.Count == 0)
        {
            negotiation.SelectCategory(PeaceNegotiation.PeacePropoposeCategory.WhitePeace);
        }
        negotiation.CheckPeacePropose();
    }

    private void Propose(PeaceNegotiation negotiation, PeaceNegotiation.PeacePropoposeCategory category)
    {
        negotiation.PeacePropose();
        negotiation.SelectCategory(category);
        negotiation.CheckPeacePropose();
    }
}
