/*
 * Keeps the alliances ("blocks") between GlobalPlayer countries and the block integrators of the
 * local player. Blocks come from scenario templates, player-driven operations or saved data.
 * Creating, joining and leaving a block also adjusts block relations and spy relations in
 * RelationManager, moves or ends wars through WarManager, and raises OnBlockChanged. UI-facing
 * calls go through GetBlockOperationFromPlayers to pick an operation, then ShowBlockWindow to fill
 * a BlockOperationData, then DoBlockOperation to charge costs and dispatch. Tick, registered with
 * the game timer in Start, advances the integrators listed in activeIntegrators. Saving uses two
 * formats: ID lists through SaveState/LoadState, and BlockManagerData, which LoadValues applies.
 */
using Assets.Code.ScriptableObjects;
using Assets.GameScripts;
using ProjectUV;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

public class BlockManager : MonoBehaviour, iSaver, ITick
{
    /// <summary>
    /// Timer loop that Start registers this component in, so Tick runs on that loop's schedule; the
    /// default is DailyUpdate.
    /// </summary>
    public static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;

    /// <summary>
    /// Every live block. Unity does not serialize it; SaveState, SaveObject and GetManagerSaveState
    /// write it, and LoadState or LoadValues rebuild it.
    /// </summary>
    [NonSerialized] public List<Block> blocks = new List<Block>();
    /// <summary>
    /// All integrators the local player's block can use. LoadValues matches saved entries to these
    /// by id and copies the saved state into them rather than replacing them.
    /// </summary>
    [HideInInspector] public List<BlockIntergrator> integrators = new List<BlockIntergrator>();
    /// <summary>
    /// Integrators that Tick must watch: those started by SwitchBlockIntegrator, put on cooldown by
    /// ManageIntegratorsList, or restored by LoadValues. Tick drops an entry when its reactivation
    /// day arrives.
    /// </summary>
    private List<BlockIntergrator> activeIntegrators = new List<BlockIntergrator>();
    /// <summary>
    /// A single instance reused by ShowBlockWindow; each call overwrites its fields before handing
    /// it to the window.
    /// </summary>
    private BlockOperationData blockData = new BlockOperationData();

    public Sprite blockIcon;
    /// <summary>
    /// Divisor applied to the current day in Tick; with 31, days 0, 31 and 62 give remainder zero.
    /// A value of zero makes the integer modulo throw.
    /// </summary>
    public int recalculateIntegratorBonusInterval = 31;

    /// <summary>
    /// Relation a candidate needs when no block is involved yet; once a block exists, that block's
    /// MinimumNeededRelation is used instead.
    /// </summary>
    public float jointToNeededRelation;
    /// <summary>
    /// Evaluated at (relation - block minimum) / 100 by ChanceToLeaveBlock, and the result is
    /// clamped to 0..1.
    /// </summary>
    public AnimationCurve chanceToLeaveBlock;
    /// <summary>
    /// Multiplier on the future member's TotalPowerLimit in GetArmySizeNeededToJoin;
    /// ShowBlockWindow also reports it as the required military ratio.
    /// </summary>
    public float leaderMilitaryComparsion;
    /// <summary>
    /// Multiplier on each current non-leader member's TotalPowerLimit when GetArmySizeNeededToJoin
    /// sums the army a leader must own.
    /// </summary>
    public float militaryRequirementModifier;

    /// <summary>
    /// Money and action points that DoBlockOperation subtracts for CreateNew, JoinTo and InviteTo;
    /// PlayerHaveResourceExpandBlock compares only the action points against creationAPtCost.
    /// </summary>
    public int creationMonyCost;
    public int creationAPtCost;
    /// <summary>
    /// Fraction of the candidate's GDP shown as money upkeep: 0.02 with GDP 5000 gives (int)100.
    /// </summary>
    public float maintenceMoneyPercentGPD;
    public int maintenceAPtCost;

    public int itegratorInplementationDuration;
    /// <summary>
    /// Days that ManageIntegratorsList adds to the current day to set the reactivation day of the
    /// integrators it puts on cooldown.
    /// </summary>
    public int cooldownAfterIntegratorEnd;
    public int cooldownAfterBlockJoiningNewCountry;

    /// <summary>
    /// Days added to the current day when a creation or invitation is refused or declined; the
    /// result is stored in the leader's DayWhenJoiningToBlockWillBeAvailable.
    /// </summary>
    [SerializeField] private int cooldownAfterInvitationFailure;
    public float scorePointsMultiplierForBlockProvinces = 0.5f;
    public float bonusResourcesForBlockLeader = 0.01f;
    /// <summary>
    /// Per-GDP action point upkeep shown by ShowBlockWindow: GDP 50000 times 0.0001 rounds to 5.
    /// </summary>
    [SerializeField]
    private float actionPointsToGDPPerMemberCost = 0.0001f;

    /// <summary>
    /// Score curve evaluated at the initiator's GDP divided by the candidate's GDP in
    /// GetSuccessProbability.
    /// </summary>
    [Header("Pkt za stosunek gdp nowego członka do lidera")]
    public AnimationCurve addToBlockSuccessProbability;
    /// <summary>
    /// Score curve evaluated at the distance from the initiator's capital to the candidate.
    /// </summary>
    [Header("Pkt za odległość od nowego członka do lidera")]
    public AnimationCurve addToBlockDistanceProbability;
    /// <summary>
    /// Score curve evaluated at the number of players in the initiator's block.
    /// </summary>
    [Header("Pkt ilość członków w bloku")]
    public AnimationCurve addToBlockMembersCountProbability;
    /// <summary>
    /// Flat score added once when the candidate's country has any civilization of the initiator's
    /// current cultures; several matches do not stack.
    /// </summary>
    [Header("Pkt za taką samą cywilizcje")]
    public float sameCivilizaitonAdditionalProbability;
    /// <summary>
    /// Score curve evaluated at the candidate's progress in each war whose theatre has started; the
    /// results are summed.
    /// </summary>
    [Header("Pkt postęp wojny jąką toczy nowy członek")]
    public AnimationCurve addToMemberWarStateProbability;

    /// <summary>
    /// Localization key for the yes/no text shown when a block leader invites the local player.
    /// </summary>
    [Space]
    [SerializeField] private string joinBlockPopupKey = "JOIN_TO_BLOCK_POPUP";

    /// <summary>
    /// Localization keys appended after a name with a space: after the block name when a block is
    /// destroyed, and after the country name when a country leaves.
    /// </summary>
    [SerializeField] private string blockDestroyedKEY = "DESTROYED";
    [SerializeField] private string leaveBlockKEY = "LEAVE_A_BLOCK";
    [SerializeField] private string blockOfKEY = "BLOCK_OF";

    [SerializeField] private string whatToDoWithWarsTitle = "WHAT_DO_WITH_WARS_TITLE";
    [SerializeField] private string whatToDoWithWarsText = "WHAT_DO_WITH_WARS_TEXT";
    [SerializeField] private string blocKey = "BLOCK";
    /// <summary>
    /// Description key of the popup that PeacefullAnnexationFailed shows under the blocKey title.
    /// </summary>
    [SerializeField] private string failedAnnexationDescriptionKey = "ANNEXATION_FAIL_DESC";

    /// <summary>
    /// Curves summed by GetAnnexationImplementationTime: one is evaluated at the player's GDP, the
    /// other at its population.
    /// </summary>
    [Header("Aneksja Pokojowa")]
    public AnimationCurve gdpBasedAnnexationImplementationTime;
    public AnimationCurve populationBasedAnnexationImplementationTime;

    #region gettery

    public List<Block> Blocks
    {
        get
        {
            return blocks;
        }
    }

    public List<BlockIntergrator> Integrators
    {
        get
        {
            return integrators;
        }
    }

    public float ActionPointsToGDPPerMemberCost
    {
        get
        {
            return actionPointsToGDPPerMemberCost;
        }
    }

    public List<BlockIntergrator> ActiveIntegrators
    {
        get
        {
            return activeIntegrators;
        }
    }

    public int CooldownAfterInvitationFailure
    {
        get
        {
            return cooldownAfterInvitationFailure;
        }
    }

    public string WhatToDoWithWarsTitle
    {
        get
        {
            return whatToDoWithWarsTitle;
        }
    }

    public string WhatToDoWithWarsText
    {
        get
        {
            return whatToDoWithWarsText;
        }
    }

    public string BlockOfKEY
    {
        get
        {
            return blockOfKEY;
        }
    }

    /// <summary>
    /// Integrator the local player is currently implementing, if any. It is set when
    /// SwitchBlockIntegrator starts one or LoadValues restores an implementing one. It is cleared
    /// when Tick finishes the implementation or when the player toggles a tracked integrator.
    /// </summary>
    public BlockIntergrator CurrentBlockIntegrator { get; private set; }
    #endregion

    /// <summary>
    /// Raised by NotifyBlockChange with the player who joined or left and the block involved.
    /// </summary>
    public event Action<GlobalPlayer, Block> OnBlockChanged;

    /// <summary>
    /// Registers with the game timer so Tick is called on the timerLoopType loop.
    /// </summary>
    private void Start()
    {
        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
    }

    public void StartNew()
    {
        SetupBlocks();
    }

    /// <summary>
    /// Only empties the block list; players' MemberOfBlock and integrator states are left as they
    /// are.
    /// </summary>
    public void Clear()
    {
        blocks.Clear();
    }
    /// <summary>
    /// Empties the list before rebuilding the scenario's starting blocks, so they are not added
    /// twice.
    /// </summary>
    public void ClearScenario()
    {
        Clear();
        SetupBlocks();
    }

    /// <summary>
    /// Sums the GDP curve and the population curve, then truncates: 12.7 + 5.6 = 18.3 gives 18.
    /// </summary>
    public int GetAnnexationImplementationTime(GlobalPlayer player)
    {
        float time = 0;
        time += gdpBasedAnnexationImplementationTime.Evaluate(player.Economy.GDP.ParameterValue);
        time += populationBasedAnnexationImplementationTime.Evaluate(player.Population.ParameterValue);
        return (int)time;
    }

    /// <summary>
    /// Shows an OK popup with blockIcon, the block title and the failed-annexation text, both
    /// resolved through LanguageManager.
    /// </summary>
    public void PeacefullAnnexationFailed(GlobalPlayer targetPlayer)
    {
        UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, LanguageManager.Instance.GetValue(blocKey), LanguageManager.Instance.GetValue(failedAnnexationDescriptionKey), UiPopupSetupManager.PopupType.blockIntegratorCancel, true, blockIcon);
    }


    /// <summary>
    /// Builds one Block per scenario starting block. Country ids in the template are resolved to
    /// players, and ids with no player are skipped. The country matching LeaderCountryId joins
    /// through JoinLeader and the rest through JoinMember with true. Base block relations and spy
    /// relations are then applied with a dynamic value of zero, and only then is the block listed.
    /// Afterwards integrator localization is loaded and land borders are flagged for recomputation.
    /// </summary>
    public void SetupBlocks()
    {
        GlobalManager currentInstace = GlobalManager.Instance;
        RelationManager relMenager = currentInstace.relations;
        for (int i = 0; i < currentInstace.Scenario.startingBlocks.Count; i++)
        {
            StartingBlock startingBlockTemplate = currentInstace.Scenario.startingBlocks[i];
            Block newBlock = new Block(startingBlockTemplate);
            for (int j = 0; j < newBlock.CountriesInBlock.Count; j++)
            {
                string exportName = newBlock.CountriesInBlock[j];
                GlobalPlayer player = currentInstace.Countries.GetPlayerFromCountryId(exportName);
                if (player != null)
                {
                    if (exportName == newBlock.LeaderCountryId)
                    {
                        newBlock.JoinLeader(player);
                    }
                    else
                    {
                        newBlock.JoinMember(player, true);
                    }
                }
            }
            RecalculateRelationInWholeBlock(newBlock, 0);
            RecalculateRelationInWholeBlockSpy(newBlock, 0);
            blocks.Add(newBlock);
        }
        for (int i = 0; i < integrators.Count; i++)
        {
            integrators[i].LoadLocalization();
        }
        // Tells RelationManager to recompute land borders, as NotifyBlockChange also does after
        // membership changes.
        GlobalManager.Instance.relations.UpdateLandBorders = true;
    }

    /// <summary>
    /// W tej funkcji zawiera się podstawowa relacja z członkostwa w bloku oraz dynamiczna relacja wyliczana okresowo.
    /// </summary>
    public void RecalculateRelationInWholeBlock(Block block, float dynamicBlockRelation, bool forNewMember = false)
    {
        GlobalManager currentInstace = GlobalManager.Instance;
        RelationManager relMenager = currentInstace.relations;
        int lenght = block.PlayersInBlock.Count;
        // Visits each unordered pair of players once, including each player paired with itself,
        // because j starts at i. Three players give six pairs: (0,0) (0,1) (0,2) (1,1) (1,2)
        // (2,2). Pairs with no RelationMod are skipped.
        for (int i = 0; i < lenght; i++)
            for (int j = i; j < lenght; j++)
            {
                GlobalPlayer firstMember = block.PlayersInBlock[j];
                GlobalPlayer secondMember = block.PlayersInBlock[i];
                RelationMod relationClass = relMenager.GetRelationClass(firstMember.ID, secondMember.ID);
                if (relationClass != null)
                {
                    // Uses the leader of firstMember's own block: a pair containing that leader
                    // gets joinLeaveBlockRelationsLeader, and every other pair gets
                    // joinLeaveBlockRelationsMember.
                    if (firstMember.MemberOfBlock.Leader == firstMember || firstMember.MemberOfBlock.Leader == secondMember)
                    {
                        relMenager.AddPlayerBlockRelation(firstMember, secondMember, relMenager.joinLeaveBlockRelationsLeader);
                    }
                    else
                    {
                        relMenager.AddPlayerBlockRelation(firstMember, secondMember, relMenager.joinLeaveBlockRelationsMember);
                    }
                    // A full recalculation adds the dynamic value to every pair. For a new member
                    // it is added only to pairs whose RelationBlockDynamic is still zero, so pairs
                    // that already carry a dynamic value are left alone.
                    if (forNewMember == false)
                        relMenager.AddPlayerBlockRelation(firstMember, secondMember, dynamicBlockRelation, true);
                    else
                    {
                        if (relationClass.RelationBlockDynamic == 0)
                            relMenager.AddPlayerBlockRelation(firstMember, secondMember, dynamicBlockRelation, true);
                    }
                }
            }
    }

    /// <summary>
    /// W tej funkcji zawiera się operacja na sieci z członkostwa w bloku
    /// </summary>
    public void RecalculateRelationInWholeBlockSpy(Block block, float dynamicBlockSpyRelation, bool forNewMember = false)
    {
        GlobalManager currentInstace = GlobalManager.Instance;
        RelationManager relMenager = currentInstace.relations;
        int lenght = block.PlayersInBlock.Count;
        // Same pair walk as RecalculateRelationInWholeBlock, but only the spy relation is added.
        for (int i = 0; i < lenght; i++)
            for (int j = i; j < lenght; j++)
            {
                GlobalPlayer firstMember = block.PlayersInBlock[j];
                GlobalPlayer secondMember = block.PlayersInBlock[i];
                RelationMod relationClass = relMenager.GetRelationClass(firstMember.ID, secondMember.ID);
                if (relationClass != null)
                {
                    // With forNewMember, only pairs whose BlockSpyOperation is still zero receive
                    // the value, so existing pairs are not changed again.
                    if (forNewMember == false)
                        relMenager.AddPlayerSpyBlockRelation(firstMember, secondMember, dynamicBlockSpyRelation);
                    else
                    {
                        if (relationClass.BlockSpyOperation == 0)
                            relMenager.AddPlayerSpyBlockRelation(firstMember, secondMember, dynamicBlockSpyRelation);
                    }
                }
            }
    }

    public void Tick()
    {
        // Walks activeIntegrators. An implementing integrator is created and activated once its
        // implementation day arrives. A cooling integrator is ended and dropped once its
        // reactivation day arrives. Active integrators are left as they are.
        int currentTime = GlobalManager.Instance.timer.GetCurentTime();
        bool updateBonuses = (currentTime % recalculateIntegratorBonusInterval) == 0;
        for (int i = 0; i < activeIntegrators.Count; i++)
        {
            BlockIntergrator currentIntegrator = activeIntegrators[i];
            if (currentIntegrator.CurrState == BlockIntergrator.State.inplementing)
            {
                if (currentTime >= currentIntegrator.DayWhenInplemneted)
                {
                    // OnCreate runs, then OnActivation(true), and the local player's block-derived
                    // stats are recalculated after each step.
                    currentIntegrator.OnCreate();
                    CalculateBonusIntegrator(currentIntegrator);
                    currentIntegrator.OnActivation(true);
                    CalculateBonusIntegrator(currentIntegrator);
                    // No longer being implemented: its implementation notification ends.
                    CurrentBlockIntegrator = null;
                }
            }
            else if (currentIntegrator.CurrState == BlockIntergrator.State.cooldown)
            {
                if (currentTime >= currentIntegrator.DayWhenBeReactivte)
                {
                    currentIntegrator.OnEnd();
                    // Removing shifts the next entry into slot i; stepping i back keeps that entry
                    // from being skipped.
                    activeIntegrators.RemoveAt(i);
                    --i;
                }
            }
        }
        // Recalculates the local player's block-derived stats once per integrator on every tick.
        for (int i = 0; i < integrators.Count; i++)
        {
            CalculateBonusIntegrator(integrators[i]);
        }
    }

    public void SwitchBlockIntegrator(BlockIntergrator integrator)
    {
        // Toggles an integrator for the local player. It returns at once when the player sits in a
        // block it does not lead; a player outside any block is not stopped here.
        GlobalPlayer localPlayer = GlobalManager.Instance.Player;
        if (localPlayer.MemberOfBlock != null && localPlayer.MemberOfBlock.Leader != localPlayer)
            return;
        // An untracked integrator may start only from the ready state, and only while no other
        // integrator is implementing, so a second one cannot start while another is being
        // implemented.
        if (!activeIntegrators.Contains(integrator))
        {
            if (integrator.CurrState == BlockIntergrator.State.ready)
            {
                bool isAny = true;
                for (int i = 0; i < Integrators.Count; i++)
                {
                    if (Integrators[i] != integrator)
                    {
                        if (Integrators[i].CurrState == BlockIntergrator.State.inplementing)
                        {
                            isAny = false;
                            break;
                        }
                    }
                }
                if (isAny)
                {
                    integrator.OnStart(localPlayer.MemberOfBlock);
                    activeIntegrators.Add(integrator);
                    CurrentBlockIntegrator = integrator;
                }
            }
        }
        else
        {
            // For an already tracked integrator: an active one is stopped but stays in the list,
            // an implementing one is ended and removed, and a cooling one is left unchanged. The
            // implementation marker is cleared in every case.
            if (integrator.CurrState == BlockIntergrator.State.active)
            {
                integrator.OnStop();
            }
            else if (integrator.CurrState == BlockIntergrator.State.inplementing)
            {
                integrator.OnEnd();
                activeIntegrators.Remove(integrator);
            }
            CurrentBlockIntegrator = null;
        }
    }

    /// <summary>
    /// Recalculates the local player's HDI, GDP, population, natural resources, score, money,
    /// action points and army limit from block membership, always for the local player.
    /// </summary>
    public void CalculateBonusIntegrator(BlockIntergrator currentIntegrator)
    {
        GlobalPlayer localPlayer = GlobalManager.Instance.Player;
        localPlayer.Economy.HDI.RecalculateHdiFromBlock();
        localPlayer.Economy.GDP.RecalculateGdpFromBlock();
        localPlayer.Population.RecalculatePopulationFromBlock();
        localPlayer.Economy.NaturalResources.RecalculateResourcesFromBlock();
        localPlayer.ScorePoints.RecalculateScoreFromBlock();
        localPlayer.Economy.Money.RecalculateGdpFromBlock();
        localPlayer.ActionPoints.RecalculateGdpFromBlock();
        localPlayer.Army.ArmyPower.RecalculateArmyLimitFromBlock();
    }

    /// <summary>
    /// Picks the operation the first player could make toward the second. Neither in a block gives
    /// CreateNew. First outside and second inside gives JoinTo. First leads and second is outside
    /// gives InviteTo. When both are in the first's block, a leader gets DetachFrom and an ordinary
    /// member gets LeaveFrom. Any other mix gives NoneAllowed, and a null player gives Empty.
    /// </summary>
    public BlockOperation GetBlockOperationFromPlayers(GlobalPlayer playerWhoWantBlockDoBlockOperation, GlobalPlayer playerMemberOfBlock)
    {
        if (playerWhoWantBlockDoBlockOperation == null || playerMemberOfBlock == null)
        {
            return BlockOperation.Empty;
        }
        if (playerWhoWantBlockDoBlockOperation.MemberOfBlock == null)
        {
            if (playerMemberOfBlock.MemberOfBlock == null)
                return BlockOperation.CreateNew;
            return BlockOperation.JoinTo;
        }
        else
        {
            if (playerWhoWantBlockDoBlockOperation.MemberOfBlock.Leader == playerWhoWantBlockDoBlockOperation)
            {
                if (playerMemberOfBlock.MemberOfBlock == null)
                    return BlockOperation.InviteTo;
                else if (playerMemberOfBlock.MemberOfBlock == playerWhoWantBlockDoBlockOperation.MemberOfBlock)
                    return BlockOperation.DetachFrom;
                else
                    return BlockOperation.NoneAllowed;
            }
            else
            {
                if (playerMemberOfBlock.MemberOfBlock == playerWhoWantBlockDoBlockOperation.MemberOfBlock)
                    return BlockOperation.LeaveFrom;
                else
                    return BlockOperation.NoneAllowed;
            }
        }
    }

    /// <summary>
    /// Applies setEnabled to every integrator other than the given one that is not active. With
    /// addCooldown, each of them is also put on cooldown until today plus
    /// cooldownAfterIntegratorEnd (for example day 100 + 30 = 130). It is added to
    /// ActiveIntegrators so Tick ends the cooldown.
    /// </summary>
    public void ManageIntegratorsList(BlockIntergrator currentActiveIntegrator, bool setEnabled, bool addCooldown)
    {
        int time = GlobalManager.Instance.timer.GetCurentTime() + cooldownAfterIntegratorEnd;
        int endTime = addCooldown ? time : 0;
        for (int i = 0; i < Integrators.Count; i++)
        {
            if (Integrators[i] != currentActiveIntegrator)
            {
                if (Integrators[i].CurrState != BlockIntergrator.State.active)
                {
                    Integrators[i].IsEnabled = setEnabled;
                    if (addCooldown)
                    {
                        Integrators[i].CurrState = BlockIntergrator.State.cooldown;
                        Integrators[i].DayWhenBeReactivte = endTime;
                        ActiveIntegrators.Add(Integrators[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example: relation 40 with block minimum 20 evaluates the curve at 0.2, and the result is
    /// clamped to 0..1.
    /// </summary>
    public float ChanceToLeaveBlock(Block block, float relation)
    {
        float differenceBetweenRelations = relation - block.MinimumNeededRelation;
        float differencePercent = differenceBetweenRelations / 100;
        float chance = Mathf.Clamp01(chanceToLeaveBlock.Evaluate(differencePercent));
        return chance;
    }

    /// <summary>
    /// Entry point for a leader inviting a country. Nothing happens while the leader's joining
    /// cooldown runs. If the invitee is the local player, a yes/no popup asks first: yes runs
    /// AddMemberToBlock, and no starts the leader's failure cooldown. Any other invitee is added at
    /// once.
    /// </summary>
    public void AddPlayerToBlock(GlobalPlayer blockLeader, GlobalPlayer newMember)
    {
        if (blockLeader.IsJoiningToBlockAvailable() == false)
        {
            return;
        }

        if (newMember == GlobalManager.Instance.Player)
        {
            Block capitalityBlock = blockLeader.MemberOfBlock;
            // By operator precedence this reads (inviter is in a block it does not lead) ||
            // (invitee already has a block); either case stops the invitation.
            if (capitalityBlock != null && capitalityBlock.Leader != blockLeader || newMember.MemberOfBlock != null)
            {
                return;
            }
            LanguageManager currentLanguage = LanguageManager.Instance;
            // Popup title is the leader's block name, or the leader's country interialName when it
            // has no block; either is passed through GetValue.
            string leaderCountryInitialName = capitalityBlock == null ? blockLeader.Country.interialName : capitalityBlock.BlockName;
            UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(
                () => { AddMemberToBlock(blockLeader, newMember); },
                () => { AddFailureCooldown(blockLeader); },
                currentLanguage.GetValue(leaderCountryInitialName),
                currentLanguage.GetValue(joinBlockPopupKey), UiPopupSetupManager.PopupType.blockAdd, true, null);
        }
        else
        {
            AddMemberToBlock(blockLeader, newMember);
        }
    }

    /// <summary>
    /// Flags land borders for recomputation and raises OnBlockChanged when there is a subscriber.
    /// </summary>
    private void NotifyBlockChange(GlobalPlayer player, Block block)
    {
        GlobalManager.Instance.relations.UpdateLandBorders = true;
        if (OnBlockChanged != null)
        {
            OnBlockChanged(player, block);
        }
    }
    /// <summary>
    /// Runs when the local player declines the invitation, and delays the leader's next invitation.
    /// </summary>
    private void AddFailureCooldown(GlobalPlayer leader)
    {
        // The game day, as on the failure paths of CerateNewBlock and JoinPlayerToBlock.
        leader.DayWhenJoiningToBlockWillBeAvailable = GlobalManager.Instance.timer.GetCurentTime() + CooldownAfterInvitationFailure;
    }

    /// <summary>
    /// Runs when the local player answers the popup, later than the invitation, so the guard from
    /// AddPlayerToBlock is checked again. A leader without a block creates one; otherwise the
    /// newcomer is invited. DoBlockOperation runs with its default ignoreProbability, so no success
    /// roll is made, and its costs apply.
    /// </summary>
    private void AddMemberToBlock(GlobalPlayer blockLeader, GlobalPlayer newMember)
    {
        Block capitalityBlock = blockLeader.MemberOfBlock;
        if (capitalityBlock != null && capitalityBlock.Leader != blockLeader || newMember.MemberOfBlock != null)
        {
            return;
        }
        BlockOperation operation = BlockOperation.InviteTo;
        if (capitalityBlock == null)
        {
            operation = BlockOperation.CreateNew;
        }
        DoBlockOperation(blockLeader, newMember, operation);
        // Copies the newcomer's wars into the leader's list, then reports the leader's block. The
        // block is read after the operation, so a freshly created block is the one reported.
        AddRunningWars(newMember, blockLeader);
        NotifyBlockChange(newMember, blockLeader.MemberOfBlock);
    }

    /// <summary>
    /// Appends each war of the source that is not already in the target's RunningWars list;
    /// existing entries keep their order and nothing is removed.
    /// </summary>
    private void AddRunningWars(GlobalPlayer sourcePlayer, GlobalPlayer targetPlayer)
    {
        List<War> targetPlayerExistingWars = targetPlayer.RunningWars;
        for (int i = 0; i < sourcePlayer.RunningWars.Count; i++)
        {
            if (!targetPlayerExistingWars.Contains(sourcePlayer.RunningWars[i]))
            {
                targetPlayerExistingWars.Add(sourcePlayer.RunningWars[i]);
            }
        }
    }

    /// <summary>
    /// Result of GetBlockOperationFromPlayers and input to DoBlockOperation and ShowBlockWindow.
    /// Empty marks a missing player, and NoneAllowed marks a pair with no allowed operation.
    /// </summary>
    public enum BlockOperation
    {
        Empty = 0,
        NoneAllowed, CreateNew, JoinTo, LeaveFrom, InviteTo, DetachFrom
    }

    /// <summary>
    /// Performs an operation between a requester and a second player. For CreateNew, JoinTo and
    /// InviteTo the requester must hold creationAPtCost action points, or nothing happens. Money
    /// and action points are deducted before any success roll, so a refused attempt still costs
    /// them. The requester then creates a block with the second player, joins its block, leaves the
    /// shared block, invites it in, or detaches it. The map context is redrawn after the dispatch.
    /// </summary>
    public void DoBlockOperation(GlobalPlayer playerWhoWantBlockOperation, GlobalPlayer playerMemberOfBlock, BlockOperation operationType, bool ignoreProbability = true)
    {
        if (playerWhoWantBlockOperation == null || playerMemberOfBlock == null)
        {
            return;
        }
        if (OperationSuccesDependentToOtherPlayer(operationType))
        {
            if (PlayerHaveResourceExpandBlock(playerWhoWantBlockOperation) == false)
            {
                return;
            }
            playerWhoWantBlockOperation.Economy.Money.ParameterValue -= creationMonyCost;
            playerWhoWantBlockOperation.ActionPoints.ParameterValue -= creationAPtCost;
        }
        if (operationType == BlockOperation.CreateNew)
        {
            CerateNewBlock(playerWhoWantBlockOperation, playerMemberOfBlock, ignoreProbability);
        }
        else if (operationType == BlockOperation.JoinTo)
        {
            JoinPlayerToBlock(playerWhoWantBlockOperation, playerMemberOfBlock.MemberOfBlock, ignoreProbability);
        }
        else if (operationType == BlockOperation.LeaveFrom)
        {
            LeavePlayerFromBlock(playerWhoWantBlockOperation, playerMemberOfBlock.MemberOfBlock);
        }
        else if (operationType == BlockOperation.InviteTo)
        {
            JoinPlayerToBlock(playerMemberOfBlock, playerWhoWantBlockOperation.MemberOfBlock, ignoreProbability);
        }
        else if (operationType == BlockOperation.DetachFrom)
        {
            LeavePlayerFromBlock(playerMemberOfBlock, playerWhoWantBlockOperation.MemberOfBlock);
        }
        GlobalManager.Instance.WorldData.MapContextView.DrawContext();
    }
    /// <summary>
    /// Requester's army power divided by the leader's, computed in float: 300 / 200 gives 1.5. A
    /// zero divisor gives infinity, or NaN when both powers are zero.
    /// </summary>
    public float GetMilitaryCompension(GlobalPlayer askingPlayer, GlobalPlayer blockLider)
    {
        return (float)askingPlayer.Army.ArmyPower.ParameterValue / blockLider.Army.ArmyPower.ParameterValue;
    }

    /// <summary>
    /// Army power a leader must own to take in a candidate. Each current non-leader member adds
    /// round(TotalPowerLimit × militaryRequirementModifier), and the candidate adds
    /// round(TotalPowerLimit × leaderMilitaryComparsion). Example: members at 100 and 50 with
    /// modifier 0.2 give 20 + 10, and a candidate at 200 with 0.5 gives 100, for 130. Null players
    /// give 0.
    /// </summary>
    public int GetArmySizeNeededToJoin(GlobalPlayer futureMember, GlobalPlayer blockLeader)
    {
        if (futureMember == null || blockLeader == null)
        {
            return 0;
        }
        int neededSize = 0;
        Block block = blockLeader.MemberOfBlock;
        if (block != null)
        {
            for (int i = 0; i < blockLeader.PlayersInBlock.Count; i++)
            {
                if (blockLeader.PlayersInBlock[i] != blockLeader)
                {
                    neededSize += Mathf.RoundToInt(blockLeader.PlayersInBlock[i].Army.ArmyPower.TotalPowerLimit * militaryRequirementModifier);
                }
            }
        }
        neededSize += Mathf.RoundToInt(futureMember.Army.ArmyPower.TotalPowerLimit * leaderMilitaryComparsion);
        return neededSize;
    }

    /// <summary>
    /// True when three tests pass: the leader's army reaches GetArmySizeNeededToJoin, the
    /// leader-candidate relation reaches the required value, and the leader's joining cooldown is
    /// over. The required relation is the candidate's block minimum, else the leader's block
    /// minimum, else jointToNeededRelation. The army test is held in isRelationSatisfying and the
    /// relation test in isMilitaryRequirementSatisfying.
    /// </summary>
    public bool IsPlayerWantToJoinToBlock(GlobalPlayer blockLeader, GlobalPlayer otherPlayer)
    {
        float relation = GlobalManager.Instance.relations.GetPlayerRelation(blockLeader, otherPlayer);
        int ownedArmy = blockLeader.Army.ArmyPower.ParameterValue;
        int neededArmy = GetArmySizeNeededToJoin(otherPlayer, blockLeader);

        float nededBlockRelation = jointToNeededRelation;
        bool isRelationSatisfying = ownedArmy >= neededArmy;
        bool isJoiningAvailable = true;
        Block block = otherPlayer.MemberOfBlock;
        if (block == null)
        {
            isJoiningAvailable = otherPlayer.IsJoiningToBlockAvailable();
            block = blockLeader.MemberOfBlock;
        }
        if (block != null)
        {
            nededBlockRelation = block.MinimumNeededRelation;
        }

        // The availability used in the result is the leader's.
        isJoiningAvailable = blockLeader.IsJoiningToBlockAvailable();
        bool isMilitaryRequirementSatisfying = relation >= nededBlockRelation;
        return isRelationSatisfying && isMilitaryRequirementSatisfying && isJoiningAvailable;
    }
    /// <summary>
    /// Fills the shared blockData for the join window and opens it. The block shown is the second
    /// player's, else the requester's. For CreateNew and InviteTo the relation is measured against
    /// the second player; otherwise it is measured against the leader of the second player's block.
    /// Leaving operations skip the join test, and the others use IsPlayerWantToJoinToBlock with the
    /// requester as leader. Upkeep figures come from the second player's GDP.
    /// </summary>
    public void ShowBlockWindow(GlobalPlayer playerWhoWantBlockOpertion, GlobalPlayer playerMemberOfBlock, BlockOperation operationType)
    {
        UiBlockJoinWindow window = UnityUiRoot.Instance.BlockJoiWindow;

        blockData.playerWhoWantBlockOpertion = playerWhoWantBlockOpertion;
        blockData.playerMemberOfBlock = playerMemberOfBlock;
        blockData.operationType = operationType;
        Block block = playerMemberOfBlock.MemberOfBlock;
        if (block == null)
        {
            block = playerWhoWantBlockOpertion.MemberOfBlock;
        }

        float relation = 0;
        if (operationType == BlockOperation.CreateNew || operationType == BlockOperation.InviteTo)
        {
            relation = GlobalManager.Instance.relations.GetPlayerRelation(playerWhoWantBlockOpertion, playerMemberOfBlock);
        }
        else
        {
            relation = GlobalManager.Instance.relations.GetPlayerRelation(playerWhoWantBlockOpertion, playerMemberOfBlock.MemberOfBlock.Leader);
        }
        bool relationResult = true;
        float militaryComparsion = GetMilitaryCompension(playerWhoWantBlockOpertion, playerMemberOfBlock);

        if (operationType != BlockOperation.LeaveFrom && operationType != BlockOperation.DetachFrom)
        {
            relationResult = IsPlayerWantToJoinToBlock(playerWhoWantBlockOpertion, playerMemberOfBlock);
        }

        float requireRelation = jointToNeededRelation;
        if (block != null)
        {
            requireRelation = block.MinimumNeededRelation;
        }

        // Roles match IsPlayerWantToJoinToBlock: the second player is the future member and the
        // requester is the leader.
        int neededArmySize = GetArmySizeNeededToJoin(playerMemberOfBlock, playerWhoWantBlockOpertion);
        blockData.ownedArmy = playerWhoWantBlockOpertion.Army.ArmyPower.ParameterValue;
        blockData.neededArmy = neededArmySize;
        blockData.block = block;
        blockData.relation = relation;
        blockData.requireRelation = requireRelation;
        blockData.militarySupremancy = militaryComparsion;
        blockData.requireMilitarySupremancy = leaderMilitaryComparsion;
        blockData.joinApCost = creationAPtCost;
        blockData.joinMoneyCost = creationMonyCost;
        float actionPointsToGdpPerMemberCost = GlobalManager.Instance.blocks.ActionPointsToGDPPerMemberCost;
        blockData.maintanceApCost = Mathf.RoundToInt(playerMemberOfBlock.Economy.GDP.ParameterValue * actionPointsToGdpPerMemberCost);
        blockData.maintanceMoneyCost = (int)(maintenceMoneyPercentGPD * playerMemberOfBlock.Economy.GDP.ParameterValue);
        if (block != null)
            blockData.dayWhenJoiningBeAviable = playerWhoWantBlockOpertion.DayWhenJoiningToBlockWillBeAvailable;
        // Same action point check that DoBlockOperation makes, so the operation is not allowed
        // when it would not run.
        if (OperationSuccesDependentToOtherPlayer(operationType))
        {
            if (PlayerHaveResourceExpandBlock(playerWhoWantBlockOpertion) == false)
            {
                relationResult = false;
            }
        }
        blockData.AllowToApplyOperation = relationResult;
        window.ShowBlockWindow(blockData);
    }

    /// <summary>
    /// Sums the curve scores for GDP ratio, distance and the initiator's block size, plus the
    /// civilization bonus and war progress. The total is clamped to 0..100 for the percentage roll
    /// in CheckForSuccess. Example: 30 + 10 + 5 + 15 - 10 = 50, a 50% chance.
    /// </summary>
    public float GetSuccessProbability(GlobalPlayer initiator, GlobalPlayer newBlockMember)
    {
        float probability = 0;
        float firstPlayerGdp = initiator.Economy.GDP.ParameterValue;
        float otherPlayerGdp = newBlockMember.Economy.GDP.ParameterValue;
        // Initiator GDP divided by candidate GDP, for example 800 / 200 = 4; when the candidate's
        // GDP is zero, the initiator's GDP itself is used.
        float gdpRatio = otherPlayerGdp != (0) ? firstPlayerGdp / otherPlayerGdp : firstPlayerGdp;
        float distanceToLider = initiator.GetDistanceToCapital(newBlockMember);
        float civilizaitonProbability = 0;
        float warStateProb = 0;
        // Only wars whose theatre is in the WasStarted state count, and each is scored at the
        // candidate's own progress.
        for (int i = 0; i < newBlockMember.RunningWars.Count; i++)
        {
            if (newBlockMember.RunningWars[i].Theatre != null && newBlockMember.RunningWars[i].Theatre.TheatreState == TheatreOfWar.State.WasStarted)
            {
                TheatreParticipator participator = newBlockMember.RunningWars[i].Theatre.GetParticipator(newBlockMember);
                warStateProb += addToMemberWarStateProbability.Evaluate(newBlockMember.RunningWars[i].Theatre.GetProgressForParticipator(participator));
            }
        }
        for (int i = 0; i < initiator.Country.CurrentCultures.Count; i++)
        {
            if (newBlockMember.Country.CivilizationInCountry(initiator.Country.CurrentCultures[i].CurrentCivilization))
            {
                civilizaitonProbability = sameCivilizaitonAdditionalProbability;
            }
        }
        probability = addToBlockSuccessProbability.Evaluate(gdpRatio);
        probability += addToBlockDistanceProbability.Evaluate(distanceToLider);
        probability += addToBlockMembersCountProbability.Evaluate(initiator.PlayersInBlock.Count);
        probability += civilizaitonProbability;
        probability += warStateProb;
        probability = Mathf.Clamp(probability, 0, 100);
        return probability;
    }

    /// <summary>
    /// Operations that need another country's consent; these cost money and action points and may
    /// roll for success.
    /// </summary>
    public bool OperationSuccesDependentToOtherPlayer(BlockOperation operation)
    {
        return operation == BlockOperation.CreateNew || operation == BlockOperation.InviteTo || operation == BlockOperation.JoinTo;
    }

    /// <summary>
    /// Only action points are compared, against creationAPtCost.
    /// </summary>
    public bool PlayerHaveResourceExpandBlock(GlobalPlayer player)
    {
        return player.ActionPoints.ParameterValue >= creationAPtCost;
    }

    #region save/load

    /// <summary>
    /// Writes the block count, then for each block its name, leader ID, member count and member
    /// IDs. LoadState reads the fields in this same order, so the two must change together.
    /// </summary>
    public void SaveState(System.IO.BinaryWriter bw)
    {
        bw.Write(blocks.Count);
        for (int i = 0; i < blocks.Count; i++)
        {
            bw.Write(blocks[i].BlockName);
            bw.Write(blocks[i].Leader.ID);
            bw.Write(blocks[i].PlayersInBlock.Count);
            for (int j = 0; j < blocks[i].PlayersInBlock.Count; j++)
            {
                bw.Write(blocks[i].PlayersInBlock[j].ID);
            }
        }
    }

    /// <summary>
    /// Reads the layout that SaveState writes and points each listed player's MemberOfBlock at the
    /// new block. The leader is taken from the ID list when its ID appears there.
    /// </summary>
    public void LoadState(System.IO.BinaryReader br)
    {
        int blocksCount = br.ReadInt32();
        for (int i = 0; i < blocksCount; i++)
        {
            Block newBlock = new Block();
            newBlock.BlockName = br.ReadString();
            int leaderID = br.ReadInt32();
            newBlock.Leader = GlobalManager.Instance.Countries.GetPlayerFromId(leaderID);
            int playersInBlockCount = br.ReadInt32();
            for (int j = 0; j < playersInBlockCount; j++)
            {
                int playerID = br.ReadInt32();
                GlobalPlayer tPlayer = GlobalManager.Instance.Countries.GetPlayerFromId(playerID);
                tPlayer.MemberOfBlock = newBlock;
                if (tPlayer.ID == leaderID)
                {
                    newBlock.Leader = tPlayer;
                }
            }
            blocks.Add(newBlock);
        }
    }
    #endregion
    /// <summary>
    /// Makes the leader head of a new block with the member, refusing only when both already belong
    /// to blocks. With ignoreProbability false, a failed roll starts the leader's cooldown, reports
    /// the refusal and returns false. On success the block is listed and named after the leader
    /// joins, and wars between the two are cleared. The member's other wars are handled against the
    /// leader's block, the member joins, and base relations are set. Each side gets the other's
    /// wars, then WarManager and listeners are told.
    /// </summary>
    public bool CerateNewBlock(GlobalPlayer leader, GlobalPlayer member, bool ignoreProbability = true)
    {
        if (leader.MemberOfBlock != null && member.MemberOfBlock != null)
        {
            return false;
        }

        if (!ignoreProbability && !CheckForSuccess(leader, member))
        {
            leader.DayWhenJoiningToBlockWillBeAvailable = GlobalManager.Instance.timer.GetCurentTime() + CooldownAfterInvitationFailure;
            RefuseToJoinPopup(leader, member, true, null);
            return false;
        }
        if (leader == GlobalManager.Instance.Player)
        {
            SoundsManager sounds = GlobalManager.Instance.SoundManager;
            if (sounds != null)
            {
                sounds.PlaySound(sounds.OfferSuccessSound);
            }
        }

        Block block = new Block();
        Blocks.Add(block);
        block.JoinLeader(leader);
        block.GenerateName();
        GlobalManager.Instance.war.ClearWarsWithSamePlayer(leader, member);
        // HandleNewMemberWars reads the leader's MemberOfBlock, so it runs after JoinLeader;
        // EndAllWars does nothing while that value is null.
        HandleNewMemberWars(leader, member);
        block.JoinMember(member, false);
        RecalculateRelationInWholeBlock(block, 0);
        RecalculateRelationInWholeBlockSpy(block, 0);
        AddRunningWars(leader, member);
        AddRunningWars(member, leader);
        GlobalManager.Instance.war.CountryJointToBlock(member);
        GlobalManager.Instance.war.CountryJointToBlock(leader);
        NotifyBlockChange(member, block);
        return true;
    }

    /// <summary>
    /// Hands the newcomer's wars to EndAllWars; a leader joining itself and null players are
    /// ignored.
    /// </summary>
    private void HandleNewMemberWars(GlobalPlayer blockLeader, GlobalPlayer newMember)
    {
        if (blockLeader == newMember)
        {
            return;
        }
        if (blockLeader == null || newMember == null)
        {
            return;
        }
        EndAllWars(newMember, blockLeader.MemberOfBlock);
    }

    /// <summary>
    /// For each of the player's player wars that is neither internal nor terror, resets the theatre
    /// when the player's progress is zero or negative.
    /// </summary>
    public void ResetTheatresWithHuman(GlobalPlayer player)
    {
        if (player == null)
        {
            return;
        }
        for (int i = 0; i < player.RunningWars.Count; i++)
        {
            if (player.RunningWars[i].IsInternalWar || player.RunningWars[i].IsTerrorWar || !player.RunningWars[i].IsPlayerWar)
            {
                continue;
            }
            TheatreOfWar theatre = player.RunningWars[i].Theatre;
            TheatreParticipator newMemberTheatreParticipator = theatre.GetParticipator(player);
            int progress = theatre.GetProgressForParticipator(newMemberTheatreParticipator);
            if (progress <= 0)
            {
                theatre.ResetTheatre();
            }
        }
    }

    /// <summary>
    /// Resolves a newcomer's wars against the block it joins, walking the list from the end because
    /// wars can be removed from it during the loop. A war counts as human when either side's leader
    /// is human. For a human war under an AI leader, a window asks the player whenever the newcomer
    /// is losing. For an AI war under a human leader, the war ends and a new war replaces it
    /// between the block leader and the newcomer's opponent. For an AI war under an AI leader, the
    /// war ends with a notification. A human war under a human leader is left alone.
    /// </summary>
    public void EndAllWars(GlobalPlayer newMember, Block block)
    {
        if (newMember == null)
        {
            return;
        }
        if (block == null)
        {
            return;
        }
        WarManager warManager = GlobalManager.Instance.war;
        List<War> runningWars = newMember.RunningWars;

        bool leaderIsHuman = block.Leader.IsHumanPlayer;
        for (int i = runningWars.Count - 1; i >= 0; i--)
        {
            War currentWar = runningWars[i];
            bool isWarWithHuman = currentWar.AttackersLider.IsHumanPlayer || currentWar.DefendersLider.IsHumanPlayer;
            // Wars without a theatre, internal wars and terror wars are left untouched.
            if (currentWar == null || currentWar.Theatre == null || currentWar.IsInternalWar || currentWar.IsTerrorWar)
            {
                continue;
            }
            NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;
            TheatreOfWar theatre = currentWar.Theatre;
            TheatreParticipator newMemberTheatreParticipator = theatre.GetParticipator(newMember);
            int progress = theatre.GetProgressForParticipator(newMemberTheatreParticipator);
            theatre.UpdateTheatreParticlesSides();

            if (isWarWithHuman && leaderIsHuman == false)
            {
                //wojna 1 gracz-1 AI , blok gracza jest najeżdżany przez AI 
                if (progress < 0)
                {
                    //gracz prowadzi wojnę wycofywanie aliantów
                    UnityUiRoot.Instance.JoinToBockDuringWar.ShowWindow(newMember, block);
                }
            }
            else if (isWarWithHuman == false && leaderIsHuman)
            {

                //blok gracza najeżdża AI, AI zostjąje wysłany do przodu 
                if (progress > 0)
                    theatre.ResetTheatre();
                // The old war is ended and taken off the newcomer's list; currentWar still holds
                // both sides for finding the opponent.
                currentWar.WarEnd(false, false);
                warManager.EndWar(currentWar);
                runningWars.Remove(currentWar);
                // The opponent is the defenders' leader when the newcomer led the attackers, and
                // the attackers' leader otherwise. The new war's theatre starts with the block
                // leader as attacker.
                War newWar = GlobalManager.Instance.war.CreateWar(block.Leader, currentWar.AttackersLider.ID == newMember.ID ? currentWar.DefendersLider : currentWar.AttackersLider, true, false, true);
                newWar.StartTheatre(TheatreOfWar.ConflictSide.Attacker);
            }
            else if (isWarWithHuman == false && leaderIsHuman == false)
            {
                //prosta wojna między blokami.
                currentWar.WarEnd(false, true);
                warManager.EndWar(currentWar);
                GlobalPlayer otherPlayerInWar = currentWar.AttackersLider == newMember ? currentWar.DefendersLider : currentWar.AttackersLider;
                // The localized text is sent with both country names and marked as needing no
                // further localization.
                string warEndedKey = LanguageManager.Instance.GetValue("JOIN_TO_BLOCK_WAR_AI_DESCRIPTION");
                HintNotification blockWarDestroyed = new HintNotification(warEndedKey, newMember.Country.interialName, otherPlayerInWar.Country.interialName);
                blockWarDestroyed.DontNeedLocalization = true;
                notificationCenter.PushNotification(blockWarDestroyed);
            }
        }
    }

    /// <summary>
    /// Ends a war after the player's decision, only when it is a player war. The description is
    /// formatted with the newcomer's name as {0} and the opponent's name as {1}.
    /// </summary>
    public void EndWarByJointToBlockByPlayerDecision(War currentWar, GlobalPlayer newMember)
    {
        if (currentWar.IsPlayerWar)
        {
            WarManager warManager = GlobalManager.Instance.war;
            currentWar.WarEnd(false, true);
            warManager.EndWar(currentWar);
            GlobalPlayer otherPlayerInWar = currentWar.AttackersLider == newMember ? currentWar.DefendersLider : currentWar.AttackersLider;
            string warEndedKey = LanguageManager.Instance.GetValue("JOIN_TO_BLOCK_END_ALL_WARS");
            string warEndedDesc = LanguageManager.Instance.GetValue("JOIN_TO_BLOCK_WITH_HUMAN_DESCRIPTION");
            warEndedDesc = string.Format(warEndedDesc, newMember.Country.interialName, otherPlayerInWar.Country.interialName);
            UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, warEndedKey, warEndedDesc, UiPopupSetupManager.PopupType.blockJoinInWar);
        }
    }

    /// <summary>
    /// Reports a refused creation or invitation with a hint notification carrying the candidate's
    /// name. When the leader is the local player, a popup also opens with the fail sound. Add mode
    /// needs a block, since its name goes into the notification.
    /// </summary>
    private void RefuseToJoinPopup(GlobalPlayer leader, GlobalPlayer member, bool inBlockCreateMode, Block block)
    {
        NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;
        HintsLocalization hintsLocalization = notificationCenter.HintsLocalizationKeys;
        string notificationText = string.Empty;
        string popUpHeadText = LanguageManager.Instance.GetValue("BLOCK");
        HintNotification notification = null;

        if (inBlockCreateMode)
        {
            notificationText = string.Format(LanguageManager.Instance.GetValue(hintsLocalization.CreatingBlockFailed), member.Country.interialName);
            notification = new HintNotification(notificationText, member.Country.interialName, null);
        }
        else
        {
            notificationText = string.Format(LanguageManager.Instance.GetValue(hintsLocalization.AddingToBlockFailed), member.Country.interialName);
            notification = new HintNotification(notificationText, member.Country.interialName, block.BlockName);
        }
        notification.DontNeedLocalization = true;
        notificationCenter.PushNotification(notification);
        if (leader == GlobalManager.Instance.Player)
        {
            UnityUiRoot.Instance.PopupWindow.SetupOpenSound(GlobalManager.Instance.SoundManager.OfferFailSound);
            UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, popUpHeadText, notificationText, UiPopupSetupManager.PopupType.empty, blockIcon: blockIcon);
        }
    }

    /// <summary>
    /// Adds a member to an existing block. It returns false if the member already has a block, or
    /// if the roll fails, which also starts the leader's cooldown and reports the refusal. Wars are
    /// handled first. RelationBlock for the member's pair with each current player is then set to
    /// the leader value or the member value, before JoinMember, so only existing players are
    /// covered. The member then receives the leader's wars, and WarManager and listeners are told.
    /// </summary>
    public bool JoinPlayerToBlock(GlobalPlayer member, Block block, bool ignoreProbability = true)
    {
        if (member.MemberOfBlock != null)
        {
            return false;
        }
        if (!ignoreProbability && !CheckForSuccess(block.Leader, member))
        {
            block.Leader.DayWhenJoiningToBlockWillBeAvailable = GlobalManager.Instance.timer.GetCurentTime() + CooldownAfterInvitationFailure;
            RefuseToJoinPopup(block.Leader, member, false, block);
            return false;
        }
        if (block.Leader == GlobalManager.Instance.Player)
        {
            SoundsManager sounds = GlobalManager.Instance.SoundManager;
            if (sounds != null)
            {
                sounds.PlaySound(sounds.OfferSuccessSound);
            }
        }

        HandleNewMemberWars(block.Leader, member);
        RelationManager relMenager = GlobalManager.Instance.relations;
        for (int i = 0; i < block.PlayersInBlock.Count; i++)
        {
            RelationMod relationClass = relMenager.GetRelationClass(member.ID, block.PlayersInBlock[i].ID);
            if (relationClass != null)
            {
                if (block.PlayersInBlock[i] == block.Leader)
                {
                    relationClass.RelationBlock = relMenager.joinLeaveBlockRelationsLeader;
                }
                else
                {
                    relationClass.RelationBlock = relMenager.joinLeaveBlockRelationsMember;
                }
            }
        }
        block.JoinMember(member, false);
        AddRunningWars(block.Leader, member);
        GlobalManager.Instance.war.CountryJointToBlock(member);
        NotifyBlockChange(member, block);
        return true;
    }
    /// <summary>
    /// Removes every member except the leader, starting from the end of the list. When fewer than
    /// two players remain, LeavePlayerFromBlock destroys the block and empties the list, so the
    /// index is checked against the current count at each step. isGameLoad silences notifications.
    /// </summary>
    public void DestroyBlockAndRemoveMembers(Block blockToDestroy, bool isGameLoad = false)
    {
        if (blockToDestroy == null)
        {
            return;
        }
        GlobalPlayer capital = blockToDestroy.Leader;
        if (capital == null)
        {
            return;
        }
        List<GlobalPlayer> membersInBlock = blockToDestroy.PlayersInBlock;
        for (int i = membersInBlock.Count - 1; i >= 0; i--)
        {
            if (i >= membersInBlock.Count)
            {
                break;
            }
            GlobalPlayer member = membersInBlock[i];
            if (member != null && member != capital)
            {
                LeavePlayerFromBlock(member, blockToDestroy, isGameLoad);
            }
        }
    }
    /// <summary>
    /// Removes a player from the given block; returns false when the player belongs to no block. A
    /// leaving leader destroys the whole block. A leaving member loses its running wars and its spy
    /// relation with the leader, and its RelationBlock with the others is reset to zero. Unless
    /// silent, the leader runs the afterLeaveBlock hidden program. WarManager and listeners are
    /// told in both cases.
    /// </summary>
    public bool LeavePlayerFromBlock(GlobalPlayer leavingPlayer, Block block, bool dontShowAnyNotifications = false)
    {
        if (leavingPlayer.MemberOfBlock == null)
        {
            return false;
        }
        // Leader is read before either branch changes the block, for the final CountryLeaveBlock
        // call.
        GlobalPlayer playerToScorePointPanelty = block == null ? null : block.Leader;
        if (block.Leader == leavingPlayer)
        {
            DestroyBlock(block, dontShowAnyNotifications);
        }
        else
        {
            leavingPlayer.RunningWars.Clear();
            GlobalManager.Instance.relations.ClearSpyBlockRelation(block.Leader, leavingPlayer);
            GlobalManager.Instance.war.CountryLeaveBlock(leavingPlayer, block.Leader);
            block.LeaveMember(leavingPlayer, !dontShowAnyNotifications);
            for (int i = 0; i < block.PlayersInBlock.Count; i++)
            {
                RelationMod relationClass = GlobalManager.Instance.relations.GetRelationClass(leavingPlayer.ID, block.PlayersInBlock[i].ID);
                if (relationClass != null)
                {
                    relationClass.RelationBlock = 0;
                }
                if (block.PlayersInBlock[i] == block.Leader && !dontShowAnyNotifications)
                {
                    GlobalManager.Instance.programs.ImplememntHiddenProgram(leavingPlayer, block.PlayersInBlock[i], Program.ProgramType.afterLeaveBlock);
                }
            }
            block.Leader.Economy.HDI.RecalculateHdiFromBlock();
            // A block with fewer than two players left is dissolved; otherwise the local player,
            // if still inside, gets a popup about the departure.
            if (block.PlayersInBlock.Count < 2)
            {
                DestroyBlock(block, dontShowAnyNotifications);
            }
            else
            {
                if (block.IsPlayerInBlock(GlobalManager.Instance.Player))
                {
                    if (MainMenu.Instance != null && leavingPlayer != GlobalManager.Instance.Player && !dontShowAnyNotifications)
                    {
                        if (UnityUiRoot.Instance != null)
                        {
                            if (UnityUiRoot.Instance.PopupWindow != null)
                            {
                                string headKey = LanguageManager.Instance.GetValue("BLOCK");
                                string text = string.Format("{0} {1}", leavingPlayer.Country.interialName, LanguageManager.Instance.GetValue(this.leaveBlockKEY));
                                UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, headKey, text, UiPopupSetupManager.PopupType.blockDismist);
                            }
                        }
                    }
                }
            }
        }
        GlobalManager.Instance.war.CountryLeaveBlock(leavingPlayer, playerToScorePointPanelty);
        NotifyBlockChange(leavingPlayer, block);
        return true;
    }

    /// <summary>
    /// Rolls in 0..100 with both ends possible and succeeds when the roll is at most the
    /// probability: 100 always succeeds, and 0 succeeds only on a roll of exactly 0.
    /// </summary>
    public bool CheckForSuccess(GlobalPlayer initiator, GlobalPlayer newMember)
    {
        float probability = GetSuccessProbability(initiator, newMember);
        float rand = UnityEngine.Random.Range(0f, 100f);
        return rand <= probability;
    }

    /// <summary>
    /// Dissolves a block. If the local player is in it, every integrator is stopped, reset to ready
    /// and enabled, and ActiveIntegrators is emptied. Unless silent, a popup names the block.
    /// Players then leave one at a time from the end of the list, and each leaver's RelationBlock
    /// with those still inside is reset. When the leaver is the leader, the remaining players run
    /// afterLeaveBlock with it. Finally relations are updated for the leader and the block is
    /// unlisted.
    /// </summary>
    private void DestroyBlock(Block block, bool dontShowAnyNotifications = false)
    {
        if (block == null)
        {
            return;
        }
        if (block.IsPlayerInBlock(GlobalManager.Instance.Player))
        {
            for (int i = ActiveIntegrators.Count - 1; i >= 0; i--)
            {
                BlockIntergrator currentIntegrator = ActiveIntegrators[i];
                currentIntegrator.OnStop();
                currentIntegrator.CurrState = BlockIntergrator.State.ready;
                ActiveIntegrators.RemoveAt(i);
            }

            for (int i = 0; i < Integrators.Count; i++)
            {
                Integrators[i].OnStop();
                Integrators[i].IsEnabled = true;
                Integrators[i].CurrState = BlockIntergrator.State.ready;
            }
        }
        if (!dontShowAnyNotifications)
        {
            if (UnityUiRoot.Instance != null)
            {
                if (UnityUiRoot.Instance.PopupWindow != null)
                {
                    string headKey = LanguageManager.Instance.GetValue("BLOCK");
                    string text = string.Format("{0} {1}", block.BlockName, LanguageManager.Instance.GetValue(blockDestroyedKEY));
                    UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, headKey, text, UiPopupSetupManager.PopupType.blockDestroyed);
                }
            }
        }
        RelationManager relMenager = GlobalManager.Instance.relations;
        // This loop ends only if LeaveMember removes the player from PlayersInBlock; otherwise the
        // same last player is taken again.
        while (block.PlayersInBlock.Count > 0)
        {
            GlobalPlayer leavingPlayer = block.PlayersInBlock[block.PlayersInBlock.Count - 1];
            block.LeaveMember(leavingPlayer, !dontShowAnyNotifications);
            for (int i = 0; i < block.PlayersInBlock.Count; i++)
            {
                RelationMod relationClass = relMenager.GetRelationClass(block.PlayersInBlock[i].ID, leavingPlayer.ID);
                if (relationClass != null)
                {
                    relationClass.RelationBlock = 0;
                }
                if (leavingPlayer == block.Leader && !dontShowAnyNotifications)
                {
                    GlobalManager.Instance.programs.ImplememntHiddenProgram(
                    block.PlayersInBlock[i], leavingPlayer, Program.ProgramType.afterLeaveBlock);
                }
            }
        }
        GlobalManager.Instance.relations.UpdateRelationsAfterChangeBlockLeader(block.Leader);
        blocks.Remove(block);
    }
    /// <summary>
    /// Silently destroys every block, walking backwards because destruction can unlist the block
    /// being visited. It then resets all integrators to ready and forgets the active ones.
    /// </summary>
    public void ClearManager()
    {
        for (int i = Blocks.Count - 1; i >= 0; i--)
        {
            Block block = Blocks[i];
            DestroyBlockAndRemoveMembers(block, true);
        }
        Blocks.Clear();
        for (int i = 0; i < Integrators.Count; i++)
        {
            Integrators[i].OnStop();
            Integrators[i].CurrState = BlockIntergrator.State.ready;
        }
        ActiveIntegrators.Clear();
    }

    /// <summary>
    /// Rebuilds state from loaded data. Blocks come first, so players, including the local player,
    /// point at their blocks before integrators are restored. Each saved integrator is matched by
    /// id to an existing one, which takes its days, enabled flag and state; unmatched ids are
    /// ignored. If the local player is in a block, active integrators are recreated and activated
    /// again with false. Active, implementing and cooling integrators are tracked, and an
    /// implementing one becomes CurrentBlockIntegrator.
    /// </summary>
    public void LoadValues(BlockManagerData blockData)
    {
        ClearManager();
        List<Block> blocksList = blockData.BlockList;
        for (int i = 0; i < blocksList.Count; i++)
        {
            SetMembersReferences(blocksList[i]);
            Blocks.Add(blocksList[i]);
            blocksList[i].ReloadPlayersReference();
        }
        List<BlockIntergrator> integratorsList = blockData.IntegratorsList;
        GlobalPlayer player = GlobalManager.Instance.Player;
        Block playerBlock = player.MemberOfBlock;
        for (int i = 0; i < integratorsList.Count; i++)
        {
            BlockIntergrator currentIntegrator = Integrators.Find(tmpIntegrator => tmpIntegrator.id == integratorsList[i].id);
            if (currentIntegrator != null)
            {
                currentIntegrator.DayWhenBeReactivte = integratorsList[i].DayWhenBeReactivte;
                currentIntegrator.DayWhenInplemneted = integratorsList[i].DayWhenInplemneted;
                currentIntegrator.IsEnabled = integratorsList[i].IsEnabled;
                currentIntegrator.CurrState = integratorsList[i].CurrState;
                currentIntegrator.CurrentBlock = playerBlock;
                if (playerBlock != null)
                {
                    if (integratorsList[i].CurrState == BlockIntergrator.State.active)
                    {
                        currentIntegrator.CurrentBlock = playerBlock;
                        currentIntegrator.OnCreate();
                        CalculateBonusIntegrator(currentIntegrator);
                        currentIntegrator.OnActivation(false);
                        CalculateBonusIntegrator(currentIntegrator);
                        ActiveIntegrators.Add(currentIntegrator);
                    }
                    else if (integratorsList[i].CurrState == BlockIntergrator.State.inplementing)
                    {
                        ActiveIntegrators.Add(currentIntegrator);
                        CurrentBlockIntegrator = currentIntegrator;
                    }
                    else if (integratorsList[i].CurrState == BlockIntergrator.State.cooldown)
                    {
                        ActiveIntegrators.Add(currentIntegrator);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Regenerates every block's name through GenerateName.
    /// </summary>
    public void RefreshNames()
    {
        for (int i = 0; i < Blocks.Count; i++)
        {
            Blocks[i].GenerateName();
        }
    }

    /// <summary>
    /// The new lists hold the same Block and BlockIntergrator objects, so later adds or removals in
    /// this manager do not alter the snapshot's lists.
    /// </summary>
    public BlockManagerData GetManagerSaveState()
    {
        return new BlockManagerData
        {
            BlockList = new List<Block>(Blocks),
            IntegratorsList = new List<BlockIntergrator>(Integrators)
        };
    }

    /// <summary>
    /// Reads a BlockManagerData in the layout that SaveObject writes; LoadValues applies it.
    /// </summary>
    internal BlockManagerData LoadObject(System.IO.BinaryReader reader)
    {
        BlockManagerData managerData = new BlockManagerData();
        managerData.LoadObject(reader);
        return managerData;
    }

    /// <summary>
    /// Writes the current blocks and integrators through BlockManagerData.SaveObject.
    /// </summary>
    internal void SaveObject(System.IO.BinaryWriter writer)
    {
        BlockManagerData managerData = new BlockManagerData();
        managerData.BlockList = new List<Block>(Blocks);
        managerData.IntegratorsList = new List<BlockIntergrator>(Integrators);
        managerData.SaveObject(writer);
    }

    /// <summary>
    /// Points each listed player's MemberOfBlock at this block.
    /// </summary>
    private void SetMembersReferences(Block block)
    {
        if (block == null)
        {
            return;
        }
        for (int i = 0; i < block.PlayersInBlock.Count; i++)
        {
            block.PlayersInBlock[i].MemberOfBlock = block;
        }
    }

    /// <summary>
    /// Snapshot of blocks and integrators in two forms: ISerializable entries keyed by index, and a
    /// binary stream. Blocks without a leader are dropped when writing.
    /// </summary>
    [Serializable]
    public class BlockManagerData : ISerializable
    {
        public List<Block> BlockList { get; set; }
        public List<BlockIntergrator> IntegratorsList { get; set; }

        private const string BLOCKS_COUNT = "BLOCKS_COUNT";
        private const string BLOCK_NR = "BLOCK_NR_{0}";

        private const string INTEGRATORS_COUNT = "INTEGRATORS_COUNT";
        private const string INTEGRATOR = "INTEGRATOR_{0}";

        public BlockManagerData() { }
        /// <summary>
        /// Reads the block count, then entries BLOCK_NR_0 onward, skipping null blocks; integrators
        /// are read the same way under their own keys.
        /// </summary>
        public BlockManagerData(SerializationInfo info, StreamingContext context)
        {
            BlockList = new List<Block>();
            int listCount = info.GetInt32(BLOCKS_COUNT);
            for (int i = 0; i < listCount; i++)
            {
                Block currentBlock = (Block)info.GetValue(string.Format(BLOCK_NR, i.ToString()), typeof(Block));
                if (currentBlock != null)
                {
                    BlockList.Add(currentBlock);
                }
            }
            int integratorsCount = info.GetInt32(INTEGRATORS_COUNT);
            IntegratorsList = new List<BlockIntergrator>();
            for (int i = 0; i < integratorsCount; i++)
            {
                BlockIntergrator currentBlock = (BlockIntergrator)info.GetValue(string.Format(INTEGRATOR, i.ToString()), typeof(BlockIntergrator));
                IntegratorsList.Add(currentBlock);
            }
        }

        /// <summary>
        /// Keys are numbered over the filtered list: if the second of three blocks has no leader,
        /// the other two are stored as BLOCK_NR_0 and BLOCK_NR_1 so the reader finds contiguous
        /// keys.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (BlockList == null)
            {
                return;
            }
            List<Block> data = BlockList.FindAll(obj => obj != null && obj.Leader != null);
            int count = data.Count;
            info.AddValue(BLOCKS_COUNT, count);
            for (int i = 0; i < count; i++)
            {
                info.AddValue(string.Format(BLOCK_NR, i.ToString()), data[i]);
            }
            int integratorsCount = IntegratorsList.Count;
            info.AddValue(INTEGRATORS_COUNT, integratorsCount);
            for (int i = 0; i < integratorsCount; i++)
            {
                info.AddValue(string.Format(INTEGRATOR, i.ToString()), IntegratorsList[i]);
            }
        }

        
        /// <summary>
        /// Binary form: the block count and each block's own data, then the integrator count and
        /// each integrator's data. LoadObject reads them in this order.
        /// </summary>
        internal void SaveObject(System.IO.BinaryWriter writer)
        {
            if (BlockList == null)
                return;

            List<Block> data = BlockList.FindAll(obj => obj != null && obj.Leader != null);
            int count = data.Count;
            writer.Write(count);

            for (int i = 0; i < count; i++)
            {
                data[i].SaveObject(writer);
            }

            int integratorsCount = IntegratorsList.Count;
            writer.Write(integratorsCount);
            for (int i = 0; i < integratorsCount; i++)
            {
                IntegratorsList[i].SaveObject(writer);
            }
        }

        /// <summary>
        /// Mirrors SaveObject: fresh Block and BlockIntergrator objects load themselves from the
        /// reader in the order they were written.
        /// </summary>
        internal void LoadObject(System.IO.BinaryReader reader)
        {
            BlockList = new List<Block>();

            int listCount = reader.ReadInt32();
            for (int i = 0; i < listCount; i++)
            {
                Block currentBlock = new Block();
                currentBlock.LoadObject(reader);
                if (currentBlock != null)
                {
                    BlockList.Add(currentBlock);
                }
            }
            int integratorsCount = reader.ReadInt32();
            IntegratorsList = new List<BlockIntergrator>();
            for (int i = 0; i < integratorsCount; i++)
            {
                BlockIntergrator currentBlock= new BlockIntergrator();
                currentBlock.LoadObject(reader);
                IntegratorsList.Add(currentBlock);
            }
        }
    }

    /// <summary>
    /// Values that ShowBlockWindow collects for the join window. They are the players and
    /// operation, the block, current and required relation, and the military ratio. The owned and
    /// needed army, join and upkeep costs, joining cooldown day, and whether the operation may be
    /// applied are also included.
    /// </summary>
    public class BlockOperationData
    {
        public GlobalPlayer playerWhoWantBlockOpertion;
        public GlobalPlayer playerMemberOfBlock;
        public BlockOperation operationType;
        public Block block;
        public float relation;
        public float requireRelation;
        public float militarySupremancy;
        public float requireMilitarySupremancy;
        public int ownedArmy;
        public int neededArmy;
        public int joinMoneyCost;
        public int joinApCost;
        public int maintanceMoneyCost;
        public int maintanceApCost;
        public int dayWhenJoiningBeAviable;
        /// <summary>
        /// Starts false; ShowBlockWindow sets it on every call.
        /// </summary>
        private bool allowToApplyOperation = false;
        public bool AllowToApplyOperation
        {
            get
            {
                return allowToApplyOperation;
            }

            set
            {
                allowToApplyOperation = value;
            }
        }
    }
}
