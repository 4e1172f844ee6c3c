/*
 * Colours every province on the map for the active context view and keeps each province's name
 * widget in step. The views cover terrain, owner politics, relations, culture, GDP, score, stock
 * exchange income, and the selection modes used in peace talks, liberation and province grants. A
 * timer calls Tick in its ProvincesGui loop. Tick redraws the current view and from time to time
 * re-sorts the GDP and score rankings, which the gradient views use for their lowest, median and
 * highest values. Provinces are registered through AddProvince. Dialog-driven modes (core
 * provinces, grants, player selection) are public methods that recolour the map and return what
 * was chosen.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapContextView : ITick
{
    /// <summary>
    /// Timer loop the constructor registers this instance in, so Tick is driven from that loop.
    /// </summary>
    static TimerLoop.Type timerLoopType = TimerLoop.Type.ProvincesGui;
    /// <summary>
    /// Alpha shared by every colour constant below, so all context colours are drawn at 0.95
    /// opacity.
    /// </summary>
    static readonly float Alpha = 0.95f;
    /// <summary>
    /// Interval, in timer time, at which Tick re-sorts the GDP and score rankings.
    /// </summary>
    static readonly float TimeBetweenSorting = 15f;
    /// <summary>
    /// Gray that PlayerSelectorMode gives to provinces of disabled players.
    /// </summary>
    public static Color cNeutral = new Color(0.500f, 0.500f, 0.500f, Alpha);
    public enum ContexView
    {
        NONE,
        TERRAIN,
        POLITIC,
        RELATION,
        SOCIETY,
        COMERCE,
        SCORE,
        ACCQUIRE,
        MAKE_CORE_PROVINCE,
        LIBERATE_NEGOTIATIONS,
        LIBERATE,
        STOCK_EXCHANGE_PLAYER_SELECTION,
        GRANT_PROVINCE
    }

    /// <summary>
    /// War whose peace negotiations GetContextInfo reads. It must be set before ACCQUIRE or
    /// LIBERATE_NEGOTIATIONS is drawn, because it is dereferenced without a check.
    /// </summary>
    private War warForProvinceAccquire;

    private ContexView currentContex = ContexView.POLITIC;
    private float currentAlpha = 0.5f;
    /// <summary>
    /// Every registered province, copies included. All drawing loops walk this list.
    /// </summary>
    private List<ProvinceOnMap> mapProvinces = new List<ProvinceOnMap>();
    private List<ProvinceOnMap> mapAllProvinces = new List<ProvinceOnMap>();
    private WorldDataProvider dataProvider;

    private readonly Color cRed = new Color(1.000f, 0.000f, 0.000f, Alpha);
    private readonly Color cGreen = new Color(0.000f, 1.000f, 0.000f, Alpha);
    private readonly Color cBlue = new Color(0.000f, 0.000f, 1.000f, Alpha);
    private readonly Color cLightBlue = new Color(0.330f, 0.330f, 1.000f, Alpha);
    private readonly Color cYellow = new Color(0.5f, 0.5f, 0f, Alpha);
    private readonly Color cGray = new Color(0.5f, 0.5f, 0.5f, Alpha);

    /// <summary>
    /// Rankings holding only non-copy provinces (see AddProvince). RefreshProvincesSorting sorts
    /// the GDP and score lists ascending. The stock exchange list is sorted each time its mode
    /// draws.
    /// </summary>
    private List<ProvinceOnMap> provincesSortByGdp = new List<ProvinceOnMap>();
    private List<ProvinceOnMap> provincesSortByScore = new List<ProvinceOnMap>();
    private List<ProvinceOnMap> provincesSortByStockExchangeIncome = new List<ProvinceOnMap>();
    /// <summary>
    /// Makes the first Tick sort the rankings whatever the current time is.
    /// </summary>
    private bool firstTick = true;
    /// <summary>
    /// Matches running programs that grant a province. IsProvinceBeingGranted pairs it with the
    /// next predicate.
    /// </summary>
    private static System.Predicate<ProgramInProcess> isGrantProvinceProgram = (ProgramInProcess x) =>
    {
        return x.CurrentProgram.Type == Program.ProgramType.dipGrantProvince;
    };
    /// <summary>
    /// Picks the effect whose TargetId IsProvinceBeingGranted compares with a province id.
    /// </summary>
    private static System.Predicate<EffectValue> isPlayerCustomSettingsEffect = (EffectValue x) =>
    {
        return x.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS;
    };

	/// <summary>
	/// Registers with the global timer at once, so Tick may run before any province is added. The
	/// default POLITIC view and the sorting simply loop over empty lists in that case.
	/// </summary>
	public MapContextView(WorldDataProvider wDataProvider)
	{
        dataProvider = wDataProvider;

        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
    }

    /// <summary>
    /// Liberation state read by DrawSelfLiberation. While it is null, that view draws nothing.
    /// </summary>
    public ProvinceLiberation ProvinceLiberator{ get; set; }

    /// <summary>
    /// The setter only stores the value. Unlike SetContext it neither informs MapDeals nor redraws,
    /// so the map changes on the next Tick.
    /// </summary>
    public ContexView CurrentContex
    {
        get
        {
            return this.currentContex;
        }
        set
        {
            currentContex = value;
        }
    }

    public float CurrentAlpha
    {
        get
        {
            return this.currentAlpha;
        }
    }

    public War WarForProvinceAccquire
    {
        get
        {
            return this.warForProvinceAccquire;
        }
        set
        {
            this.warForProvinceAccquire = value;
        }
    }

    /// <summary>
    /// Returns the live list itself, so callers that add or remove entries change what gets drawn.
    /// </summary>
    public List<ProvinceOnMap> MapProvinces
    {
        get
        {
            return this.mapProvinces;
        }
    }

    /// <summary>
    /// Global human player, used as the earner when ranking stock exchange income.
    /// </summary>
    public GlobalPlayer HumanPlayer
    {
        get
        {
            return GlobalManager.Instance.Player;
        }
    }

    /// <summary>
    /// Comparers for ascending sorts. A pair where either side lacks a PlayerProv compares as
    /// equal, so such entries are not pushed to either end.
    /// </summary>
    private int CompareGdp(ProvinceOnMap provinceA, ProvinceOnMap provinceB)
    {
        if(provinceA.PlayerProv == null || provinceB.PlayerProv == null)
        {
            return 0;
        }

        return provinceA.PlayerProv.GDP.CompareTo(provinceB.PlayerProv.GDP);
    }
    private int CompareScore(ProvinceOnMap provinceA, ProvinceOnMap provinceB)
    {
        if(provinceA.PlayerProv == null || provinceB.PlayerProv == null)
        {
            return 0;
        }

        return provinceA.PlayerProv.Prov.scorePoints.CompareTo(provinceB.PlayerProv.Prov.scorePoints);
    }
    /// <summary>
    /// Besides comparing, this writes freshly computed income into both provinces'
    /// StockExchangeIncome. Sorting is therefore what refreshes the values
    /// DrawStockExchangePlayerSelectionMode reads later. Income depends only on the owner, so all
    /// provinces of one owner get the same value.
    /// </summary>
    private int CompareStockExchangeIncome(ProvinceOnMap provinceA, ProvinceOnMap provinceB)
    {
        if(provinceA.PlayerProv == null || provinceB.PlayerProv == null)
        {
            return 0;
        }

        provinceA.PlayerProv.StockExchangeIncome = GetProvinceIncome(HumanPlayer, provinceA.PlayerProv.Owner);
        provinceB.PlayerProv.StockExchangeIncome = GetProvinceIncome(HumanPlayer, provinceB.PlayerProv.Owner);

        return provinceA.PlayerProv.StockExchangeIncome.CompareTo(provinceB.PlayerProv.StockExchangeIncome);
    }

    /// <summary>
    /// Switches view by storing the context, mirroring it into the map deals events and redrawing
    /// at once instead of waiting for the timer.
    /// </summary>
    public void SetContext(ContexView contex)
    {
        currentContex = contex;
        GlobalManager.Instance.events.MapDeals.CurrentContextView = currentContex;
        DrawContext();
    }

    /// <summary>
    /// Redraws on every tick. Sorting runs on the first tick and afterwards only when the timer's
    /// current time is an exact multiple of 15, for example at 30 but not at 31.
    /// </summary>
    public void Tick()
    {
        DrawContext();

        if(GlobalManager.Instance.timer.GetCurentTime() % TimeBetweenSorting == 0 || firstTick == true)
        {
            RefreshProvincesSorting();
            firstTick = false;
        }
    }

    public void DrawContext()
    {
        // Name widgets are moved to the current context before the provinces are recoloured.
        UpdateIconsOnMap();

        switch (currentContex)
        {
            case ContexView.TERRAIN:
                DrawContexColorTerrain();
                break;
            case ContexView.POLITIC:
                DrawContexColorPolitic();
                break;
            case ContexView.RELATION:
                DrawContexColorRelation();
                break;
            case ContexView.SOCIETY:
                DrawContexColorSocial();
                break;
            case ContexView.COMERCE:
                DrawContexColorComerce();
                break;
            case ContexView.SCORE:
                DrawContexColorScore();
                break;
            case ContexView.ACCQUIRE:
                DrawContextColorProvinceSelect(false);
                break;
            case ContexView.MAKE_CORE_PROVINCE:
                break;
            case ContexView.LIBERATE_NEGOTIATIONS:
                DrawContextColorProvinceSelect(true);
                break;
            case ContexView.LIBERATE:
                DrawSelfLiberation();
                break;
            case ContexView.STOCK_EXCHANGE_PLAYER_SELECTION:
                DrawStockExchangePlayerSelectionMode();
                break;
            default:
                break;
        }

        // The camera selection refresh runs last, after all recolouring. It is skipped while no
        // camera selector exists.
        CameraController camCon = GlobalManager.Instance.camSelector;
        
        if (camCon != null)
        {
            camCon.RefreshProvinceSelection();
        }
    }

    /// <summary>
    /// Every province goes into mapProvinces, but only with isNotCopy true does it enter the three
    /// rankings, so each province counts once in the lowest, median and highest values. An id with
    /// no province data only logs a warning; the entry is still added.
    /// </summary>
    public void AddProvince(ProvinceOnMap prov, bool isNotCopy)
    {
        mapProvinces.Add(prov);

        Province provData = dataProvider.GetProvince(prov.Id);

        if (provData == null)
        {
            Debug.LogWarning("Province on map " + prov.Id +" have none existed id");
        }

        if(isNotCopy)
        {
            provincesSortByGdp.Add(prov);
            provincesSortByScore.Add(prov);
            provincesSortByStockExchangeIncome.Add(prov);
        }

    }

    /// <summary>
    /// Linear search by id over all map provinces. List.Find returns null when nothing matches.
    /// </summary>
    public ProvinceOnMap GetMapProvinceFromId(string id)
    {
        return MapProvinces.Find(mp => mp.Id == id);
    }

    /// <summary>
    /// Straight-line distance between the map positions of two provinces. Both ids must exist on
    /// the map, since the looked-up entries are used without a null check.
    /// </summary>
    public float DistanceBetweenPovinces(Province p1, Province p2)
    {
        ProvinceOnMap pom1 = GetMapProvinceFromId(p1.id);
        ProvinceOnMap pom2 = GetMapProvinceFromId(p2.id);
        return Vector3.Distance(pom1.Pos, pom2.Pos);
    }

    /// <summary>
    /// Draw peace offer when core province is in question
    /// </summary>
    /// <returns>Province selected on map in clicking occoured</returns>
    public PlayerProvince DrawCoreProvinceMode(GlobalPlayer initiatorPlayer, GlobalPlayer targetPlayer, PlayerProvince givenProvince)
    {
        // A missing player returns null and leaves the map untouched.
        if (targetPlayer == null || initiatorPlayer == null)
        {
            return null;
        }

        PlayerProvince res = null;

        List<ProvinceOnMap> ownerProvinces = initiatorPlayer.ProvincesOnMap;

        // Each province is cleared of stripe and selection, then classified. It turns green if
        // owned by the target, outside the initiator's core and bordering one of the initiator's
        // provinces. It turns red with a blue stripe if owned by the target and inside that core.
        // Everything else turns plain red. Every entry needs a PlayerProv here.
        for (int i = 0; i < mapProvinces.Count; i++)
        {
            mapProvinces[i].SetStripRenderer(false, false);
            mapProvinces[i].Deselect();

            PlayerProvince playerProv = mapProvinces[i].PlayerProv;
            NewProvinceWidget provinceName = mapProvinces[i].MapProvinceName;

            bool isInCore = initiatorPlayer.Country.ProvinceInCountryCore(playerProv.Prov.id);

            bool rightProvince = playerProv.Owner == targetPlayer && isInCore == false;

            // The neighbour test runs only when rightProvince holds, because && short-circuits.
            if (rightProvince && CheckNeighborhood(mapProvinces[i], ownerProvinces))
            {
                // Only an eligible givenProvince is highlighted and returned. Clicking an
                // ineligible province yields null.
                if (playerProv == givenProvince)
                {
                    mapProvinces[i].SetColors(cBlue);
                    mapProvinces[i].Select();
                    res = playerProv;
                }
                else
                {

                    mapProvinces[i].Deselect();
                    mapProvinces[i].SetColors(cGreen);
                }
            }
            else if (playerProv.Owner == targetPlayer && isInCore == true)
            {
                mapProvinces[i].SetStripColors(cBlue);
                mapProvinces[i].SetStripRenderer(true);

                mapProvinces[i].SetColors(cRed);

            }
            else
            {
                // Color red and gray out stuff
                mapProvinces[i].SetStripRenderer(false);

                mapProvinces[i].SetColors(cRed);
            }

        }

        return res;
    }

    /// <summary>
    /// Mirrors DrawCoreProvinceMode with the opposite rule. Selectable provinces are those the
    /// target owns inside the initiator's core, with no neighbourhood requirement. All others turn
    /// red.
    /// </summary>
    public PlayerProvince DrawCoreRefuseProvinceMode(GlobalPlayer initiatorPlayer, GlobalPlayer targetPlayer, PlayerProvince givenProvince)
    {
        if (targetPlayer == null || initiatorPlayer == null)
        {
            return null;
        }

        PlayerProvince res = null;

        List<ProvinceOnMap> ownerProvinces = initiatorPlayer.ProvincesOnMap;

        for (int i = 0; i < mapProvinces.Count; i++)
        {
            mapProvinces[i].SetStripRenderer(false, false);
            mapProvinces[i].Deselect();

            PlayerProvince playerProv = mapProvinces[i].PlayerProv;
            NewProvinceWidget provinceName = mapProvinces[i].MapProvinceName;
            bool isInCore = initiatorPlayer.Country.ProvinceInCountryCore(playerProv.Prov.id);


            if (playerProv.Owner == targetPlayer && isInCore )
            {
                if (playerProv == givenProvince)
                {
                    mapProvinces[i].SetColors(cBlue);
                    mapProvinces[i].Select();
                    res = playerProv;
                }
                else
                {
                    mapProvinces[i].Deselect();
                    mapProvinces[i].SetColors(cGreen);
                }
            }
            else
            {
                // Color red and gray out stuff
                mapProvinces[i].SetStripRenderer(false, false);

                mapProvinces[i].SetColors(cRed);
            }

        }

        return res;
    }
    /// <summary>
    /// Alter map appeareance to show all players
    /// </summary>
    /// <returns>Selected players</returns>
    public List<GlobalPlayer> PlayerSelectorMode(List<GlobalPlayer> disabledPlayers, PlayerProvince givenProvince, List<GlobalPlayer> alreadySelected)
    {
        // A limit of zero lets any number of players be selected (see TogglePlayerFromList).
        return PlayerSelectorMode(disabledPlayers, givenProvince, alreadySelected, 0);
    }


    /// <summary>
    /// Alter map appeareance to show all players
    /// </summary>
    /// <returns>Selected players</returns>
    public List<GlobalPlayer> PlayerSelectorMode(List<GlobalPlayer> disabledPlayers, PlayerProvince givenProvince, List<GlobalPlayer> alreadySelected, int selectionLimit)
    {
        // A click toggles the owner of the clicked province in alreadySelected unless that owner
        // is disabled. The caller's list is changed in place and the same object is returned.
        if(givenProvince != null)
        {
            GlobalPlayer player = givenProvince.Owner;

            if (!disabledPlayers.Contains(player))
            {
                TogglePlayerFromList(givenProvince.Owner, alreadySelected, selectionLimit);
            }
        }

        for (int i = 0; i < mapProvinces.Count; i++)
        {
            mapProvinces[i].SetStripRenderer(false, false);
            mapProvinces[i].Deselect();

            PlayerProvince prov = mapProvinces[i].PlayerProv;
            GlobalPlayer provinceOwner = prov.Owner;

            // Disabled owners take priority, so a disabled player who is already in the list still
            // shows neutral gray.
            if (disabledPlayers.Contains(provinceOwner))
            {
                mapProvinces[i].SetColors(cNeutral);
            }
            else if (alreadySelected.Contains(provinceOwner))
            {
                mapProvinces[i].SetColors(cBlue);
            }
            else
            {
                mapProvinces[i].SetColors(cGreen);
            }

            // Only the clicked province is highlighted, not the rest of its owner's provinces.
            if (prov == givenProvince)
            {
                mapProvinces[i].Select();
            }
        }

        return alreadySelected;
    }

    /// <summary>
    /// Estimates what player earns from otherPlayer's stock exchange: GDP × player's share of its
    /// attraction × its GDP-to-money factor, floored. For example, attraction 20 of a global 80
    /// gives a share of 0.25. With factor 0.5 and GDP 1000, the result is floor(1000 × 0.25 × 0.5)
    /// = 125.
    /// </summary>
    private int GetProvinceIncome(GlobalPlayer player, GlobalPlayer otherPlayer)
    {
        if(player == null || otherPlayer == null)
        {
            return 0;
        }

        PlayerStockExchange otherStockExchange = otherPlayer.Economy.StockExchange;
        PlayerStockExchange humanPlayerExchange = player.Economy.StockExchange;
        
        float playerStockAttrPart;

        // With no attraction entry for player, the share counts as zero, giving zero income.
        if(otherStockExchange.AttractionFactors.ContainsKey(player.Economy.StockExchange))
        {
            playerStockAttrPart = otherStockExchange.AttractionFactors[player.Economy.StockExchange].AttractionFactorValue;

        }
        else
        {
            playerStockAttrPart = 0.0f;
        }

        float playerAttrWheight = 0.0f;

        // A global attraction of zero or less leaves the weight at zero instead of dividing by it.
        if(otherStockExchange.GlobalStockAttraction > 0)
        {
            playerAttrWheight = playerStockAttrPart / otherStockExchange.GlobalStockAttraction;
        }

        int bank = 0;

        float moneyWheight = otherStockExchange.StockManager.GdpParticipationToMoney;

        int gdp = otherPlayer.Economy.GDP.ParameterValue;

        return Mathf.FloorToInt(gdp * playerAttrWheight * moneyWheight);
    }

    /// <summary>
    /// Re-sorts income ascending, which also recomputes each value, then colours each owned
    /// province. The human player and exchange members are blue, selected players light blue and
    /// players under embargo gray. All others get a red-yellow-green gradient around the median. At
    /// least one ranked province is needed, since the first and last entries are read directly.
    /// </summary>
    public void DrawStockExchangePlayerSelectionMode()
    {
        provincesSortByStockExchangeIncome.Sort(CompareStockExchangeIncome);

        GlobalPlayer humanPlayer = GlobalManager.Instance.Player;
        PlayerStockExchange stockExchange = humanPlayer.Economy.StockExchange;

        // Lowest, highest and median (index Count / 2) incomes. Entries without a PlayerProv count
        // as 0.
        int startIncProv = provincesSortByStockExchangeIncome[0].PlayerProv != null ? provincesSortByStockExchangeIncome[0].PlayerProv.StockExchangeIncome : 0;
        int highestIncomeProv = provincesSortByStockExchangeIncome[provincesSortByStockExchangeIncome.Count - 1].PlayerProv != null ? provincesSortByStockExchangeIncome[provincesSortByStockExchangeIncome.Count - 1].PlayerProv.StockExchangeIncome : 0;
        int pivorProvIncome = provincesSortByStockExchangeIncome[provincesSortByStockExchangeIncome.Count / 2].PlayerProv != null ? provincesSortByStockExchangeIncome[provincesSortByStockExchangeIncome.Count / 2].PlayerProv.StockExchangeIncome : 0;

        int bottomRange = pivorProvIncome - startIncProv;
        int upperRange = highestIncomeProv - pivorProvIncome;

        // Walks down from the top to the first income below the maximum and uses it as the upper
        // end. The top group then sits at full green, and the gradient spreads over the rest. With
        // incomes 10, 40, 60, 80, 100, the median is 60 and the upper end becomes 80, giving an
        // upperRange of 20.
        for (int i = provincesSortByStockExchangeIncome.Count - 1; i >= 0 ; i--)
        {
            int income = provincesSortByStockExchangeIncome[i].PlayerProv != null ? provincesSortByStockExchangeIncome[i].PlayerProv.StockExchangeIncome : highestIncomeProv;
            if (income < highestIncomeProv)
            {
                highestIncomeProv = income;
                upperRange = highestIncomeProv - pivorProvIncome;
                break;
            }
        }

        for (int i = 0; i < MapProvinces.Count; i++)
        {
            // Provinces with no owner keep whatever colour they had.
            if(MapProvinces[i].PlayerProv == null || MapProvinces[i].PlayerProv.Owner == null)
            {
                continue;
            }
            
            GlobalPlayer player = MapProvinces[i].PlayerProv.Owner;
            MapProvinces[i].MapProvinceName.SetContex(ContexView.STOCK_EXCHANGE_PLAYER_SELECTION);

            MapProvinces[i].MapProvinceName.UpdatenContex(MapProvinces[i].PlayerProv, humanPlayer, player, true);

            // Checks run in this order, so a member or the human player under embargo still shows
            // blue.
            if (player == humanPlayer || stockExchange.GetMember(player) != null)
            {
                MapProvinces[i].SetColors(cBlue);
            }
            else if(stockExchange.IsPlayerSelected(player))
            {
                MapProvinces[i].SetColors(cLightBlue);
            }
            else if (player.Economy.StockExchange.IsEmbargoActive(stockExchange))
            {
                MapProvinces[i].SetColors(cGray);
            }
            else
            {
                float weight = 0.0f;
                Color res = cRed;

                int provincePlayerIncome = MapProvinces[i].PlayerProv.StockExchangeIncome;

                // With the incomes above (lowest 10, median 60, upper end 80): income 25 gives (25
                // − 10) / 50 = 0.3 of the way from red to yellow. Income 70 gives (70 − 60) / 20 =
                // 0.5 from yellow to green. A zero bottom range gives pure red and a zero upper
                // range pure green.
                if (provincePlayerIncome <= pivorProvIncome)
                {
                    float range = bottomRange;

                    if (range > 0.0f)
                    {
                        weight = Mathf.Clamp01((provincePlayerIncome - startIncProv) / range);
                    }
                    else
                    {
                        weight = 0.0f;
                    }

                    res = Color.Lerp(cRed, cYellow, weight);
                }
                else
                {
                    float range = upperRange;

                    if (range > 0.0f)
                    {
                        weight = Mathf.Clamp01((provincePlayerIncome - pivorProvIncome) / range);
                    }
                    else
                    {
                        weight = 1.0f;
                    }

                    res = Color.Lerp(cYellow, cGreen, weight);


                }

                MapProvinces[i].SetColors(res);
            }

            MapProvinces[i].SetStripRenderer(false);
        }
    }

    /// <summary>
    /// Only GDP and score are sorted here. Stock exchange income is sorted when its mode draws.
    /// </summary>
    private void RefreshProvincesSorting()
    {
        provincesSortByGdp.Sort(CompareGdp);
        provincesSortByScore.Sort(CompareScore);
    }

    /// <summary>
    /// Only widgets currently visible are updated unless forceOutsideView is true. Provinces
    /// without a PlayerProv or name widget are skipped. The camera's selected player stays null
    /// when there is no camera selector.
    /// </summary>
    public void UpdateIconsOnMap(bool forceOutsideView=false)
    {
        GlobalPlayer currentPlayer = null;

        if (GlobalManager.Instance.camSelector != null)
        {
            currentPlayer = GlobalManager.Instance.camSelector.SelectedPlayer;
        }

        for (int i = 0; i < mapProvinces.Count; i++)
        {
            ProvinceOnMap prov = mapProvinces[i];

            if (prov.PlayerProv == null || prov.MapProvinceName == null)
            {
                continue;
            }

            GlobalPlayer provinceOwner = prov.PlayerProv.Owner;

            if (prov.MapProvinceName.IsVisible || forceOutsideView)
            {
                prov.MapProvinceName.SetContex(this.currentContex);
                prov.MapProvinceName.UpdatenContex(prov.PlayerProv, provinceOwner, currentPlayer, forceOutsideView);
            }
        }
    }

    /// <summary>
    /// Toggles selectedPlayer in playersList; null does nothing. A limit of 0 or less means
    /// unlimited, and a limit of 1 replaces the current choice. A higher limit adds only while room
    /// remains: with limit 3 and three chosen, a new player is ignored, while clicking a chosen one
    /// removes it.
    /// </summary>
    private void TogglePlayerFromList(GlobalPlayer selectedPlayer, List<GlobalPlayer> playersList, int limit)
    {
        if(selectedPlayer == null)
        {
            return;
        }

        if (playersList.Contains(selectedPlayer))
        {
            playersList.Remove(selectedPlayer);
        }
        else
        {
            if (limit > 0)
            {
                if (limit == 1)
                {
                    playersList.Clear();
                }

                if (playersList.Count < limit)
                {
                    playersList.Add(selectedPlayer);
                }

            }
            else
            {
                playersList.Add(selectedPlayer);
            }
        }
    }

    /// <summary>
    /// Capital widgets with an owner show the country name and flag; all others have the capital
    /// flag cleared. The province name text is reset only when it differs, so SetProvinceName is
    /// not called on every draw.
    /// </summary>
    private void BasicProvinceSetup(NewProvinceWidget provinceWidget, bool isCapitalProvince, GlobalPlayer owner, Province province)
    {
        if(provinceWidget == null || province == null)
        {
            return;
        }

        if (isCapitalProvince && owner != null)
        {
            provinceWidget.SetContryName(owner.Country.interialName);
            provinceWidget.SetFlagSprite(owner.Country.flagSprite);
            provinceWidget.IsCapitalProvince = true;
        }
        else
        {
            provinceWidget.IsCapitalProvince = false;
        }

        if (provinceWidget.ProvinceName != province.interialName)
        {
            provinceWidget.ProvinceName = province.interialName;
            provinceWidget.SetProvinceName(provinceWidget.ProvinceName);
        }
    }
    /// <summary>
    /// Colours each province by its most common terrain and runs the usual name and capital setup.
    /// </summary>
    private void DrawContexColorTerrain()
    {
        for (int i = 0; i < mapProvinces.Count; i++)
        {
            if (mapProvinces[i].PlayerProv == null)
            {
                continue;
            }

            GlobalPlayer provinceOwner = mapProvinces[i].PlayerProv.Owner;
            Province prov = mapProvinces[i].PlayerProv.Prov;
            bool isCapitalProvince = mapProvinces[i].PlayerProv.IsCapitalProvince;
            NewProvinceWidget provinceWidget = mapProvinces[i].MapProvinceName;

            mapProvinces[i].SetStripRenderer(false);
            BasicProvinceSetup(provinceWidget, isCapitalProvince, provinceOwner, prov);

            mapProvinces[i].SetColors(prov.MostCommonTerrain.colorOnMap);
        }
    }

    /// <summary>
    /// The owner's country colour fills the province; with no owner the fill is left as it was. If
    /// the owner belongs to a block it does not lead, a stripe in the block leader's country colour
    /// marks the membership.
    /// </summary>
    private void DrawContexColorPolitic()
    {
        for (int i = 0; i < mapProvinces.Count; i++)
        {
            ProvinceOnMap Map = mapProvinces[i];

            if (Map.PlayerProv == null || Map.PlayerProv.Prov == null || Map.MapProvinceName == null)
            {
                continue;
            }

            GlobalPlayer provinceOwner = Map.PlayerProv.Owner;
            Province province = Map.PlayerProv.Prov;
            bool isCapitalProvince = Map.PlayerProv.IsCapitalProvince;
            NewProvinceWidget provinceWidget = Map.MapProvinceName;

            if (provinceOwner != null)
            {
                Map.SetColors(provinceOwner.Country.colorOnMap);
            }

            BasicProvinceSetup(provinceWidget, isCapitalProvince, provinceOwner, province);

            if (provinceOwner != null && provinceOwner.MemberOfBlock != null)
            {
                bool playerLeadOwnBlock = provinceOwner.MemberOfBlock.IsPlayerLeader(provinceOwner);

                if (playerLeadOwnBlock)
                {
                    Map.SetStripRenderer(false);
                }
                else
                {
                    Map.SetStripColors(provinceOwner.MemberOfBlock.Leader.Country.colorOnMap);
                    Map.SetStripRenderer(true);
                }
            }
            else
            {
                Map.SetStripRenderer(false);
            }
        }
    }
    /// <summary>
    /// Relations are shown from the owner of the camera-selected province, or from the human player
    /// when nothing is selected. The receiver's own provinces are blue. Others blend red to green
    /// by relation × 0.01, so 50 gives the midpoint, and Color.Lerp clamps values outside 0–100.
    /// </summary>
    private void DrawContexColorRelation()
    {
        GlobalManager glManager = GlobalManager.Instance;
        GlobalPlayer receiver = null;

        ProvinceOnMap selectedOnMap = glManager.camSelector.SelectedProvince;

        if (selectedOnMap == null)
        {
            selectedOnMap = glManager.Player.CapialProvince;
            receiver = glManager.Player;
        }
        else
        {
            receiver = selectedOnMap.PlayerProv.Owner;
        }   

        for (int i = 0; i < mapProvinces.Count; i++)
        {
            if (mapProvinces[i].PlayerProv == null || mapProvinces[i].PlayerProv.Prov == null || mapProvinces[i].MapProvinceName == null)
            {
                continue;
            }

            GlobalPlayer provinceOwner = mapProvinces[i].PlayerProv.Owner;
            Province province = mapProvinces[i].PlayerProv.Prov;
            bool isCapitalProvince = mapProvinces[i].PlayerProv.IsCapitalProvince;
            bool ownFounder = receiver == provinceOwner;
            NewProvinceWidget provinceWidget = mapProvinces[i].MapProvinceName;

            BasicProvinceSetup(provinceWidget, isCapitalProvince, provinceOwner, province);

            float realtion = glManager.relations.GetPlayerRelation(receiver, provinceOwner);

            if (ownFounder)
            {
                mapProvinces[i].SetColors(cBlue);
            }
            else
            {
                Color realtionColor = Color.Lerp(cRed, cGreen, realtion * 0.01f);
                mapProvinces[i].SetColors(realtionColor);
            }

            // A blue stripe marks provinces the receiver claims as core but does not own.
            if (!ownFounder && receiver != null && receiver.Country.ProvinceInCountryCore(province.id))
            {
                mapProvinces[i].SetStripColors(cBlue);
                mapProvinces[i].SetStripRenderer(true);
            }
            else
            {
                mapProvinces[i].SetStripRenderer(false);
            }
        }
    }


    /// <summary>
    /// Score gradient from the ranking list. After the ascending sort, index 0 holds the lowest
    /// score (kept in maxGdp), the last entry the highest (minGdp) and Count / 2 the median. Scores
    /// below the median blend red to yellow, scores above blend yellow to green, and a score equal
    /// to the median is plain yellow. The list must not be empty.
    /// </summary>
    private void DrawContexColorScore()
    {
        int maxGdp = provincesSortByScore[0].PlayerProv != null ? provincesSortByScore[0].PlayerProv.Prov.scorePoints : 0;
        int minGdp = provincesSortByScore[provincesSortByScore.Count -1].PlayerProv != null ? provincesSortByScore[provincesSortByScore.Count -1].PlayerProv.Prov.scorePoints : 0;
        ProvinceOnMap pivo = provincesSortByScore[provincesSortByScore.Count / 2];
        int averageGdp = pivo.PlayerProv != null ? pivo.PlayerProv.Prov.scorePoints : 0;

        // Max(1, …) keeps the divisors positive. With lowest 10, median 50 and highest 90, both
        // ranges are 40. A score of 30 then gets weight 0.5 toward yellow, and a score of 70
        // weight 0.5 toward green.
        int range1 = Mathf.Max(1,averageGdp - maxGdp);
        int range2 = Mathf.Max(1,minGdp - averageGdp);

        for (int i = 0; i < mapProvinces.Count; i++)
        {
            if (mapProvinces[i].PlayerProv == null || mapProvinces[i].PlayerProv.Prov == null || mapProvinces[i].MapProvinceName == null)
            {
                continue;
            }

            GlobalPlayer provinceOwner = mapProvinces[i].PlayerProv.Owner;
            Province prov = mapProvinces[i].PlayerProv.Prov;
            bool isCapitalProvince = mapProvinces[i].PlayerProv.IsCapitalProvince;
            NewProvinceWidget provinceWidget = mapProvinces[i].MapProvinceName;

            BasicProvinceSetup(provinceWidget, isCapitalProvince, provinceOwner, prov);


            float weight = 0f;
            Color color = cRed;

            if (prov.scorePoints < averageGdp)
            {
                weight = Mathf.Clamp01((prov.scorePoints - maxGdp) / (float)range1);
                color = Color.Lerp(cRed, cYellow, weight);
            }
            else if (prov.scorePoints > averageGdp)
            {
                weight = Mathf.Clamp01((prov.scorePoints - averageGdp) / (float)range2);
                color = Color.Lerp(cYellow, cGreen, weight);
            }
            else
            {
                color = cYellow;
            }

            mapProvinces[i].SetColors(color);
            mapProvinces[i].SetStripRenderer(false);
        }
    }

    /// <summary>
    /// Colours each province by its current culture.
    /// </summary>
    private void DrawContexColorSocial()
    {
        for (int i = 0; i < mapProvinces.Count; i++)
        {
             if (mapProvinces[i].PlayerProv == null || mapProvinces[i].PlayerProv.Prov == null || mapProvinces[i].MapProvinceName == null)
            {
                continue;
            }
            GlobalPlayer provinceOwner = mapProvinces[i].PlayerProv.Owner;
            Province prov = mapProvinces[i].PlayerProv.Prov;
            PlayerProvince playerProv = mapProvinces[i].PlayerProv;
            bool isCapitalProvince = mapProvinces[i].PlayerProv.IsCapitalProvince;
            NewProvinceWidget provinceWidget = mapProvinces[i].MapProvinceName;

            BasicProvinceSetup(provinceWidget, isCapitalProvince, provinceOwner, prov);

            mapProvinces[i].SetStripRenderer(false);
            mapProvinces[i].SetColors(prov.CurrentCulture.colorOnMap);
        }
    }

    /// <summary>
    /// Needs a receiver: the owner of the selected province, or of the human player's capital when
    /// nothing is selected. Without one it warns and draws nothing. The colouring uses the same
    /// lowest, median and highest scheme as the score view, applied to the GDP ranking.
    /// </summary>
    private void DrawContexColorComerce()
    {
        GlobalManager glManager = GlobalManager.Instance;
        ProvinceOnMap selected = glManager.camSelector.SelectedProvince;

        if(selected == null)
        {
            selected = glManager.Player.CapialProvince;
        }

        GlobalPlayer receiver = null;

        if(selected.PlayerProv != null)
        {
            receiver = selected.PlayerProv.Owner;

        }

        if(receiver == null)
        {
            Debug.LogWarning("Lack of owner for selected province");
            return;
        }
    

        // Missing ends default to 0 and a missing median to 1.
        PlayerProvince maxGdp = provincesSortByGdp[0].PlayerProv;
        PlayerProvince minGdp = provincesSortByGdp[provincesSortByGdp.Count - 1].PlayerProv;
        PlayerProvince pivo = provincesSortByGdp[provincesSortByGdp.Count / 2].PlayerProv;

        float maxGdpFloat = 0.0f;
        float minGdpFloat = 0.0f;
        float pivoGdpFloat = 1.0f;

        if(maxGdp != null)
        {
            maxGdpFloat = maxGdp.GDP;
        }

        if (minGdp != null)
        {
            minGdpFloat = minGdp.GDP;
        }

        if (pivo != null)
        {
            pivoGdpFloat = pivo.GDP;
        }

        // Max(1, …) guards against zero or negative spans. GDPs of 100, 300 and 900 give spans of
        // 200 and 600, so a GDP of 600 sits half way from yellow to green.
        float range1 = Mathf.Max(1, pivoGdpFloat - maxGdpFloat);
        float range2 = Mathf.Max(1, minGdpFloat - pivoGdpFloat);

        for (int i = 0; i < mapProvinces.Count; i++)
        {
            if (mapProvinces[i].PlayerProv == null || mapProvinces[i].PlayerProv.Prov == null || mapProvinces[i].MapProvinceName == null)
            {
                continue;
            }

            GlobalPlayer provinceOwner = mapProvinces[i].PlayerProv.Owner;
            Province prov = mapProvinces[i].PlayerProv.Prov;
            PlayerProvince playerProv = mapProvinces[i].PlayerProv;
            bool isCapitalProvince = mapProvinces[i].PlayerProv.IsCapitalProvince;
            bool ownFounder = receiver == provinceOwner;
            NewProvinceWidget provinceWidget = mapProvinces[i].MapProvinceName;

            float weight = 0f;
            Color color = cRed;

            if (playerProv.GDP < pivoGdpFloat)
            {
                weight = Mathf.Clamp01((playerProv.GDP - maxGdpFloat) / range1);
                color = Color.Lerp(cRed, cYellow, weight);
            }
            else if (playerProv.GDP > pivoGdpFloat)
            {
                weight = Mathf.Clamp01((playerProv.GDP - pivoGdpFloat) / range2);
                color = Color.Lerp(cYellow, cGreen, weight);
            }
            else
            {
                color = cYellow;
            }

            mapProvinces[i].SetColors(color);
            mapProvinces[i].SetStripRenderer(false);

            BasicProvinceSetup(provinceWidget, isCapitalProvince, provinceOwner, prov);
        }
    }

    /// <summary>
    /// Resolves the peace context of warForProvinceAccquire for the human player. The opponent is
    /// the attackers' leader unless that is the player, in which case it is the defenders' leader.
    /// If the opponent is in a block, the block leader takes its place. Returns false, with
    /// provinceOwner null, for any category other than proposing peace or surrender.
    /// </summary>
    private bool GetContextInfo(out GlobalPlayer provinceOwner, out GlobalPlayer opponent, out PeaceNegotiation currentNegotiations, out PeaceNegotiation.PeacePropoposeCategory peaceCategory)
    {
        GlobalPlayer player = GlobalManager.Instance.Player;
        opponent = warForProvinceAccquire.AttackersLider != player ? warForProvinceAccquire.AttackersLider : warForProvinceAccquire.DefendersLider;

        Block playersLeaderBlock = opponent.MemberOfBlock;

        if (playersLeaderBlock != null)
        {
            opponent = playersLeaderBlock.Leader;
        }

        currentNegotiations = this.warForProvinceAccquire.GetPeaceNegotiationsBy(player);
        peaceCategory = currentNegotiations.PeaceCategory;

        provinceOwner = null;

        if (peaceCategory == PeaceNegotiation.PeacePropoposeCategory.ProposePeace)
        {
            provinceOwner = opponent; // Player is an aggressor
        }
        else if (peaceCategory == PeaceNegotiation.PeacePropoposeCategory.ProposeSurrender)
        {
            provinceOwner = player; // Player is being occupied
        }

        if (provinceOwner == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Provinces the liberator rejects are red, already chosen ones blue, and the remaining
    /// selectable ones green.
    /// </summary>
    private void DrawSelfLiberation()
    {
        if(ProvinceLiberator == null)
        {
            return;
        }

        for (int i = 0; i < mapProvinces.Count; i++)
        {
            if (mapProvinces[i].PlayerProv == null)
            {
                continue;
            }

            mapProvinces[i].SetStripRenderer(false);
            PlayerProvince provinceOnMap = mapProvinces[i].PlayerProv;
            bool pCanBeSelected = ProvinceLiberator.CheckIfProvinceCanBeSelected(provinceOnMap);

            if (pCanBeSelected == false)
            {
                mapProvinces[i].SetColors(cRed);
            }
            else
            {
                bool selected = ProvinceLiberator.SelectedProvinces.Contains(provinceOnMap);

                if (selected)
                {
                    mapProvinces[i].SetColors(cBlue);
                }
                else
                {
                    mapProvinces[i].SetColors(cGreen);
                }
            }
        }
    }


    /// <summary>
    /// A province can be granted only if it exists, belongs to granter, is not a capital, is not
    /// targeted by a running grant program, and lies in receiver's core.
    /// </summary>
    private bool CanProvinceBeGranted(GlobalPlayer granter, GlobalPlayer receiver, PlayerProvince givenProvince)
    {
        if (givenProvince == null || givenProvince.Owner != granter || givenProvince.IsCapitalProvince)
        {
            return false;
        }

        if (IsProvinceBeingGranted(granter, givenProvince))
        {
            return false;
        }

        bool inCore = receiver.Country.ProvinceInCountryCore(givenProvince.Prov.id);
        return inCore;
    }


    /// <summary>
    /// A null player or province counts as being granted, which makes callers such as
    /// CanProvinceBeGranted reject it.
    /// </summary>
    public bool IsProvinceBeingGranted(GlobalPlayer player, PlayerProvince province)
    {
        if (player == null || province == null)
        {
            return true;
        }
        return IsProvinceBeingGranted(player, province.Prov.id);
    }

    /// <summary>
    /// Checks against the human player's running programs.
    /// </summary>
    public bool IsProvinceBeingGranted(PlayerProvince province)
    {
        return IsProvinceBeingGranted(GlobalManager.Instance.Player, province.Prov.id);
    }

    /// <summary>
    /// Scans the player's running grant programs and returns true when one's custom-settings effect
    /// targets provinceID.
    /// </summary>
    public bool IsProvinceBeingGranted(GlobalPlayer player, string provinceID)
    {
        if (player == null)
        {
            return true;
        }

        List<ProgramInProcess> iPrograms = player.Programs.RunningPrograms.FindAll(isGrantProvinceProgram);

        for (int i = 0; i < iPrograms.Count; i++)
        {
            EffectValue ef = iPrograms[i].Effects.Find(isPlayerCustomSettingsEffect);
            if(ef.TargetId == provinceID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does the quick core check first, then scans granter's provinces and stops at the first
    /// grantable one.
    /// </summary>
    public bool CanGrantAnyProvince(GlobalPlayer granter, GlobalPlayer receiver)
    {
        //check core
        if (receiver.Country.HaveCoreProvinceInOtherCountry(granter) == false)
        {
            return false;
        }

        //check if province can be granted
        for (int i = 0; i < granter.Provinces.Count; i++)
        {
            if (receiver.Country.ProvinceInCountryCore(granter.Provinces[i].Prov.id)
            && CanProvinceBeGranted(granter, receiver, granter.Provinces[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same colouring as the core modes, with CanProvinceBeGranted as the rule. Returns
    /// givenProvince, highlighted blue, only when it can be granted.
    /// </summary>
    public PlayerProvince DrawProvinceGrant(GlobalPlayer granter, GlobalPlayer receiver, PlayerProvince givenProvince)
    {
        if (receiver == null || granter == null)
        {
            return null;
        }

        PlayerProvince res = null;

        for (int i = 0; i < mapProvinces.Count; i++)
        {

            mapProvinces[i].SetStripRenderer(false);
            mapProvinces[i].Deselect();

            PlayerProvince playerProv = mapProvinces[i].PlayerProv;
            NewProvinceWidget provinceName = mapProvinces[i].MapProvinceName;
            bool canBeGranted = CanProvinceBeGranted(granter, receiver, playerProv);

            if (canBeGranted)
            {
                if (playerProv == givenProvince)
                {
                    mapProvinces[i].SetColors(cBlue);
                    mapProvinces[i].Select();
                    res = playerProv;
                }
                else
                {

                    mapProvinces[i].Deselect();
                    mapProvinces[i].SetColors(cGreen);
                }
            }
            else
            {
                // Color red and gray out stuff
                mapProvinces[i].SetStripRenderer(false);

                mapProvinces[i].SetColors(cRed);
            }
        }

        return res;
    }


    /// <summary>
    /// A province is selectable only if the negotiations allow it, it is not already picked in the
    /// other mode (liberation versus acquisition), and no running grant program of provinceOwner
    /// targets it. Selectable provinces show blue when already chosen in the current mode and green
    /// otherwise. They get a blue stripe when they lie in the receiver's core.
    /// </summary>
    private void DrawPlayerProvinces(GlobalPlayer provinceOwner, GlobalPlayer provinceReceiver, PeaceNegotiation currentNegotiations, PeaceNegotiation.PeacePropoposeCategory peaceCategory, bool asLiberation,  bool toTake = false)
    {
        for (int i = 0; i < mapProvinces.Count; i++)
        {
            if(mapProvinces[i].PlayerProv == null)
            {
                continue;
            }

            PlayerProvince provinceOnMap = mapProvinces[i].PlayerProv;
            bool selectable = currentNegotiations.CanProvinceBeSelectedInNegotiations(provinceOnMap, provinceOwner, provinceReceiver, asLiberation);

            if(selectable)
            {
                selectable = !currentNegotiations.IsProvinceSelectedInAnotherMode(provinceOnMap, asLiberation);
            }

            if(selectable)
            {
                selectable = !IsProvinceBeingGranted(provinceOwner, provinceOnMap);
            }

            if (!selectable)
            {
                mapProvinces[i].SetColors(cRed);
                mapProvinces[i].SetStripRenderer(false);
            }
            else
            {
                bool selected = false;

                if (asLiberation)
                {
                    selected = currentNegotiations.IsProvinceSelectedToLiberate(provinceOnMap, peaceCategory);

                }
                else
                {
                    selected = currentNegotiations.IsProvinceAccqured(provinceOnMap, peaceCategory);
                }

                if (selected)
                {
                    mapProvinces[i].SetColors(cBlue);
                }
                else
                {
                    mapProvinces[i].SetColors(cGreen);
                }

                mapProvinces[i].SetStripColors(cBlue);

                bool provInCore = provinceReceiver.Country.ProvinceInCountryCore(provinceOnMap.Prov.id);

                mapProvinces[i].SetStripRenderer(provInCore);
            }
        } 
    }

    /// <summary>
    /// Provinces go to the human player when proposing peace and to the opponent when surrendering.
    /// Nothing is drawn when GetContextInfo finds neither category.
    /// </summary>
    private void DrawContextColorProvinceSelect(bool asLiberation)
    {
        GlobalPlayer provinceOwner = null;
        GlobalPlayer opponent = null;
        PeaceNegotiation currentNegotiations = null;
        PeaceNegotiation.PeacePropoposeCategory peaceCategory = PeaceNegotiation.PeacePropoposeCategory.WhitePeace;

        bool negotiationsFound = GetContextInfo(out provinceOwner, out opponent, out currentNegotiations, out peaceCategory);

        if (negotiationsFound == true)
        {
            GlobalPlayer provinceReceiver = null;

            if(peaceCategory == PeaceNegotiation.PeacePropoposeCategory.ProposePeace)
            {
                provinceReceiver = GlobalManager.Instance.Player;
            }
            else
            {
                provinceReceiver = opponent;
            }

            DrawPlayerProvinces(provinceOwner, provinceReceiver, currentNegotiations, peaceCategory, asLiberation, peaceCategory == PeaceNegotiation.PeacePropoposeCategory.ProposePeace);
        }
    }

    /// <summary>
    /// Copies are checked through their parent province. Returns true when any province in the list
    /// has that parent among its land neighbours; entries with a null neighbour list are skipped.
    /// </summary>
    private bool CheckNeighborhood(ProvinceOnMap province, List<ProvinceOnMap> otherProvincesList)
    {
        ProvinceOnMap parent = province.ParentProvince != null ? province.ParentProvince : province;

        for (int oPr = 0; oPr < otherProvincesList.Count; oPr++)
        {
            if(otherProvincesList[oPr].LandNeigbors != null)
            {
                if (otherProvincesList[oPr].LandNeigbors.Contains(parent))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
