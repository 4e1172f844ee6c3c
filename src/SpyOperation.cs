/*
 * Decides the outcome of a spy operation when it activates and reports it. OnActivation checks
 * CanBeActivate, rolls the fail chance from GetChanceToFailUseByPlayer, and then takes one of two
 * paths. The fail path raises the initiator's BadBoy, starts a hidden relation program and shows a
 * fail popup. The success path applies the process effects, with stock-disabling effects getting
 * their own probability roll against a curve, and shows a success popup. Popups appear only when
 * the human player is the initiator or the target, and OnEnd calls ApplyEnd on the process
 * effects.
 */
using UnityEngine;


/// <summary>
/// Типовая операция шпионажа
/// </summary>
[System.Serializable]
public class SpyOperation : Program
{
    /// <summary>
    /// Отрицательная взаимная отношения сторон ПОСЛЕ ПРОВАЛА ОПЕРАЦИИ
    /// </summary>
    [SerializeField] protected float loseRelationAfterFail;

    /// <summary>
    /// Насколько испортить отношение с другими игроками в случае провала
    /// </summary>
    [SerializeField] protected int badBoyAfterFail;

    [SerializeField] protected float extraValue;

    /// <summary>
    /// Только для редактора: визуализация отношений для операции
    /// </summary>
    [SerializeField]
    private bool editorVisSpy = false;


    public float LoseRelationAfterFail
    {
        get { return loseRelationAfterFail; }
        set { loseRelationAfterFail = value; }
    }

    public int BadBoyAfterFail
    {
        get { return badBoyAfterFail; }
        set { badBoyAfterFail = value; }
    }

    public float ExtraValue
    {
        get { return extraValue; }
        set { extraValue = value; }
    }

    public bool EditorVisSpy
    {
        get { return editorVisSpy; }
        set { editorVisSpy = value; }
    }

    /// <summary>
    /// Looked up through GlobalManager on each access; ShowSuccessPopup uses it only to read
    /// localization keys.
    /// </summary>
    private NotificationCenter GameNotifications { get { return GlobalManager.Instance.notificationCenter; } }


    /// <summary>
    /// Returns the fail percentage for this operation when run by player. It takes the base
    /// chanceToFail, adds the succesMod of the first OperationSucessMods entry whose operationName
    /// equals ProgramId, and clamps the sum to 0..100. Example: base 40 with a mod of -15 gives 25,
    /// while base 90 with a mod of +20 gives 110, which is clamped to 100.
    /// </summary>
    public int GetChanceToFailUseByPlayer(GlobalPlayer player)
    {
        var mod = player.OperationSucessMods.Find(opr => opr.operationName == this.ProgramId);
        int chance = this.chanceToFail;
        if (mod != null)
            chance += mod.succesMod;

        return Mathf.Clamp(chance, 0, 100);
    }

    #region SpyFail
    /// <summary>
    /// Fail path: adds badBoyAfterFail to the initiator's BadBoy, then starts the hidden
    /// afterSpyFailRelation program between initiator and target, then shows the fail popup.
    /// </summary>
    private void SpyOperationFail(GlobalPlayer player, GlobalPlayer other)
    {
        player.BadBoy.ParameterValue += badBoyAfterFail;

        Program edi = GlobalManager.Instance.programs.GetProgram(5);
        // The first effect of the program returned by GetProgram(5) is overwritten with this
        // operation's loseRelationAfterFail before ImplememntHiddenProgram is called, so that
        // value is in place when the call runs. The write changes that shared program object on
        // every failure of any spy operation.
        edi.Effects[0].Value = loseRelationAfterFail;
        GlobalManager.Instance.programs.ImplememntHiddenProgram(player, other, Program.ProgramType.afterSpyFailRelation);

        ShowFailPopup(player, other);
    }

    private void ShowFailPopup(GlobalPlayer player, GlobalPlayer other)
    {
        // Nothing is shown when the human player is neither side of the operation.
        GlobalPlayer humanPlayer = GlobalManager.Instance.Player;
        bool isPlayerTheInitiator = player == humanPlayer;
        bool isPlayerTheTarget = other == humanPlayer;
        if (isPlayerTheInitiator || isPlayerTheTarget)
        {
            ProgramManager manager = GlobalManager.Instance.programs;
            LanguageManager lm = LanguageManager.Instance;
            string title = lm.GetValue(manager.SpyOperationFailedTitleKey);
            string message = string.Empty;
            Sprite spr = this.IconSprite;
            string confirmFocusButtonText = Name;
            string additionalText = null;

            if(isPlayerTheInitiator)
            {
                message = lm.GetValue(manager.PlayerSpyOperationFailMessageKey);
                // Initiator's view: {0} is the target country and {1} the operation name.
                message = string.Format(message, other.Country.interialName, confirmFocusButtonText);
            }
            else
            {
                message = lm.GetValue(manager.SpyOperationFailAgainstPlayerMessageKey);
                message = string.Format(message, player.Country.interialName, confirmFocusButtonText);
                // Only the human target gets the extra FOCUS button text.
                additionalText = LanguageManager.Instance.GetValue("FOCUS");
            }

            UnityUiRoot.Instance.PopupWindow.SetupOpenSound(GlobalManager.Instance.SoundManager.SpyFailSound);
            UiWindowsManager.PopupDescription popup = UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, title, message, UiPopupSetupManager.PopupType.empty, true, IconSprite, additionalText);
            // In both views this action moves the camera to the initiator's capital, not the
            // target's.
            popup.ActionAtPopupNo = delegate ()
            {
                ScrollToPlayer(player);
            };
            
        }
     
    }

    #endregion SpyFail

    #region SpyEndingLogic

    /// <summary>
    /// Rolls success for a finished process. For spyMakeCoreProvince the fail chance is lowered by
    /// additionalPercentageForCulture when the selected province's current culture matches the
    /// owner's culture. This subtraction comes after the 0..100 clamp, so the value can drop below
    /// 0. Example: a fail chance of 30 with a bonus of 10 gives 20.
    /// </summary>
    private bool SpyOperationEndWithSuccess(ProgramInProcess programToStart)
    {
        GlobalPlayer owner = programToStart.Owner;
        if (programToStart.CurrentProgram.Type == Program.ProgramType.spyMakeCoreProvince)
        {
            int resultChanse = GetChanceToFailUseByPlayer(owner);
            PlayerProvince provToCulture = programToStart.SelectedProvince;
            if(provToCulture != null)
            {
                Culture cultureForMake = provToCulture.Prov.CurrentCulture;
                if(cultureForMake == owner.GetCulture())
                {
                    resultChanse -= GlobalManager.Instance.programs.additionalPercentageForCulture;                  
                }
            }
            return SpyOperationEndWithSuccess(owner, resultChanse);
        }
        else
            return SpyOperationEndWithSuccess(owner);
    }

    private bool SpyOperationEndWithSuccess(GlobalPlayer owner)
    {
        return SpyOperationEndWithSuccess(owner, GetChanceToFailUseByPlayer(owner));
    }

    /// <summary>
    /// randVal is 0..99 and the roll fails when randVal &lt; failChance. A chance of 30 therefore
    /// fails on 30 of the 100 values, 0 or less never fails, and 100 always fails.
    /// </summary>
    private bool SpyOperationEndWithSuccess(GlobalPlayer owner, int failChance)
    {
        int randVal = Random.Range(0, 100);
        if (randVal < failChance)
            return false;

        return true;
    }

    #endregion SpyEndingLogic

    /// <summary>
    /// Checks by pid, not by this program's own type. spyMakeCoreProvince is refused when the
    /// province currently selected through camSelector is already a core of pA's country.
    /// spyBlockRelation is refused when pB belongs to no block, and every other type passes.
    /// </summary>
    public override bool CanBeImplement(GlobalPlayer pA, GlobalPlayer pB, int pid)
    {
        switch ((ProgramType)pid)
        {
            case Program.ProgramType.spyMakeCoreProvince:
                if (pA.Country.ProvinceInCountryCore(GlobalManager.Instance.camSelector.SelectedProvince.Id))
                    return false;
                break;
            case Program.ProgramType.spyOtherCntRelation:
                break;
            case Program.ProgramType.spyBlockRelation:
                if (pB.MemberOfBlock == null)
                    return false;
                break;
            case Program.ProgramType.spyCreateDissent:
                break;
            case Program.ProgramType.spyLoseArmyMorale:
                break;
            case Program.ProgramType.spyInfluencePolitic:
                break;
            default:
                break;
        }
        
        return true;
    }


    /// <summary>
    /// Returns false with no effect applied when CanBeActivate fails. Otherwise it records WasFail
    /// on the process and returns whether the operation succeeded.
    /// </summary>
    public override bool OnActivation(ProgramInProcess process, bool ignoreProbability = false, bool isLoadGame = false)
    {
        if (!CanBeActivate(process))
            return false;

        //Проверка на удачность завершения операции
        bool success = SpyOperationEndWithSuccess(process);
        // The roll has already been made at this point; ignoreProbability only overrides its
        // result.
        if (ignoreProbability)
            success = true;

        bool isStockSpyDisable = false;
        bool isStockSpySuccess = false;
        if (!success)
        {
            //Операция завершается как "проваленная",
            //присходит нечто нехорошее
            process.WasFail = true;
            SpyOperationFail(process.Owner, process.OtherPlayer);
        }
        else
        {
            string stockResultText = string.Empty;
            //В противном случае - "дерзай!"
            process.WasFail = false;
            for (int i = 0; i < process.Effects.Count; i++)
            {
                // True only while loading a game for effects that ForbiddenEffectsOnLoad marks;
                // ApplyStart then receives false as its last argument.
                bool applyDublicatedEffect = isLoadGame && ForbiddenEffectsOnLoad.IsDoubleEffectForbidden(process.Effects[i]);
                // Stock-disabling effects get their own roll below, but only outside game loading;
                // on load they go through the ordinary branch.
                isStockSpyDisable = HackIsEffectSpyDisableStock(process.Effects[i]);
                if (isStockSpyDisable && !isLoadGame)
                {
                    // ToOtherPlayer decides whose stock exchange the roll is made against: the
                    // process's other player or the owner.
                    GlobalPlayer targetPlayer = process.Effects[i].ToOtherPlayer ? process.OtherPlayer : process.Owner;
                    stockResultText = HackGetSpyDisableStockText(process.Effects[i], targetPlayer, process.Owner, out isStockSpySuccess);
                    // The effect starts only if the stock roll succeeds. A failed stock roll still
                    // leaves the operation a success and only changes the popup text.
                    if(isStockSpySuccess)
                        process.Effects[i].ApplyStart(process.Owner, process.OtherPlayer, null);
                }
                else
                {
                    process.Effects[i].ApplyStart(process.Owner, process.OtherPlayer, null, !applyDublicatedEffect);
                }
            }


            // Achievements are checked only for a human owner. The stock achievement also needs
            // isStockSpySuccess, which keeps the result of the last stock roll in the loop and
            // stays false if none was made.
            if(process.Owner != null && process.Owner.IsHumanPlayer && AchievementsManager.Instance != null)
            {
                AchievementsManager achievementsManager = AchievementsManager.Instance;
                achievementsManager.CheckAchievement(achievementsManager.SuccessfulSpyOperation);
                if(isStockSpySuccess)
                    achievementsManager.CheckAchievement(achievementsManager.SuccessfulStockSpyOperation);
            }
                
            // stockResultText is empty unless a stock effect was rolled in this activation.
            ShowSuccessPopup(process, stockResultText);
        }

        return success;
    }

    #region HackForStockSpy

    /// <summary>
    /// Rolls a value in 0..1 and succeeds when it is at most the curve value at the target's
    /// GlobalStockExchangeValuePercentage; the versus-player curve is used when the target is
    /// human. Example: a curve value of 0.25 makes about one roll in four succeed. On success a
    /// human target gets an OK popup, an AI target hit by an AI gets a hint notification, and an AI
    /// target hit by the human gets neither. The returned localized text is appended to the success
    /// message.
    /// </summary>
    private string HackGetSpyDisableStockText(EffectValue effectValue, GlobalPlayer targetPlayer, GlobalPlayer initiatorPlayer, out bool result)
    {
        float randomValue = UnityEngine.Random.Range(0f, 1f);
        PlayerStockExchange stockExcahnge = targetPlayer.Economy.StockExchange;
        StockExchangeManager manager = stockExcahnge.StockManager;
        float percentage = stockExcahnge.GlobalStockExchangeValuePercentage;
        AnimationCurve curveProbability = targetPlayer.IsHumanPlayer ? manager.SpyDisableStockExchangeProbabilityVsPlayer : manager.SpyDisableStockExchangeProbability;
        float chanceEnd = curveProbability.Evaluate(percentage);

        result = randomValue <= chanceEnd;
        ProgramManager programManager = GlobalManager.Instance.programs;
        LanguageManager languageManager = LanguageManager.Instance;
        if (result) //To disable stockexcahngew
        {
            if(targetPlayer.IsHumanPlayer)
            {
                HackShowPopupVsPlayer(manager, targetPlayer);
            }
            else  //If not player, 
            {
                if(!initiatorPlayer.IsHumanPlayer)
                    HackShowPopupVsAi(manager, targetPlayer);
            }
            return languageManager.GetValue(programManager.SpyDisableStockSuccessKey);
        }
        else //Stock Spy fails
        {
            return languageManager.GetValue(programManager.SpyDisableStockFailKey);
        }
    }

    /// <summary>
    /// Title and text are both formatted with the target's country name as {0}.
    /// </summary>
    private void HackShowPopupVsPlayer(StockExchangeManager stockManager, GlobalPlayer targetPlayer)
    {
        LanguageManager lm = LanguageManager.Instance;
        string title = lm.GetValue(stockManager.PlayerStockExchangeClosedBySpyTitle);
        string msg = lm.GetValue(stockManager.PlayerStockExchangeClosedBySpyText);
        string country = targetPlayer.Country.interialName;
        title = string.Format(title, country);
        msg = string.Format(msg, country);
        UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, title, msg, UiPopupSetupManager.PopupType.empty, true, IconSprite);
    }


    private void HackShowPopupVsAi(StockExchangeManager stockManager, GlobalPlayer targetPlayer)
    {
        LanguageManager lm = LanguageManager.Instance;
        string title = lm.GetValue(stockManager.AiStockExchangeClosedBySpyTitle);
        string country = targetPlayer.Country.interialName;
        // The title passed in is already localized text, and the notification is marked
        // DontNeedLocalization.
        var hintNotification = new HintNotification(title, country, string.Empty);
        hintNotification.DontNeedLocalization = true;
        GlobalManager.Instance.notificationCenter.PushNotification(hintNotification);
    }

    /// <summary>
    /// Matches an effect by its PLAYER_STOCK_EXCHANGE mapping and the exact parameter name
    /// "SpyDisableStock"; a null effect gives false.
    /// </summary>
    private bool HackIsEffectSpyDisableStock(EffectValue effectValue)
    {
        return effectValue != null && 
               effectValue.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_STOCK_EXCHANGE &&
               effectValue.ParameterToModify == "SpyDisableStock";
    }

    #endregion //HackForStockSpy

    /// <summary>
    /// Shown only when a popup window exists and the human player is initiator or target. The title
    /// key is localized at display time, and the message is the localized body, then a space, then
    /// additionalText.
    /// </summary>
    private void ShowSuccessPopup(ProgramInProcess process, string additionalText)
    {
        LanguageManager lm = LanguageManager.Instance;
        bool playerIsInitiator = process.Owner == GlobalManager.Instance.Player;
        bool playerIsTheTarget = process.OtherPlayer == GlobalManager.Instance.Player;

        if(UnityUiRoot.Instance != null && UnityUiRoot.Instance.PopupWindow != null)
        { 
            if ( playerIsTheTarget || playerIsInitiator)
            {
                string title = GameNotifications.HintsLocalizationKeys.SuccessWithSpyOperation;
                string spyName = this.Name;
                string message = string.Empty;
                string langKey =string.Empty;              
                string msgFormat = "{0} {1}";
                if (playerIsTheTarget)
                {
                    langKey = GameNotifications.HintsLocalizationKeys.SuccessWithSpyOperationAgainstHuman;                    
                    message = string.Format(lm.GetValue(langKey), spyName);                    
                }
                else
                {
                    langKey = GameNotifications.HintsLocalizationKeys.SuccessWithHumanSpyOperation;
                    // Initiator's view: {0} is the operation name and {1} the target country.
                    message = string.Format(lm.GetValue(langKey), spyName, process.OtherPlayer.Country.interialName);
                }

                // A human target of spyStockExchangeIncome gets no success popup. The check runs
                // after the message is built, so it only skips the display.
                if (playerIsTheTarget && process.CurrentProgram.Type == ProgramType.spyStockExchangeIncome)
                    return;

                UnityUiRoot.Instance.PopupWindow.SetupOpenSound(GlobalManager.Instance.SoundManager.SpySuccessSound);
                message = string.Format(msgFormat, message, additionalText);
                // The popup lists this program's Effects, shown for the target player.
                UnityUiRoot.Instance.PopupWindow.SetupEffects(this.Effects, process.OtherPlayer);
                UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, lm.GetValue(title), message, UiPopupSetupManager.PopupType.spySuccesOther, true, IconSprite);
            }
        }
    }

    /// <summary>
    /// Does nothing when the player, its capital or camSelector is null.
    /// </summary>
    private void ScrollToPlayer(GlobalPlayer player)
    {
        if(player != null && player.CapialProvince != null)
        {
            var camSelector = GlobalManager.Instance.camSelector;
            if(camSelector != null)
                camSelector.SetTarget(player.CapialProvince.Pos);
        }
    }

    /// <summary>
    /// Calls ApplyEnd on each effect of the process with the same owner and other player that were
    /// used at start.
    /// </summary>
    public override void OnEnd(ProgramInProcess process)
    {
        for (int i = 0; i < process.Effects.Count; i++)
        {
            process.Effects[i].ApplyEnd(process.Owner, process.OtherPlayer);
        }
    }

}
