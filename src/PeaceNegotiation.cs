/*
 * Holds one side's peace offer in a war: a category (white peace, peace terms or surrender terms),
 * the chosen propositions and provinces, and running totals of needed war score, bad-boy points
 * and score points for both sides. The selection methods change things only while the state is
 * Idle, and they add or subtract each item's cost with a +1/-1 sign so that deselecting undoes
 * selecting. CheckPeacePropose moves the offer to WaitingForDecision, starts a cooldown, and
 * either asks an AI opponent to react or queues the offer for a human one. AcceptPeacePropose or
 * RefusePeacePropose then records the decision, applies the terms on acceptance, shows popups and
 * returns to Idle. The same fields are saved and loaded in one fixed order, both as keyed
 * SerializationInfo entries and as a plain BinaryWriter/BinaryReader stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Implements ISerializable, so the runtime formatter rebuilds it through the (SerializationInfo,
/// StreamingContext) constructor and saves it through GetObjectData. Neither path writes currWar,
/// attackerProposePeace, wasPausedPopup, firstTimeForHuman or releaseProvinceWindowWillShow, so a
/// loaded object has a null war and the default side until CurrWar is assigned.
/// </summary>
[Serializable]
public class PeaceNegotiation : ISerializable {

    #region Types

    /// <summary>
    /// Stored as its int value in both save formats, so reordering these members changes the
    /// meaning of existing saves. WhitePeace is the category that NewPropositionClear selects.
    /// </summary>
    public enum PeacePropoposeCategory {
        WhitePeace,
        ProposePeace,
        ProposeSurrender,
    }

    /// <summary>
    /// Cycle used by this class: Idle while terms are edited, WaitingForDecision after
    /// CheckPeacePropose, DecisionTaken inside Accept/Refuse, then back to Idle. It is saved as an
    /// int like the category.
    /// </summary>
    public enum ProposeState {
        Idle,
        WaitingForDecision,
        DecisionTaken,
    }

    #endregion

    #region Serialization

    /// <summary>
    /// Keys for the SerializationInfo format; each must be identical in GetObjectData and the
    /// deserializing constructor, because reading a key that was never written throws a
    /// SerializationException.
    /// </summary>
    const string CATEGORY = "CATEGORY";

    /// <summary>
    /// A _NR key holds a list's element count, and the matching {0} key is formatted with each
    /// index, e.g. PEACE_PROPOSE0, PEACE_PROPOSE1 for a two-element list.
    /// </summary>
    const string PEACE_PROPOSE_NR = "PEACE_PROPOSE_NR";
    const string PEACE_PROPOSE = "PEACE_PROPOSE{0}";

    const string SURRENDER_PROPOSE_NR = "SURRENDER_PROPOSE_NR";
    const string SURRENDER_PROPOSE = "SURRENDER_PROPOSE{0}";

    const string PROVINCE_TAKE_NR = "PROVINCE_TAKE_NR";
    const string PROVINCE_TAKE = "PROVINCE_TAKE{0}";

    const string PROVINCE_GIVE_NR = "PROVINCE_GIVE_NR";
    const string PROVINCE_GIVE = "PROVINCE_GIVE{0}";


    const string PROVINCE_LIB_PEACE_NR = "PROVINCE_LIB_PEACE_NR";
    const string PROVINCE_LIB_PEACE = "PROVINCE_LIB_PEACE{0}";

    const string PROVINCE_LIB_SURRENDER_NR = "PROVINCE_LIB_SURRENDER_NR";
    const string PROVINCE_LIB_SURRENDER = "PROVINCE_LIB_SURRENDER{0}";

    const string NEED_WAR_SCORE_TO_PEACE = "NEED_WAR_SCORE_TO_PEACE";

    const string BAD_BOY_PROPOSER = "BAD_BOY_PROPOSER";
    const string BAD_BOY_OPONENT = "BAD_BOY_OPONENT";

    const string BAD_BOY_PROVINCE_PROPOSER = "BAD_BOY_PROVINCE_PROPOSER";
    /// <summary>
    /// The stored key is the string value, not the constant's name, so renaming the constant is
    /// harmless but changing the string breaks existing saves.
    /// </summary>
    const string BAD_BOY_PROVINC_OPONENT = "BAD_BOY_PROVINCE_OPONENT";

    const string BAD_BOY_PROVINCE_LIBERATE_PROPOSER = "BAD_BOY_PROVINCE_LIBERATE_PROPOSER";
    const string BAD_BOY_PROVINC_LIBERATE_OPONENT = "BAD_BOY_PROVINCE_LIBERATE_OPONENT";

    const string PROV_TAKE_SCORE = "PROV_TAKE_SCORE";
    const string PROV_GIVE_SCORE = "PROV_GIVE_SCORE";
    const string LIB_TAKE_SCORE = "LIB_TAKE_SCORE";
    const string LIB__GIVE_SCORE = "LIB__GIVE_SCORE";

    const string DECISION_STATE = "DECISION_STATE";

    const string WAS_ACCEPT = "WAS_ACCEPT";
    const string NEW_PROPOSE_BLOCKED = "NEW_PROPOSE_BLOCKED";
    const string DAY_WHEN_BE_READY = "DAY_WHEN_BE_READY";

    const string SCORE_ADD_PROPOSER = "SCORE_ADD_PROPOSER";
    const string SCORE_ADD_OPONENT = "SCORE_ADD_OPONENT";
    const string SCORE_ADD_PROVINCE_PROPOSER = "SCORE_ADD_PROVINCE_PROPOSER";
    const string SCORE_ADD_PROVINCE_OPONENT = "SCORE_ADD_PROVINCE_OPONENT";

    #endregion

    #region Fields and Properties

    /// <summary>
    /// Propositions picked in ProposePeace mode and in ProposeSurrender mode. On acceptance the
    /// peace list is applied with the proposer as the first party, and the surrender list with the
    /// two parties swapped.
    /// </summary>
    List<ProposeOfPeace> peacePropositions = new List<ProposeOfPeace>();
    List<ProposeOfPeace> surrenderPropositions = new List<ProposeOfPeace>();

    /// <summary>
    /// Provinces picked for acquisition: provinceToTake is used in ProposePeace mode and
    /// provinceToGive in ProposeSurrender mode, as chosen by ToggleProvinceToAcquire.
    /// </summary>
    List<PlayerProvince> provinceToTake = new List<PlayerProvince>();
    List<PlayerProvince> provinceToGive = new List<PlayerProvince>();

    /// <summary>
    /// Provinces picked for liberation, again one list per mode, filled by
    /// ToggleProvinceToLiberate.
    /// </summary>
    List<PlayerProvince> provinceToLiberatePeace = new List<PlayerProvince>();
    List<PlayerProvince> provinceToLiberateSurrender = new List<PlayerProvince>();

    /// <summary>
    /// Sum of each selected proposition's NeededScore plus each selected province's priced score,
    /// across both modes; every toggle adds or subtracts its share.
    /// </summary>
    float neededWarScoreToPeace;

    /// <summary>
    /// Bad-boy totals from non-province propositions, built by AddProposition and SetPoints.
    /// </summary>
    int badBoyPointProposer;
    int badBoyPointOponent;

    /// <summary>
    /// Bad-boy totals from province selections, kept apart for acquisition (SetProvincePoints) and
    /// liberation (SetProvinceLiberationPoints).
    /// </summary>
    int badBoyProvincesAcquirePointProposer;
    int badBoyProvincesLiberationPointProposer;
    int badBoyProvincesAcquirePointOponent;
    int badBoyProvincesLiberationPointOponent;

    /// <summary>
    /// Score-point rewards; the first pair comes from plain propositions and the Provinces pair
    /// from province toggles, where the reward is added once per selected province.
    /// </summary>
    int scorePointsAddProposer;
    int scorePointsAddOponent;
    int scorePointsProvincesAddProposer;
    int scorePointsProvincesAddOponent;

    /// <summary>
    /// Priced province scores, summed per list: take and liberate-take in peace mode, give and
    /// liberate-give in surrender mode.
    /// </summary>
    float provincesTakeScore;
    float provincesGiveScore;
    float provincesLiberateTakeScore;
    float provincesLiberateGiveScore;

    War currWar;
    PeacePropoposeCategory peaceCategory;
    /// <summary>
    /// Chooses which war leader is the proposer; it stays true when the constructor's player is
    /// neither leader.
    /// </summary>
    bool attackerProposePeace = true;

    /// <summary>
    /// Gates every editing method: selections, category changes and clearing only happen while this
    /// is Idle.
    /// </summary>
    ProposeState decisionState;

    /// <summary>
    /// When true, CanMakePropose returns false whatever the date. Accept, Refuse and
    /// NewPropositionClear set it to false.
    /// </summary>
    bool newProposeBlocked;
    bool wasAcepted;
    /// <summary>
    /// Timer value from which a new offer may be made; CheckPeacePropose sets it to the current
    /// time plus a cooldown.
    /// </summary>
    int dayWhenBeReadyToProposed;
    /// <summary>
    /// Whether the timer was already paused when the human's negotiation window opened; Unpause and
    /// UnpauseReturn resume the timer only when it was not.
    /// </summary>
    bool wasPausedPopup;

    /// <summary>
    /// Makes only the human's first PeacePropose call on this object reset the terms; later calls
    /// reopen the window with the earlier picks kept.
    /// </summary>
    bool firstTimeForHuman = true;

    /// <summary>
    /// Set by ApplyPeacePorposition when an accepted peace list holds a ReleaseProvince
    /// proposition; Unpause then opens the liberated-country window instead of resuming the timer.
    /// </summary>
    bool releaseProvinceWindowWillShow;

    #endregion

    #region Constructor

    /// <summary>
    /// Leaves currWar null, so CurrWar has to be assigned before any member that reads the war
    /// leaders, such as PlayerPeaceProposer, is used.
    /// </summary>
    public PeaceNegotiation() {    }

    /// <summary>
    /// Picks the proposing side from the war's leaders, then NewPropositionClear puts the object
    /// into Idle with WhitePeace and zeroed totals.
    /// </summary>
    public PeaceNegotiation(War war, GlobalPlayer proposerPlayer) {
        currWar = war;
        if (proposerPlayer == currWar.AttackersLider) {
            attackerProposePeace = true;
        }
        else if (proposerPlayer == currWar.DefendersLider) {
            attackerProposePeace = false;
        }
        NewPropositionClear();
    }

    /// <summary>
    /// Reads the keys written by GetObjectData. The lists are filled through the properties, which
    /// return the field instances. Provinces are resolved by id through CountriesProvider and
    /// propositions by type through WarManager, and any entry that resolves to null is dropped, so
    /// a list can come back shorter than its saved count while the totals keep their saved values.
    /// Both managers on GlobalManager.Instance must be ready before this runs.
    /// </summary>
    public PeaceNegotiation(SerializationInfo info, StreamingContext context) {
        peaceCategory = (PeacePropoposeCategory) info.GetInt32(CATEGORY);

        LoadPropositionList(info, PeacePropositions, PEACE_PROPOSE_NR, PEACE_PROPOSE);
        LoadPropositionList(info, SurrenderPropositions, SURRENDER_PROPOSE_NR, SURRENDER_PROPOSE);

        LoadProvinceList(info, ProvinceToTake, PROVINCE_TAKE_NR, PROVINCE_TAKE);
        LoadProvinceList(info, ProvinceToGive, PROVINCE_GIVE_NR, PROVINCE_GIVE);

        LoadProvinceList(info, ProvinceToLiberatePeace, PROVINCE_LIB_PEACE_NR, PROVINCE_LIB_PEACE);
        LoadProvinceList(info, ProvinceToLiberateSurrender, PROVINCE_LIB_SURRENDER_NR, PROVINCE_LIB_SURRENDER);

        neededWarScoreToPeace = info.GetSingle(NEED_WAR_SCORE_TO_PEACE);

        badBoyPointProposer = info.GetInt32(BAD_BOY_PROPOSER);
        badBoyPointOponent = info.GetInt32(BAD_BOY_OPONENT);

        badBoyProvincesAcquirePointProposer = info.GetInt32(BAD_BOY_PROVINCE_PROPOSER);
        badBoyProvincesAcquirePointOponent = info.GetInt32(BAD_BOY_PROVINC_OPONENT);

        badBoyProvincesLiberationPointProposer = info.GetInt32(BAD_BOY_PROVINCE_LIBERATE_PROPOSER);
        badBoyProvincesLiberationPointOponent = info.GetInt32(BAD_BOY_PROVINC_LIBERATE_OPONENT);

        provincesTakeScore = info.GetSingle(PROV_TAKE_SCORE);
        provincesGiveScore = info.GetSingle(PROV_GIVE_SCORE);
        provincesLiberateTakeScore = info.GetSingle(LIB_TAKE_SCORE);
        provincesLiberateGiveScore = info.GetSingle(LIB__GIVE_SCORE);

        decisionState = (ProposeState) info.GetInt32(DECISION_STATE);

        wasAcepted = info.GetBoolean(WAS_ACCEPT);
        newProposeBlocked = info.GetBoolean(NEW_PROPOSE_BLOCKED);
        dayWhenBeReadyToProposed = info.GetInt32(DAY_WHEN_BE_READY);

        scorePointsAddProposer = info.GetInt32(SCORE_ADD_PROPOSER);
        scorePointsAddOponent = info.GetInt32(SCORE_ADD_OPONENT);
        scorePointsProvincesAddProposer = info.GetInt32(SCORE_ADD_PROVINCE_PROPOSER);
        scorePointsProvincesAddOponent = info.GetInt32(SCORE_ADD_PROVINCE_OPONENT);
    }
    #endregion

    #region Properties

    private WarManager CurrentWarManager {
        get {
            return GlobalManager.Instance.war;
        }
    }

    public War CurrWar {
        get { return currWar; }
        set { currWar = value; }
    }

    public PeacePropoposeCategory PeaceCategory {
        get { return peaceCategory; }
    }

    /// <summary>
    /// Returns the attackers' leader when attackerProposePeace is true, otherwise the defenders'
    /// leader; it dereferences currWar, so it throws while no war is set.
    /// </summary>
    public GlobalPlayer PlayerPeaceProposer {
        get {
            if (attackerProposePeace) {
                return currWar.AttackersLider;
            }
            else {
                return currWar.DefendersLider;
            }
        }
    }

    /// <summary>
    /// Always the leader on the other side from PlayerPeaceProposer.
    /// </summary>
    public GlobalPlayer PlayerOponentProposer {
        get {
            if (attackerProposePeace) {
                return currWar.DefendersLider;
            }
            else {
                return currWar.AttackersLider;
            }
        }
    }

    public int DayWhenBeReadyToProposed {
        get { return dayWhenBeReadyToProposed; }
        set { dayWhenBeReadyToProposed = value; }
    }

    /// <summary>
    /// Days left before a new offer, clamped at zero: ready day 120 at time 115 gives 5, and at
    /// time 130 gives 0 instead of -10.
    /// </summary>
    public int DayToBeReady {
        get { return Mathf.Max(0, DayWhenBeReadyToProposed - GlobalManager.Instance.timer.CurrTime); }
    }

    /// <summary>
    /// These properties hand out the live lists; adding to them directly bypasses the running
    /// totals kept by the toggle methods.
    /// </summary>
    public List<ProposeOfPeace> PeacePropositions {
        get { return peacePropositions; }
    }

    public List<ProposeOfPeace> SurrenderPropositions {
        get { return surrenderPropositions; }
    }

    public List<PlayerProvince> ProvinceToTake {
        get { return provinceToTake; }
    }

    public List<PlayerProvince> ProvinceToGive {
        get { return provinceToGive; }
    }

    public List<PlayerProvince> ProvinceToLiberatePeace {
        get { return provinceToLiberatePeace; }
    }

    public List<PlayerProvince> ProvinceToLiberateSurrender {
        get { return provinceToLiberateSurrender; }
    }

    public float NeededWarScoreToPeace {
        get { return neededWarScoreToPeace; }
    }

    public int BadBoyPointProposer {
        get { return badBoyPointProposer; }
    }

    public int BadBoyPointOponent {
        get { return badBoyPointOponent; }
    }

    public int BadBoyProvincesAcquirePointProposer {
        get { return badBoyProvincesAcquirePointProposer; }
    }

    public int BadBoyProvincesLiberationPointProposer {
        get { return badBoyProvincesLiberationPointProposer; }
    }

    public int BadBoyProvincesAcquirePointOponent {
        get { return badBoyProvincesAcquirePointOponent; }
    }

    public int BadBoyProvincesLiberationPointOponent {
        get { return badBoyProvincesLiberationPointOponent; }
    }

    public int ScorePointsAddProposer {
        get { return scorePointsAddProposer; }
    }

    public int ScorePointsAddOponent {
        get { return scorePointsAddOponent; }
    }

    public int ScorePointsProvincesAddProposer {
        get { return scorePointsProvincesAddProposer; }
    }

    public int ScorePointsProvincesAddOponent {
        get { return scorePointsProvincesAddOponent; }
    }

    public float ProvincesTakeScore {
        get { return provincesTakeScore; }
    }

    public float ProvincesGiveScore {
        get { return provincesGiveScore; }
    }

    public float ProvincesLiberateTakeScore {
        get { return provincesLiberateTakeScore; }
    }

    public float ProvincesLiberateGiveScore {
        get { return provincesLiberateGiveScore; }
    }

    public ProposeState DecisionState {
        get { return decisionState; }
        // Private setter, so the state changes only through this class's own methods.
        private set { decisionState = value; }
    }

    public bool WasAcepted {
        get { return wasAcepted; }
    }

    public bool NewProposeBlocked {
        get { return newProposeBlocked; }
    }

    /// <summary>
    /// True when the proposing side is the local human player; CheckPeacePropose uses it to pick
    /// the cooldown.
    /// </summary>
    public bool IsHumanPropoused {
        get { return PlayerPeaceProposer == GlobalManager.Instance.Player; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Comparing with trueHandle gives the same result as using CanPropouseByDate directly: allowed
    /// only when not blocked and the ready day has been reached.
    /// </summary>
    public bool CanMakePropose() {
        bool trueHandle = true;
        return !newProposeBlocked && CanPropouseByDate() == trueHandle;
    }

    /// <summary>
    /// Starts or reopens an offer. For the local human it resets the terms only on the first call
    /// and then opens the negotiation window; for any other proposer it resets the terms whenever
    /// it is idle and allowed.
    /// </summary>
    public void PeacePropose() {
        if (PlayerPeaceProposer == GlobalManager.Instance.Player) {
            // Resetting only once keeps the human's earlier selections when the window is reopened
            // later.
            if (decisionState == ProposeState.Idle && CanMakePropose() && firstTimeForHuman) {
                NewPropositionClear();
                DecisionStaqteToIdle();
                firstTimeForHuman = false;
            }
            // The window is not opened while the province menu is showing. The pause state is
            // captured just before showing it, so the later unpause callbacks restore what the
            // player had.
            if (!UnityUiRoot.Instance.PeaceNegotiationProvinceMenu.IsWindowVisible) {
                wasPausedPopup = GlobalManager.Instance.timer.IsPaused;
                UnityUiRoot.Instance.PeaceNegotiationWindow.ShowPeaceNegotiationWindow(this);
            }
        }
        else if (decisionState == ProposeState.Idle && CanMakePropose()) {
            // An AI proposer starts from a clean WhitePeace offer on each allowed idle call.
            NewPropositionClear();
            DecisionStaqteToIdle();
        }
    }

    /// <summary>
    /// Clears every selection and total, but only when Idle, so terms that are awaiting or being
    /// decided cannot be wiped. The category is left as it is.
    /// </summary>
    public void ClearPropositionData() {
        if (decisionState == ProposeState.Idle) {
            peacePropositions.Clear();
            surrenderPropositions.Clear();

            provinceToGive.Clear();
            provinceToTake.Clear();

            provinceToLiberatePeace.Clear();
            provinceToLiberateSurrender.Clear();

            neededWarScoreToPeace = 0;
            badBoyPointProposer = 0;
            badBoyPointOponent = 0;

            badBoyProvincesAcquirePointProposer = 0;
            badBoyProvincesLiberationPointProposer = 0;
            badBoyProvincesAcquirePointOponent = 0;
            badBoyProvincesLiberationPointOponent = 0;

            scorePointsAddProposer = 0;
            scorePointsAddOponent = 0;
            scorePointsProvincesAddProposer = 0;
            scorePointsProvincesAddOponent = 0;

            provincesTakeScore = 0f;
            provincesGiveScore = 0f;
            provincesLiberateTakeScore = 0f;
            provincesLiberateGiveScore = 0f;
        }
    }

    /// <summary>
    /// Ignored unless Idle. Switching category does not clear anything, because each mode keeps its
    /// own lists.
    /// </summary>
    public void SelectCategory(PeacePropoposeCategory category) {
        if (decisionState == ProposeState.Idle) {
            peaceCategory = category;
        }
    }

    /// <summary>
    /// Order matters: the state is set to Idle first, since SelectCategory and ClearPropositionData
    /// both do nothing in any other state.
    /// </summary>
    private void NewPropositionClear() {
        decisionState = ProposeState.Idle;

        newProposeBlocked = false;
        wasAcepted = false;

        SelectCategory(PeacePropoposeCategory.WhitePeace);

        ClearPropositionData();
    }

    /// <summary>
    /// Routes to the list for the given category; WhitePeace matches neither case, so nothing is
    /// added.
    /// </summary>
    public void AddProposition(ProposeOfPeace proposition, PeacePropoposeCategory peaceCategory) {
        switch (peaceCategory) {
            case PeacePropoposeCategory.ProposePeace: {
                AddProposition(proposition, peacePropositions, peaceCategory);
                break;
            }
            case PeacePropoposeCategory.ProposeSurrender: {
                AddProposition(proposition, surrenderPropositions, peaceCategory);
                break;
            }
        }
    }

    /// <summary>
    /// Adds only, skipping duplicates, non-Idle states and propositions that CanSelectProposition
    /// rejects. Whichever list is passed, costs are added with the peace-side mapping: the proposer
    /// gets the winner's bad-boy effect and the opponent the loser's. SetProposition is the method
    /// that can also remove.
    /// </summary>
    public void AddProposition(ProposeOfPeace proposition, List<ProposeOfPeace> propositionList, PeacePropoposeCategory peaceCategory) {
        if (decisionState == ProposeState.Idle &&
                !propositionList.Contains(proposition) &&
                CanSelectProposition(proposition, peaceCategory)) {

            propositionList.Add(proposition);

            neededWarScoreToPeace += proposition.NeededScore;
            scorePointsAddProposer += proposition.GetScorePointsReward(PlayerOponentProposer, false);
            scorePointsAddOponent += proposition.GetScorePointsReward(PlayerPeaceProposer, true);
            badBoyPointProposer += proposition.affectOnBadBoyWinner;
            badBoyPointOponent += proposition.affectOnBadBoyLoser;

        }
    }

    /// <summary>
    /// Toggles a plain proposition in or out of the list for the given mode and updates the totals
    /// through SetPoints. AccuireProvince and ReleaseProvince types are ignored here; the province
    /// toggles add and remove those.
    /// </summary>
    public void SetProposition(ProposeOfPeace prop, PeacePropoposeCategory peaceCategory) {
        if (decisionState != ProposeState.Idle) {
            return;
        }

        bool liberationProposition = (prop.type == ProposeOfPeace.ProposeType.AccuireProvince ||
                                    prop.type == ProposeOfPeace.ProposeType.ReleaseProvince);
        if (!liberationProposition) {
            // The same CanSelectProposition check gates removal, so a proposition whose condition
            // has since become false cannot be toggled off through this path.
            if (peaceCategory == PeacePropoposeCategory.ProposePeace && CanSelectProposition(prop, peaceCategory)) {
                if (!peacePropositions.Contains(prop)) {
                    peacePropositions.Add(prop);
                    SetPoints(prop, true, false);
                }
                else {
                    peacePropositions.Remove(prop);
                    SetPoints(prop, false, false);
                }
            }
            else if (peaceCategory == PeacePropoposeCategory.ProposeSurrender && CanSelectProposition(prop, peaceCategory)) {
                if (!surrenderPropositions.Contains(prop)) {
                    surrenderPropositions.Add(prop);
                    SetPoints(prop, true, true);
                }
                else {
                    surrenderPropositions.Remove(prop);
                    SetPoints(prop, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Applies a proposition's costs with a sign: a NeededScore of 10 adds 10 on select and
    /// subtracts 10 on deselect, returning the total to 0. In surrender mode the proposer takes the
    /// loser's bad-boy effect and the opponent the winner's, and the reward flags are swapped.
    /// </summary>
    private void SetPoints(ProposeOfPeace prop, bool addProposition, bool surrender) {
        if (prop.type == ProposeOfPeace.ProposeType.AccuireProvince ||
                    prop.type == ProposeOfPeace.ProposeType.ReleaseProvince) {
            return;
        }

        int toAdd = addProposition ? 1 : -1;

        neededWarScoreToPeace += prop.NeededScore * toAdd;
        if (!surrender) {
            scorePointsAddProposer += prop.GetScorePointsReward(PlayerOponentProposer, false) * toAdd;
            scorePointsAddOponent += prop.GetScorePointsReward(PlayerPeaceProposer, true) * toAdd;
            badBoyPointProposer += prop.affectOnBadBoyWinner * toAdd;
            badBoyPointOponent += prop.affectOnBadBoyLoser * toAdd;
        }
        else {
            scorePointsAddProposer += prop.GetScorePointsReward(PlayerOponentProposer, true) * toAdd;
            scorePointsAddOponent += prop.GetScorePointsReward(PlayerPeaceProposer, false) * toAdd;
            badBoyPointProposer += prop.affectOnBadBoyLoser * toAdd;
            badBoyPointOponent += prop.affectOnBadBoyWinner * toAdd;
        }
    }

    /// <summary>
    /// Tells whether a province is already used elsewhere. It first checks the other list of the
    /// current mode: asking as liberation looks at the acquire list, and otherwise the liberation
    /// list. It then checks both leaders' negotiations in their other wars, and finally whether the
    /// map is granting the province. In WhitePeace no list is chosen, so only the last checks
    /// apply.
    /// </summary>
    public bool IsProvinceSelectedInAnotherMode(PlayerProvince province, bool asLiberation) {
        bool peaceSelected = false;
        List<PlayerProvince> list = null;

        if (PeaceCategory == PeacePropoposeCategory.ProposePeace) {
            list = asLiberation ? provinceToTake : provinceToLiberatePeace;
        }
        else if (PeaceCategory == PeacePropoposeCategory.ProposeSurrender) {
            list = asLiberation ? provinceToGive : provinceToLiberateSurrender;
        }

        if (list != null) {
            peaceSelected = list.Contains(province);
        }

        if (!peaceSelected) {
            if (IsProvinceSelectedInAnotherWar(PlayerPeaceProposer, province)) {
                peaceSelected = true;
            }
            else if (IsProvinceSelectedInAnotherWar(PlayerOponentProposer, province)) {
                peaceSelected = true;
            }
            else if (GlobalManager.Instance.WorldData.MapContextView.IsProvinceBeingGranted(province)) {
                peaceSelected = true;
            }
        }
        return peaceSelected;
    }

    /// <summary>
    /// Checks all four province lists whatever the category; IsProvinceSelectedInAnotherWar calls
    /// this on the negotiations of other wars.
    /// </summary>
    public bool IsProvinceAlreadyOnList(PlayerProvince province) {
        bool isOnList = ProvinceToGive.Contains(province) ||
                        ProvinceToTake.Contains(province) ||
                        ProvinceToLiberatePeace.Contains(province) ||
                        ProvinceToLiberateSurrender.Contains(province);
        return isOnList;
    }

    /// <summary>
    /// Drops entries from the two surrender-side lists when the local player's country no longer
    /// contains the province or the map is granting it. Both loops run backwards, so removing an
    /// element does not shift the ones still to be visited.
    /// </summary>
    public void CheckAndCorrectProvincesLists() {
        GlobalPlayer thisPlayer = GlobalManager.Instance.Player;
        MapContextView mapContextView = GlobalManager.Instance.WorldData.MapContextView;
        for (int i = ProvinceToLiberateSurrender.Count - 1; i >= 0; i--) {
            if (!thisPlayer.Country.ProvinceInCountry(ProvinceToLiberateSurrender[i].Prov.id) ||
                mapContextView.IsProvinceBeingGranted(ProvinceToLiberateSurrender[i])) {

                provinceToLiberateSurrender.Remove(ProvinceToLiberateSurrender[i]);
            }
        }
        for (int i = ProvinceToGive.Count - 1; i >= 0; i--) {
            if (!thisPlayer.Country.ProvinceInCountry(ProvinceToGive[i].Prov.id) ||
                mapContextView.IsProvinceBeingGranted(ProvinceToGive[i])) {

                ProvinceToGive.Remove(ProvinceToGive[i]);
            }
        }
    }

    /// <summary>
    /// Adds or subtracts one liberated province: a priced score of 12.5 selected in peace mode
    /// raises both neededWarScoreToPeace and provincesLiberateTakeScore by 12.5, and a second
    /// toggle takes both back down. Rewards and bad-boy effects come from the proposition, once per
    /// province, and swap sides in surrender mode.
    /// </summary>
    private void SetProvinceLiberationPoints(ProposeOfPeace prop, PlayerProvince province, float provinceScore, bool addProvince, bool surrender) {
        int toAdd = addProvince ? 1 : -1;

        neededWarScoreToPeace += provinceScore * toAdd;
        if (!surrender) {
            provincesLiberateTakeScore += provinceScore * toAdd;
            badBoyProvincesLiberationPointProposer += prop.affectOnBadBoyWinner * toAdd;
            badBoyProvincesLiberationPointOponent += prop.affectOnBadBoyLoser * toAdd;
            scorePointsProvincesAddProposer += prop.GetScorePointsReward(PlayerOponentProposer, false) * toAdd;
            scorePointsProvincesAddOponent += prop.GetScorePointsReward(PlayerPeaceProposer, true) * toAdd;
        }
        else {
            provincesLiberateGiveScore += provinceScore * toAdd;
            badBoyProvincesLiberationPointProposer += prop.affectOnBadBoyLoser * toAdd;
            badBoyProvincesLiberationPointOponent += prop.affectOnBadBoyWinner * toAdd;
            scorePointsProvincesAddProposer += prop.GetScorePointsReward(PlayerOponentProposer, true) * toAdd;
            scorePointsProvincesAddOponent += prop.GetScorePointsReward(PlayerPeaceProposer, false) * toAdd;
        }
    }

    /// <summary>
    /// Toggles a province in the current mode's liberation list. The province is priced against the
    /// proposer in peace mode and against the opponent in surrender mode. Nothing happens outside
    /// Idle, while the province is being granted, or in WhitePeace, where no list is chosen.
    /// </summary>
    public void ToggleProvinceToLiberate(PlayerProvince currentProvince, ProposeOfPeace proposition) {
        if (decisionState != ProposeState.Idle ||
            GlobalManager.Instance.WorldData.MapContextView.IsProvinceBeingGranted(currentProvince)) {
            return;
        }

        WarManager war = GlobalManager.Instance.war;
        List<PlayerProvince> provinceToLiberateList = null;
        bool asPeace = PeaceCategory == PeacePropoposeCategory.ProposePeace;
        float score = 0f;
        List<ProposeOfPeace> propositions = null;

        if (PeaceCategory == PeacePropoposeCategory.ProposePeace) {
            provinceToLiberateList = provinceToLiberatePeace;
            score = war.ProvinceScorePricing.CalculateScore(currentProvince, PlayerPeaceProposer);
            propositions = peacePropositions;
        }
        else if (PeaceCategory == PeacePropoposeCategory.ProposeSurrender) {
            provinceToLiberateList = provinceToLiberateSurrender;
            score = war.ProvinceScorePricing.CalculateScore(currentProvince, PlayerOponentProposer);
            propositions = surrenderPropositions;
        }
        if (provinceToLiberateList != null && propositions != null) {
            if (provinceToLiberateList.Contains(currentProvince)) {
                provinceToLiberateList.Remove(currentProvince);
                if (asPeace) {
                    SetProvinceLiberationPoints(proposition, currentProvince, score, false, false);
                }
                else {
                    SetProvinceLiberationPoints(proposition, currentProvince, score, false, true);
                }

            }
            else {
                provinceToLiberateList.Add(currentProvince);
                if (asPeace) {
                    SetProvinceLiberationPoints(proposition, currentProvince, score, true, false);
                }
                else {
                    SetProvinceLiberationPoints(proposition, currentProvince, score, true, true);
                }
            }
            // Keeps the proposition list in step with the provinces: the first added province also
            // adds the proposition, and removing the last one removes it again.
            if (provinceToLiberateList.Count == 0 && propositions.Contains(proposition)) {
                propositions.Remove(proposition);
            }
            else if (!propositions.Contains(proposition)) {
                propositions.Add(proposition);
            }
        }
    }

    /// returns true, if province can be selected to takeProvinceList or liberateProvinceList
    public bool CanProvinceBeSelectedInNegotiations(PlayerProvince province, GlobalPlayer owner, GlobalPlayer other, bool asLiberation) {
        // A null owner or province gives false. The province must belong to owner. For
        // acquisition, owner must be able to give it and other must be able to take it, unless war
        // debug mode skips the taker check. For liberation, only the owner's ability to give is
        // checked.
        bool trueHandle = true;
        bool canTake = false;
        if (owner == null || province == null) {
            return false;
        }
        string provId = province.Prov.id;

        canTake = province.Owner == owner;

        if (canTake) {
            if (!asLiberation) {
                canTake = owner.CanGiveProvince(provId) && (other.CanTakeProvinces(provId,owner) || GlobalManager.Instance.war.debugWarMode == trueHandle);
            }
            else {
                canTake = owner.CanGiveProvince(provId);
            }
        }
        return canTake;
    }

    /// <summary>
    /// Returns false for WhitePeace, which has no liberation list.
    /// </summary>
    public bool IsProvinceSelectedToLiberate(PlayerProvince currentProvince, PeacePropoposeCategory peaceType) {
        bool isSelected = false;
        List<PlayerProvince> toLiberateList = null;
        if (peaceType == PeacePropoposeCategory.ProposePeace) {
            toLiberateList = provinceToLiberatePeace;
        }
        else if (peaceType == PeacePropoposeCategory.ProposeSurrender) {
            toLiberateList = provinceToLiberateSurrender;
        }

        if (toLiberateList != null) {
            isSelected = toLiberateList.Contains(currentProvince);
        }
        return isSelected;
    }

    /// <summary>
    /// Tells a UI button whether a proposition counts as chosen in the given mode; WhitePeace
    /// always gives false.
    /// </summary>
    public bool PropositionActive(ProposeOfPeace currentProposition, PeacePropoposeCategory category) {
        if (category == PeacePropoposeCategory.ProposePeace) {
            return IsButtonActive(currentProposition, provinceToTake, provinceToLiberatePeace, peacePropositions);
        }
        else if (category == PeacePropoposeCategory.ProposeSurrender) {
            return IsButtonActive(currentProposition, provinceToGive, provinceToLiberateSurrender, surrenderPropositions);
        }
        return false;
    }

    /// <summary>
    /// Looks at every other running war of player and asks that war for player's negotiation. If
    /// that negotiation lists the province in any of its four lists, it returns true. The current
    /// war is skipped so this negotiation's own lists do not count.
    /// </summary>
    private bool IsProvinceSelectedInAnotherWar(GlobalPlayer player, PlayerProvince province) {
        for (int i = 0; i < player.RunningWars.Count; i++) {
            if (player.RunningWars[i] != CurrWar) {
                PeaceNegotiation peaceNeg = player.RunningWars[i].GetPeaceNegotiationsBy(player);
                if (peaceNeg != null) {
                    if (peaceNeg.IsProvinceAlreadyOnList(province)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Province-type propositions count as active when their province list is non-empty, since they
    /// enter the proposition list only through the toggles. Other types count as active when they
    /// are on the proposition list.
    /// </summary>
    private bool IsButtonActive(ProposeOfPeace currentProposition, List<PlayerProvince> provincesToAcquire, List<PlayerProvince> provincesToLiberate, List<ProposeOfPeace> propositionsList) {
        if (currentProposition.type == ProposeOfPeace.ProposeType.AccuireProvince) {
            return provincesToAcquire.Count > 0;
        }
        else if (currentProposition.type == ProposeOfPeace.ProposeType.ReleaseProvince) {
            return provincesToLiberate.Count > 0;
        }
        else {
            return propositionsList.Contains(currentProposition);
        }
    }

    /// <summary>
    /// Like SetProvinceLiberationPoints, but the taking side's bad-boy cost comes from
    /// GetBadBoyForProvince (core or non-core) instead of the proposition's winner effect. The
    /// other side gets the loser effect. Peace mode updates provincesTakeScore and surrender mode
    /// updates provincesGiveScore.
    /// </summary>
    private void SetProvincePoints(ProposeOfPeace prop, PlayerProvince province, float provinceScore, bool addProvince, bool surrender) {
        int toAdd = addProvince ? 1 : -1;

        neededWarScoreToPeace += provinceScore * toAdd;
        if (!surrender) {
            provincesTakeScore += provinceScore * toAdd;
            badBoyProvincesAcquirePointProposer += GetBadBoyForProvince(PlayerPeaceProposer, province) * toAdd;
            badBoyProvincesAcquirePointOponent += prop.affectOnBadBoyLoser * toAdd;
            scorePointsProvincesAddProposer += prop.GetScorePointsReward(PlayerOponentProposer, false) * toAdd;
            scorePointsProvincesAddOponent += prop.GetScorePointsReward(PlayerPeaceProposer, true) * toAdd;
        }
        else {
            provincesGiveScore += provinceScore * toAdd;
            badBoyProvincesAcquirePointOponent += GetBadBoyForProvince(PlayerOponentProposer, province) * toAdd;
            badBoyProvincesAcquirePointProposer += prop.affectOnBadBoyLoser * toAdd;

            scorePointsProvincesAddProposer += prop.GetScorePointsReward(PlayerOponentProposer, true) * toAdd;
            scorePointsProvincesAddOponent += prop.GetScorePointsReward(PlayerPeaceProposer, false) * toAdd;
        }
    }

    /// <summary>
    /// Acquisition version of ToggleProvinceToLiberate, working on provinceToTake in peace mode and
    /// provinceToGive in surrender mode, with the same guards and the same syncing of the
    /// proposition list.
    /// </summary>
    public void ToggleProvinceToAcquire(PlayerProvince province, ProposeOfPeace proposition) {
        if (decisionState != ProposeState.Idle || GlobalManager.Instance.WorldData.MapContextView.IsProvinceBeingGranted(province)) {
            return;
        }
        WarManager war = GlobalManager.Instance.war;
        List<PlayerProvince> provinceToTakeList = null;
        bool asPeace = PeaceCategory == PeacePropoposeCategory.ProposePeace;
        float score = 0f;
        List<ProposeOfPeace> propositions = null;

        if (PeaceCategory == PeacePropoposeCategory.ProposePeace) {
            provinceToTakeList = provinceToTake;
            score = war.ProvinceScorePricing.CalculateScore(province, PlayerPeaceProposer);
            propositions = peacePropositions;
        }
        else if (PeaceCategory == PeacePropoposeCategory.ProposeSurrender) {
            provinceToTakeList = provinceToGive;
            score = war.ProvinceScorePricing.CalculateScore(province, PlayerOponentProposer);
            propositions = surrenderPropositions;
        }
        if (provinceToTakeList != null && propositions != null) {
            if (provinceToTakeList.Contains(province)) {
                provinceToTakeList.Remove(province);
                if (asPeace) {
                    SetProvincePoints(proposition, province, score, false, false);
                }
                else {
                    SetProvincePoints(proposition, province, score, false, true);
                }

            }
            else {
                provinceToTakeList.Add(province);
                if (asPeace) {
                    SetProvincePoints(proposition, province, score, true, false);
                }
                else {
                    SetProvincePoints(proposition, province, score, true, true);
                }
            }
            if (provinceToTakeList.Count == 0 && propositions.Contains(proposition)) {
                propositions.Remove(proposition);
            }
            else if (!propositions.Contains(proposition)) {
                propositions.Add(proposition);
            }
        }
    }

    /// <summary>
    /// Returns false for WhitePeace, which has no acquisition list.
    /// </summary>
    public bool IsProvinceAccqured(PlayerProvince currentProvince, PeacePropoposeCategory peaceType) {
        bool isAccqured = false;
        List<PlayerProvince> toTakeList = null;
        if (peaceType == PeacePropoposeCategory.ProposePeace) {
            toTakeList = provinceToTake;
        }
        else if (peaceType == PeacePropoposeCategory.ProposeSurrender) {
            toTakeList = provinceToGive;
        }

        if (toTakeList != null) {
            isAccqured = toTakeList.Contains(currentProvince);
        }
        return isAccqured;
    }

    /// <summary>
    /// Scales a side's war state by a curve evaluated at the other side's GDP, then rounds. For
    /// example, a state of 40 and a curve value of 0.5 give 20. When the other side is null or
    /// NoneExist, the unscaled war state is returned. Proposer and receiver use separate curves.
    /// </summary>
    public int GetPlayerScoreAferWhitePeace(bool toProposer) {
        WarManager war = GlobalManager.Instance.war;
        int score = 0;
        float toMutlipy = 0f;
        AnimationCurve curve;
        GlobalPlayer other;
        if (toProposer) {
            score = CurrWar.GetWarState(PlayerPeaceProposer);
            curve = war.WhitePeaceScoreToGdpProposer;
            other = PlayerOponentProposer;
        }
        else {
            score = CurrWar.GetWarState(PlayerOponentProposer);
            curve = war.WhitePeaceScoreToGdpReceiver;
            other = PlayerPeaceProposer;
        }
        if (other != null && !other.NoneExist) {
            int gdp = other.Economy.GDP.ParameterValue;
            toMutlipy = curve.Evaluate(gdp);
            score = Mathf.RoundToInt((score * toMutlipy));
        }
        return score;
    }

    /// <summary>
    /// Submits the offer, only from Idle. The state turns to WaitingForDecision before the window
    /// check and the AI call, because both act only in that state. The ready day is counted from
    /// now: time 100 with a cooldown of 30 allows the next offer at 130.
    /// </summary>
    public void CheckPeacePropose() {
        if (DecisionState == ProposeState.Idle) {
            DecisionState = ProposeState.WaitingForDecision;
            Timer timer = GlobalManager.Instance.timer;
            dayWhenBeReadyToProposed = timer.GetCurentTime();
            WarManager war = GlobalManager.Instance.war;
            if (IsHumanPropoused) {
                dayWhenBeReadyToProposed += war.cooldownAfterHummanPeacePropose;
            }
            else {
                dayWhenBeReadyToProposed += war.cooldownAfterAIPeacePropose;
            }
            CheckWindowsToShow();
            CheckAiPlayerOponenetReaction();
        }
    }

    /// <summary>
    /// Only for a non-human opponent that has an AI controller. That controller's peace-negotiation
    /// handler is asked to act at once through HandleInstantAction.
    /// </summary>
    public void CheckAiPlayerOponenetReaction() {
        if (DecisionState == ProposeState.WaitingForDecision
            && PlayerOponentProposer != null
            && !PlayerOponentProposer.IsHumanPlayer
            && PlayerOponentProposer.AIController != null
            ) {

            ActionHandler actionHandler = PlayerOponentProposer.AIController.GetHandler(ActionHandler.Type.PeaceNegotiationsHandler);
            if (actionHandler != null && actionHandler is PeaceNegotiationsHandler) {

                PeaceNegotiationsHandler peaceNegotaitionHandler = ((PeaceNegotiationsHandler)actionHandler);
                peaceNegotaitionHandler.HandleInstantAction();
            }
        }
    }

    /// <summary>
    /// Same lookup for a non-human proposer, so an AI side can build its offer on demand.
    /// </summary>
    public void CheckAiPlayerProposition() {
        if (PlayerPeaceProposer != null && !PlayerPeaceProposer.IsHumanPlayer) {
            ActionHandler actionHandler = PlayerPeaceProposer.AIController.GetHandler(ActionHandler.Type.PeaceNegotiationsHandler);
            if (actionHandler != null && actionHandler is PeaceNegotiationsHandler) {

                PeaceNegotiationsHandler peaceNegotaitionHandler = ((PeaceNegotiationsHandler)actionHandler);
                peaceNegotaitionHandler.HandleInstantAction();
            }
        }
    }

    /// <summary>
    /// Only an Idle offer is reset; once it is waiting for a decision this call does nothing.
    /// </summary>
    public void CancelPeacePropose() {
        if (DecisionState == ProposeState.Idle) {
            NewPropositionClear();
        }
    }

    /// <summary>
    /// Order matters: the state becomes DecisionTaken before CheckWindowsToShow so a human proposer
    /// gets the result popup, and the terms are applied while the theatre still holds the war
    /// score (white peace reads it), then the theatre ends and the war is closed and removed.
    /// </summary>
    public void AcceptPeacePropose() {
        wasAcepted = true;
        DecisionState = ProposeState.DecisionTaken;

        newProposeBlocked = false;

        CheckWindowsToShow();

        bool liberationOccur = ApplyPeacePorposition();
        currWar.EndTheatre();

        currWar.WarEnd(false, true);
        GlobalManager.Instance.war.EndWar(CurrWar);

        // Back to Idle so editing works again; the selections and totals stay until the next
        // NewPropositionClear.
        DecisionStaqteToIdle();
    }

    /// <summary>
    /// Records a refusal, shows the result popup to a human proposer and returns to Idle. Terms are
    /// kept, and the cooldown set by CheckPeacePropose still applies.
    /// </summary>
    public void RefusePeacePropose() {
        wasAcepted = false;
        DecisionState = ProposeState.DecisionTaken;

        newProposeBlocked = false;

        CheckWindowsToShow();

        DecisionStaqteToIdle();
    }

    /// <summary>
    /// Inclusive comparison, so an offer is allowed on the ready day itself.
    /// </summary>
    public bool CanPropouseByDate() {
        Timer timer = GlobalManager.Instance.timer;
        return timer.GetCurentTime() >= dayWhenBeReadyToProposed;
    }

    /// <summary>
    /// In peace mode the opponent is checked, and in surrender mode the proposer. WhitePeace always
    /// allows. Only the nuclear-project and stock-exchange types have conditions: the checked
    /// player's nuclear potential must be active, or its stock exchange open.
    /// </summary>
    public bool CanSelectProposition(ProposeOfPeace proposition, PeacePropoposeCategory category) {
        GlobalPlayer checkPlayer = null;
        if (category == PeacePropoposeCategory.ProposePeace) {
            checkPlayer = PlayerOponentProposer;
        }
        else if (category == PeacePropoposeCategory.ProposeSurrender) {
            checkPlayer = PlayerPeaceProposer;
        }
        else {
            return true;
        }

        if (proposition.type == ProposeOfPeace.ProposeType.DisableNuclearPotentialProjects) {
            if (!checkPlayer.NuclearPotential.IsNuclearPotentialActive) {
                return false;
            }
        }
        else if (proposition.type == ProposeOfPeace.ProposeType.DisableStockExchangeProjects) {
            if (!checkPlayer.Economy.StockExchange.IsStockExchangeOpen) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// If the human is the opponent and the offer is waiting, the offer is queued with the war's
    /// peace handler. If the human is the proposer and a decision is taken, the result popup is
    /// shown. When both sides are AI, nothing is shown.
    /// </summary>
    private void CheckWindowsToShow() {
        if (PlayerOponentProposer == GlobalManager.Instance.Player) {
            if (DecisionState == ProposeState.WaitingForDecision) {
                GlobalManager.Instance.war.peaceHandler.PushPeaceProposition(this);
            }
        }
        else if (PlayerPeaceProposer == GlobalManager.Instance.Player && DecisionState == ProposeState.DecisionTaken) {
            ShowAIPlayerPopupDecisonResult();
        }
    }

    /// <summary>
    /// An accepted offer plays the success sound and closes through Unpause. A refused one plays
    /// the fail sound and closes through UnpauseReturn, which can reopen the theatre window. When
    /// the proposer is not the local player, it only resets the state to Idle.
    /// </summary>
    private void ShowAIPlayerPopupDecisonResult() {
        if (PlayerPeaceProposer == GlobalManager.Instance.Player) {
            UiPopup popup = UnityUiRoot.Instance.PopupWindow;
            string warTitle = LanguageManager.Instance.GetValue("WAR");
            if (WasAcepted) {
                popup.SetupOpenSound(GlobalManager.Instance.SoundManager.OfferSuccessSound);
                popup.ShowOkPopup(Unpause, warTitle, LanguageManager.Instance.GetValue("PROPOSE_ACCEPTED"), UiPopupSetupManager.PopupType.peaceAccept);
            }
            else {
                popup.SetupOpenSound(GlobalManager.Instance.SoundManager.OfferFailSound);
                popup.ShowOkPopup(UnpauseReturn, warTitle, LanguageManager.Instance.GetValue("PROPOSE_REFUSED"), UiPopupSetupManager.PopupType.peaceRefuse);
            }
        }
        else {
            DecisionState = ProposeState.Idle;
        }
    }

    /// <summary>
    /// Resumes the timer only if it was running before the window opened and no release window is
    /// pending. When a release window is pending, it is opened and the timer stays paused.
    /// </summary>
    private void Unpause() {
        if (!wasPausedPopup && !releaseProvinceWindowWillShow) {
            GlobalManager.Instance.timer.Unpause();
        }
        else if (releaseProvinceWindowWillShow) {
            UnityUiRoot.Instance.CreateLiberatedCountryWindow.Show();
        }
    }

    /// <summary>
    /// After a refusal the war goes on, so the theatre window is reopened when neither side has won
    /// yet.
    /// </summary>
    private void UnpauseReturn() {
        if (!wasPausedPopup) {
            GlobalManager.Instance.timer.Unpause();
        }
        if (CurrWar != null && CurrWar.Theatre != null &&
            !CurrWar.Theatre.WinByLeftPlayer && !CurrWar.Theatre.WinByRightPlayer) {
            UnityUiRoot.Instance.RunningTheatreWindow.Show(CurrWar.Theatre);
        }
    }

    private void DecisionStaqteToIdle() {
        DecisionState = ProposeState.Idle;
    }

    /// <summary>
    /// Uses war.badBoyForAcquireProvinceNotInCore when the province is outside player's core,
    /// otherwise war.badBoysFromAccqureProvince.
    /// </summary>
    private int GetBadBoyForProvince(GlobalPlayer player, PlayerProvince provinceToTake) {
        int score = 0;
        WarManager war = GlobalManager.Instance.war;
        if (!player.Country.ProvinceInCountryCore(provinceToTake.Prov.id)) {
            score = war.badBoyForAcquireProvinceNotInCore;
        }
        else {
            score = war.badBoysFromAccqureProvince;
        }
        return score;
    }

    /// <summary>
    /// Applies accepted terms between block leaders when either side is in a block. White peace
    /// only adds score points to each side. Otherwise the peace propositions are applied from
    /// proposer to receiver and the proposer's bad-boy and score totals are added; then the
    /// surrender propositions are applied with the roles swapped and the receiver's totals are
    /// added. It returns the result of the last Affect call, or true when both lists are empty.
    /// </summary>
    private bool ApplyPeacePorposition() {
        bool handleTrue = true;
        GlobalPlayer proposer = PlayerPeaceProposer.MemberOfBlock == null ? PlayerPeaceProposer : PlayerPeaceProposer.MemberOfBlock.Leader;
        GlobalPlayer receiver = PlayerOponentProposer.MemberOfBlock == null ? PlayerOponentProposer : PlayerOponentProposer.MemberOfBlock.Leader;
        releaseProvinceWindowWillShow = false;
        if (PeaceCategory == PeacePropoposeCategory.WhitePeace) {
            proposer.AddScorePoints(GetPlayerScoreAferWhitePeace(true));
            receiver.AddScorePoints(GetPlayerScoreAferWhitePeace(false));
        }
        else {
            for (int i = 0; i < peacePropositions.Count; i++) {
                // Any acquisition, or a release while a war is set, removes the war's embargo
                // before the proposition takes effect.
                if (peacePropositions[i].type == ProposeOfPeace.ProposeType.AccuireProvince ||
                    (peacePropositions[i].type == ProposeOfPeace.ProposeType.ReleaseProvince && CurrWar != null)) {
                    CurrWar.RemoveEmbargo();
                    if (!releaseProvinceWindowWillShow && peacePropositions[i].type == ProposeOfPeace.ProposeType.ReleaseProvince) {
                        releaseProvinceWindowWillShow = true;
                    }
                }
                handleTrue = peacePropositions[i].Affect(peacePropositions[i].type, proposer, receiver, provinceToTake, provinceToLiberatePeace);
            }
            // These sums include everything accumulated in both modes, since each total field is
            // shared by peace and surrender selections.
            proposer.BadBoy.ParameterValue += BadBoyPointProposer + BadBoyProvincesAcquirePointProposer + BadBoyProvincesLiberationPointProposer;
            proposer.ScorePoints.ParameterValue += ScorePointsAddProposer + ScorePointsProvincesAddProposer;
            for (int i = 0; i < surrenderPropositions.Count; i++) {
                handleTrue = surrenderPropositions[i].Affect(surrenderPropositions[i].type, receiver, proposer,provinceToGive, provinceToLiberateSurrender);
            }
            receiver.BadBoy.ParameterValue += BadBoyPointOponent + BadBoyProvincesAcquirePointOponent + BadBoyProvincesLiberationPointOponent;
            receiver.ScorePoints.ParameterValue += ScorePointsAddOponent + ScorePointsProvincesAddOponent;
        }
        return handleTrue;
    }

    /// <summary>
    /// Reads the count, then one province id per formatted key; ids that CountriesProvider cannot
    /// resolve are skipped.
    /// </summary>
    private void LoadProvinceList(SerializationInfo info, List<PlayerProvince> list, string nrTag, string elmTag) {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        int nr = info.GetInt32(nrTag);
        for (int i = 0; i < nr; i++) {
            PlayerProvince pp = countriesProvider.GetPlayerProvinceById(info.GetString(string.Format(elmTag, i.ToString())));
            if (pp != null) {
                list.Add(pp);
            }
        }
    }

    /// <summary>
    /// Binary variant with no keys: a count followed by that many id strings, in the layout
    /// SaveProvinceList writes.
    /// </summary>
    private void LoadProvinceList(BinaryReader reader, List<PlayerProvince> list) {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        int nr = reader.ReadInt32();
        for (int i = 0; i < nr; i++) {
            PlayerProvince pp = countriesProvider.GetPlayerProvinceById(reader.ReadString());
            if (pp != null) {
                list.Add(pp);
            }
        }
    }

    /// <summary>
    /// Propositions are stored as their type and rebuilt through WarManager.GetPropositionOfPeace;
    /// types that give null are skipped.
    /// </summary>
    private void LoadPropositionList(SerializationInfo info, List<ProposeOfPeace> list, string nrTag, string elmTag) {
        WarManager war = GlobalManager.Instance.war;
        int nr = info.GetInt32(nrTag);
        for (int i = 0; i < nr; i++) {
            ProposeOfPeace pp = war.GetPropositionOfPeace((ProposeOfPeace.ProposeType) info.GetInt32(string.Format(elmTag, i.ToString())));
            if (pp != null) {
                list.Add(pp);
            }
        }
    }

    private void LoadPropositionList(BinaryReader reader, List<ProposeOfPeace> list) {
        WarManager war = GlobalManager.Instance.war;
        int nr = reader.ReadInt32();
        for (int i = 0; i < nr; i++) {
            ProposeOfPeace pp = war.GetPropositionOfPeace((ProposeOfPeace.ProposeType)reader.ReadInt32());
            if (pp != null) {
                list.Add(pp);
            }
        }
    }

    /// <summary>
    /// Must read fields in exactly the order SaveObject writes them. The binary stream carries no
    /// keys, so one misplaced read shifts every later value.
    /// </summary>
    internal void LoadObject(BinaryReader reader) {
        peaceCategory = (PeacePropoposeCategory)reader.ReadInt32();

        LoadPropositionList(reader, PeacePropositions);
        LoadPropositionList(reader, SurrenderPropositions);

        LoadProvinceList(reader, ProvinceToTake);
        LoadProvinceList(reader, ProvinceToGive);

        LoadProvinceList(reader, ProvinceToLiberatePeace);
        LoadProvinceList(reader, ProvinceToLiberateSurrender);

        neededWarScoreToPeace = reader.ReadSingle();

        badBoyPointProposer = reader.ReadInt32();
        badBoyPointOponent = reader.ReadInt32();

        badBoyProvincesAcquirePointProposer = reader.ReadInt32();
        badBoyProvincesAcquirePointOponent = reader.ReadInt32();

        badBoyProvincesLiberationPointProposer = reader.ReadInt32();
        badBoyProvincesLiberationPointOponent = reader.ReadInt32();

        provincesTakeScore = reader.ReadSingle();
        provincesGiveScore = reader.ReadSingle();
        provincesLiberateTakeScore = reader.ReadSingle();
        provincesLiberateGiveScore = reader.ReadSingle();

        decisionState = (ProposeState)reader.ReadInt32();

        wasAcepted = reader.ReadBoolean();
        newProposeBlocked = reader.ReadBoolean();
        dayWhenBeReadyToProposed = reader.ReadInt32();

        scorePointsAddProposer = reader.ReadInt32();
        scorePointsAddOponent = reader.ReadInt32();
        scorePointsProvincesAddProposer = reader.ReadInt32();
        scorePointsProvincesAddOponent = reader.ReadInt32();
    }

    /// <summary>
    /// Writes each list as a count plus indexed entries: province ids for provinces, types for
    /// propositions. Scalars go under their own keys.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
        info.AddValue(CATEGORY, (int)peaceCategory);

        SavePropositionList(info, PeacePropositions, PEACE_PROPOSE_NR, PEACE_PROPOSE);
        SavePropositionList(info, SurrenderPropositions, SURRENDER_PROPOSE_NR, SURRENDER_PROPOSE);

        SaveProvinceList(info, ProvinceToTake, PROVINCE_TAKE_NR, PROVINCE_TAKE);
        SaveProvinceList(info, ProvinceToGive, PROVINCE_GIVE_NR, PROVINCE_GIVE);

        SaveProvinceList(info, ProvinceToLiberatePeace, PROVINCE_LIB_PEACE_NR, PROVINCE_LIB_PEACE);
        SaveProvinceList(info, ProvinceToLiberateSurrender, PROVINCE_LIB_SURRENDER_NR, PROVINCE_LIB_SURRENDER);

        info.AddValue(NEED_WAR_SCORE_TO_PEACE, neededWarScoreToPeace);

        info.AddValue(BAD_BOY_PROPOSER, badBoyPointProposer);
        info.AddValue(BAD_BOY_OPONENT, badBoyPointOponent);

        info.AddValue(BAD_BOY_PROVINCE_PROPOSER, badBoyProvincesAcquirePointProposer);
        info.AddValue(BAD_BOY_PROVINC_OPONENT, badBoyProvincesAcquirePointOponent);

        info.AddValue(BAD_BOY_PROVINCE_LIBERATE_PROPOSER, badBoyProvincesLiberationPointProposer);
        info.AddValue(BAD_BOY_PROVINC_LIBERATE_OPONENT, badBoyProvincesLiberationPointOponent);

        info.AddValue(PROV_TAKE_SCORE, provincesTakeScore);
        info.AddValue(PROV_GIVE_SCORE, provincesGiveScore);
        info.AddValue(LIB_TAKE_SCORE, provincesLiberateTakeScore);
        info.AddValue(LIB__GIVE_SCORE, provincesLiberateGiveScore);

        info.AddValue(DECISION_STATE, (int)decisionState);

        info.AddValue(WAS_ACCEPT, wasAcepted);
        info.AddValue(NEW_PROPOSE_BLOCKED, newProposeBlocked);
        info.AddValue(DAY_WHEN_BE_READY, dayWhenBeReadyToProposed);

        info.AddValue(SCORE_ADD_PROPOSER, scorePointsAddProposer);
        info.AddValue(SCORE_ADD_OPONENT, scorePointsAddOponent);
        info.AddValue(SCORE_ADD_PROVINCE_PROPOSER, scorePointsProvincesAddProposer);
        info.AddValue(SCORE_ADD_PROVINCE_OPONENT, scorePointsProvincesAddOponent);
    }

    /// <summary>
    /// Mirror of LoadObject; any field added here has to be read at the same position there.
    /// </summary>
    internal void SaveObject(BinaryWriter writer) {
        writer.Write((int)peaceCategory);

        SavePropositionList(writer, PeacePropositions);
        SavePropositionList(writer, SurrenderPropositions);

        SaveProvinceList(writer, ProvinceToTake);
        SaveProvinceList(writer, ProvinceToGive);

        SaveProvinceList(writer, ProvinceToLiberatePeace);
        SaveProvinceList(writer, ProvinceToLiberateSurrender);

        writer.Write(neededWarScoreToPeace);

        writer.Write(badBoyPointProposer);
        writer.Write(badBoyPointOponent);

        writer.Write(badBoyProvincesAcquirePointProposer);
        writer.Write(badBoyProvincesAcquirePointOponent);

        writer.Write(badBoyProvincesLiberationPointProposer);
        writer.Write(badBoyProvincesLiberationPointOponent);

        writer.Write(provincesTakeScore);
        writer.Write(provincesGiveScore);
        writer.Write(provincesLiberateTakeScore);
        writer.Write(provincesLiberateGiveScore);

        writer.Write((int)decisionState);

        writer.Write(wasAcepted);
        writer.Write(newProposeBlocked);
        writer.Write(dayWhenBeReadyToProposed);

        writer.Write(scorePointsAddProposer);
        writer.Write(scorePointsAddOponent);
        writer.Write(scorePointsProvincesAddProposer);
        writer.Write(scorePointsProvincesAddOponent);
    }

    /// <summary>
    /// Count first, then each province id, so the reader knows how many strings follow.
    /// </summary>
    private void SaveProvinceList(BinaryWriter writer, List<PlayerProvince> list) {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++) {
            writer.Write(list[i].Prov.id);
        }
    }

    /// <summary>
    /// Writes each proposition as its type's int, which is what LoadPropositionList casts back.
    /// </summary>
    private void SavePropositionList(BinaryWriter writer, List<ProposeOfPeace> list) {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++) {
            writer.Write((int)list[i].type);
        }
    }

    private void SaveProvinceList(SerializationInfo info, List<PlayerProvince> list, string nrTag, string elmTag) {
        info.AddValue(nrTag, list.Count);
        for (int i = 0; i < list.Count; i++) {
            info.AddValue(string.Format(elmTag, i.ToString()), list[i].Prov.id);
        }
    }

    /// <summary>
    /// Stores the type under each indexed key; the deserializing constructor reads that key back
    /// with GetInt32.
    /// </summary>
    private void SavePropositionList(SerializationInfo info, List<ProposeOfPeace> list, string nrTag, string elmTag) {
        info.AddValue(nrTag, list.Count);
        for (int i = 0; i < list.Count; i++) {
            info.AddValue(string.Format(elmTag, i.ToString()), list[i].type);
        }
    }
    #endregion
}
