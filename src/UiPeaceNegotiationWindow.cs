using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window where peace terms are chosen, or where an AI proposition is shown to the human.
/// </summary>
public class UiPeaceNegotiationWindow : UiBaseWindow
{
    public Text title;
    public Text warScore;
    public Text neededScore;
    public Text warmonger;
    public Text scorePoints;
    public Transform termsRoot;
    public UiPeaceTermRow termRowPrefab;
    public GameObject categoryButtons;
    public Button proposeButton;
    public GameObject answerButtons;

    List<UiPeaceTermRow> termRows = new List<UiPeaceTermRow>();
    PeaceNegotiation negotiation;
    bool propositionFromAI;
    bool wasPaused;

    public PeaceNegotiation CurrentNegotiation { get { return negotiation; } }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.PeaceNegotiationWindow = this;
    }

    /// <summary>
    /// The player's own proposition: the category, the terms and the propose button.
    /// </summary>
    public void ShowPeaceNegotiationWindow(PeaceNegotiation negotiation)
    {
        ShowNegotiation(negotiation, false);
    }

    /// <summary>
    /// A proposition an AI country made to the player, to accept or refuse.
    /// </summary>
    public void ShowPeacePropositionCretedByAIWindow(PeaceNegotiation negotiation)
    {
        ShowNegotiation(negotiation, true);
    }

    /// <summary>
    /// A category button (white peace, peace, surrender).
    /// </summary>
    public void SelectCategory(int category)
    {
        negotiation.SelectCategory((PeaceNegotiation.PeacePropoposeCategory)category);
        UpdateView();
    }

    /// <summary>
    /// A term's button: province terms open the province choice on the map, the others are added
    /// or taken off.
    /// </summary>
    public void ToggleTerm(ProposeOfPeace term)
    {
        if (propositionFromAI)
        {
            return;
        }
        if (term.type == ProposeOfPeace.ProposeType.AccuireProvince || term.type == ProposeOfPeace.ProposeType.ReleaseProvince)
        {
            HideWindow();
            UnityUiRoot.Instance.PeaceNegotiationProvinceMenu.ShowMenu(negotiation, term);
            return;
        }
        negotiation.SetProposition(term, negotiation.PeaceCategory);
        UpdateView();
    }

    /// <summary>
    /// The propose button: sent only when a proposition may be made (not during the cooldown
    /// after the last one) and, for a peace, when the war score covers the terms.
    /// </summary>
    public void Propose()
    {
        if (!CanPropose())
        {
            return;
        }
        negotiation.CheckPeacePropose();
        HideWindow();
    }

    /// <summary>
    /// The cancel button: the proposition is dropped.
    /// </summary>
    public void Cancel()
    {
        negotiation.CancelPeacePropose();
        HideWindow();
        ResumeTime();
    }

    public void AcceptProposition()
    {
        HideWindow();
        negotiation.AcceptPeacePropose();
        ResumeTime();
    }

    public void RefuseProposition()
    {
        HideWindow();
        negotiation.RefusePeacePropose();
        ResumeTime();
    }

    protected override void OnGuiUpdate()
    {
        UpdateView();
    }

    void ShowNegotiation(PeaceNegotiation peaceNegotiation, bool fromAI)
    {
        negotiation = peaceNegotiation;
        propositionFromAI = fromAI;
        wasPaused = GlobalManager.Instance.timer.IsPaused;
        GlobalManager.Instance.timer.Pause();

        List<ProposeOfPeace> terms = GlobalManager.Instance.war.proposesOfPeace;
        for (int i = 0; i < terms.Count; i++)
        {
            if (termRows.Count <= i)
            {
                UiPeaceTermRow row = Instantiate(termRowPrefab);
                row.transform.SetParent(termsRoot);
                termRows.Add(row);
            }
            termRows[i].Setup(this, terms[i]);
        }
        UpdateView();
        Show();
    }

    bool CanPropose()
    {
        if (propositionFromAI || negotiation.DecisionState != PeaceNegotiation.ProposeState.Idle || !negotiation.CanMakePropose())
        {
            return false;
        }
        return negotiation.PeaceCategory != PeaceNegotiation.PeacePropoposeCategory.ProposePeace
            || negotiation.CurrWar.GetWarState(negotiation.PlayerPeaceProposer) >= negotiation.NeededWarScoreToPeace;
    }

    void ResumeTime()
    {
        if (!wasPaused)
        {
            GlobalManager.Instance.timer.Unpause();
        }
    }

    void UpdateView()
    {
        GlobalPlayer proposer = negotiation.PlayerPeaceProposer;
        GlobalPlayer opponent = negotiation.PlayerOponentProposer;
        PeaceNegotiation.PeacePropoposeCategory category = negotiation.PeaceCategory;
        bool surrender = category == PeaceNegotiation.PeacePropoposeCategory.ProposeSurrender;
        bool whitePeace = category == PeaceNegotiation.PeacePropoposeCategory.WhitePeace;

        title.text = (propositionFromAI ? proposer : opponent).Country.interialName;
        CheckAndSetLabel(warScore, negotiation.CurrWar.GetWarState(proposer));
        CheckAndSetLabel(neededScore, Mathf.CeilToInt(negotiation.NeededWarScoreToPeace));
        CheckAndSetLabel(warmonger, negotiation.BadBoyPointProposer + negotiation.BadBoyProvincesAcquirePointProposer + negotiation.BadBoyProvincesLiberationPointProposer);
        CheckAndSetLabel(scorePoints, whitePeace ? negotiation.GetPlayerScoreAferWhitePeace(true) : negotiation.ScorePointsAddProposer + negotiation.ScorePointsProvincesAddProposer);

        for (int i = 0; i < termRows.Count; i++)
        {
            ProposeOfPeace term = termRows[i].Term;
            termRows[i].gameObject.SetActive(!whitePeace);
            string text = term.ProcessDescription(surrender ? term.descriptionSurrender : term.description, opponent.Country.interialName, proposer.Country.interialName);
            termRows[i].Refresh(surrender ? term.surrenderName : term.name, text, negotiation.PropositionActive(term, category),
                !propositionFromAI && negotiation.CanSelectProposition(term, category));
        }
        categoryButtons.SetActive(!propositionFromAI);
        proposeButton.gameObject.SetActive(!propositionFromAI);
        proposeButton.interactable = CanPropose();
        answerButtons.SetActive(propositionFromAI);
    }
}
