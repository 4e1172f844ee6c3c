using UnityEngine.UI;

/// <summary>
/// Map menu for choosing provinces to take or liberate in a peace proposition.
/// </summary>
public class UiPeaceNegotiationProvinceMenu : UiBaseWindow
{
    public Text termName;
    public Text neededScore;

    PeaceNegotiation negotiation;
    ProposeOfPeace proposition;
    bool asLiberation;
    MapContextView.ContexView previousContext;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.PeaceNegotiationProvinceMenu = this;
    }

    /// <summary>
    /// The map shows the provinces that can be chosen for the term; a province clicked on the map
    /// is added to the term or taken off it.
    /// </summary>
    public void ShowMenu(PeaceNegotiation peaceNegotiation, ProposeOfPeace term)
    {
        negotiation = peaceNegotiation;
        proposition = term;
        asLiberation = term.type == ProposeOfPeace.ProposeType.ReleaseProvince;
        termName.text = term.name;

        MapContextView map = GlobalManager.Instance.WorldData.MapContextView;
        previousContext = map.CurrentContex;
        map.WarForProvinceAccquire = negotiation.CurrWar;
        map.SetContext(asLiberation ? MapContextView.ContexView.LIBERATE_NEGOTIATIONS : MapContextView.ContexView.ACCQUIRE);
        GlobalManager.Instance.camSelector.OnSelectProvince += OnSelectProvince;
        Show();
    }

    /// <summary>
    /// The done button: back to the negotiation window with the chosen provinces.
    /// </summary>
    public void ClickDone()
    {
        HideWindow();
        negotiation.PeacePropose();
    }

    protected override void OnGuiUpdate()
    {
        CheckAndSetLabel(neededScore, UnityEngine.Mathf.CeilToInt(negotiation.NeededWarScoreToPeace));
    }

    protected override void OnBeforeHideWindow()
    {
        GlobalManager.Instance.camSelector.OnSelectProvince -= OnSelectProvince;
        GlobalManager.Instance.WorldData.MapContextView.SetContext(previousContext);
    }

    /// <summary>
    /// In a peace proposal the provinces are the opponent's and go to the player; in a surrender
    /// they are the player's and go to the opponent (as the map draws them).
    /// </summary>
    void OnSelectProvince(ProvinceOnMap provinceOnMap, bool useContext)
    {
        if (provinceOnMap == null || provinceOnMap.PlayerProv == null)
        {
            return;
        }
        PlayerProvince province = provinceOnMap.PlayerProv;
        GlobalPlayer opponent = negotiation.PlayerOponentProposer.MemberOfBlock != null ? negotiation.PlayerOponentProposer.MemberOfBlock.Leader : negotiation.PlayerOponentProposer;
        bool peace = negotiation.PeaceCategory == PeaceNegotiation.PeacePropoposeCategory.ProposePeace;
        GlobalPlayer owner = peace ? opponent : HumanPlayer;
        GlobalPlayer receiver = peace ? HumanPlayer : opponent;
        if (!negotiation.CanProvinceBeSelectedInNegotiations(province, owner, receiver, asLiberation)
            || negotiation.IsProvinceSelectedInAnotherMode(province, asLiberation))
        {
            return;
        }
        if (asLiberation)
        {
            negotiation.ToggleProvinceToLiberate(province, proposition);
        }
        else
        {
            negotiation.ToggleProvinceToAcquire(province, proposition);
        }
        GlobalManager.Instance.WorldData.MapContextView.DrawContext();
    }
}
