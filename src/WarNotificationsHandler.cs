/*
 * Pushes and tracks war-related notifications for the human player: running wars, supported riots,
 * war exhaustion, high warmonger scores of every country, terrorism preparations and terror
 * triggers. FastUpdate scans the human player's running wars and the supported-riot list, and
 * DailyUpdate checks war exhaustion and warmonger levels. Terrorism notifications arrive through
 * events subscribed in the constructor on each Terrorism entry. Wars and countries are looked up
 * in their collections before a notification is pushed, so one that is already tracked is not
 * notified again. Entries are dropped once expired or once their war is gone, and OnDestroy
 * removes the terrorism subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;

public class WarNotificationsHandler : NotificationHandlerBase {

    LinkedList<WarNotification> warNotifications = new LinkedList<WarNotification>();
    Dictionary<TerrorismManager.TerrorismPreparation, TerroristsFoundNotification> terrorismPreparationDictionary = new Dictionary<TerrorismManager.TerrorismPreparation, TerroristsFoundNotification>();
    Dictionary<TerrorismManager, TerrorTriggerNotification> terrorismTriggerNotifications = new Dictionary<TerrorismManager, TerrorTriggerNotification>();
    List<WarNotification> supportedRiotsNotifications = new List<WarNotification>();
    LinkedList<HighWarmongerNotification> hightWarmongerNotifications = new LinkedList<HighWarmongerNotification>();

    public WarNotificationsHandler() {
        SetReferences();
        // Handlers are attached before LoadNotificationsAfterLoad is called on each manager, so
        // any events raised during that call already reach this handler.
        for (int i = 0; i < Terrorism.Count; i++) {
            Terrorism[i].OnNewPreparation += OnNewTerrorismPreparation;
            Terrorism[i].OnTriggerToggle += this.OnTerrorismTriggerToggle;
            Terrorism[i].LoadNotificationsAfterLoad();
        }
    }

    public override void FastUpdate() {
        HandleRunningWars();
        HandleRunningSupportedRiots();

    }
    public override void DailyUpdate() {
        HandleWarNotification(IconNotificationType.WAR_EXHAUSTION, WarExhaustionIsHigh);
        for (int i = 0; i < CurrentGlobalManager.Countries.Gplayers.Count; i++) {
            int requiredParameterValue;
            // Human players are measured against HighWarmonger, AI players against
            // HighWarmongerForAi.
            if (CurrentGlobalManager.Countries.Gplayers[i].IsHumanPlayer) requiredParameterValue = Conditions.HighWarmonger;
            else requiredParameterValue = Conditions.HighWarmongerForAi;
            if (CurrentGlobalManager.Countries.Gplayers[i].BadBoy.ParameterValue >= requiredParameterValue) {
                // Trace: a country above its threshold with no tracked notification gets one
                // pushed and stored; if that notification later expires while the country is still
                // above, it is removed here, and the next daily pass pushes a new one.
                HighWarmongerNotification foundWarmonger = GetWarmongerNotification(CurrentGlobalManager.Countries.Gplayers[i]);
                if (foundWarmonger == null) {
                    HighWarmongerNotification warmonger = new HighWarmongerNotification(CurrentGlobalManager.Countries.Gplayers[i]);
                    CurrentNotificationCenter.PushNotification(warmonger);
                    hightWarmongerNotifications.AddLast(warmonger);
                }
                else {
                    if (foundWarmonger.HasExpired) {
                        hightWarmongerNotifications.Remove(foundWarmonger);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A riot war that already has a war notification adds nothing; otherwise one is created,
    /// unless the war has no theatre, and it is also kept in the riot list so
    /// HandleRunningSupportedRiots can expire it.
    /// </summary>
    public void AddSupportedRiotNotification(War war) {
        WarNotification not = GetWarNotification(war);
        if (not == null) {
            not = CreateWarNotification(war);
            if (not != null) supportedRiotsNotifications.Add(not);
        }
    }

    void HandleWarNotification(IconNotificationType iconType, NotificationHandlerBase.CheckCondition conditionCheck) {
        HandleSingleNotification(GameNotificationCategory.WAR, iconType, conditionCheck);
    }

    void OnTerrorismTriggerToggle(TerrorismManager terrorismManager) {
        TerrorTriggerNotification notTemp;
        // TryGetValue leaves notTemp null when the manager has no entry; running with no entry
        // pushes one, stopped with an entry expires and forgets it, and the other two cases do
        // nothing.
        terrorismTriggerNotifications.TryGetValue(terrorismManager, out notTemp);
        if (notTemp == null) {
            if (terrorismManager.TerrorIsRunning) {
                notTemp = new TerrorTriggerNotification(terrorismManager);
                CurrentNotificationCenter.PushNotification(notTemp);
                terrorismTriggerNotifications.Add(terrorismManager, notTemp);
            }
        }
        else {
            if (terrorismManager.TerrorIsRunning == false) {
                notTemp.HasExpired = true;
                terrorismTriggerNotifications.Remove(terrorismManager);
            }
        }
    }

    void HandleRunningWars() {
        for (int i = 0; i < HumanPlayer.RunningWars.Count; i++) {
            TheatreOfWar theatre = HumanPlayer.RunningWars[i].Theatre;
            // Internal wars are notified only once their theatre exists and has started; all other
            // wars go straight to the lookup.
            if (HumanPlayer.RunningWars[i].IsInternalWar && (theatre == null || theatre.TheatreState != TheatreOfWar.State.WasStarted))
                continue;
            WarNotification foundWarNotification = GetWarNotification(HumanPlayer.RunningWars[i]);
            if (foundWarNotification == null) {
                CreateWarNotification(HumanPlayer.RunningWars[i]);
            }
            else {
                // An expired notification is only forgotten, so a war still running gets a fresh
                // one on the next tick; a notification whose war is gone is marked expired before
                // removal.
                if (foundWarNotification.HasExpired) warNotifications.Remove(foundWarNotification);
                else
                    if (foundWarNotification.CurrentWar == null) {
                        foundWarNotification.HasExpired = true;
                        warNotifications.Remove(foundWarNotification);
                    }
            }
        }
    }

    void HandleRunningSupportedRiots() {
        // Removal is by index inside the loop, so i is stepped back to avoid skipping the element
        // that shifts into slot i.
        for (int i = 0; i < supportedRiotsNotifications.Count; i++) {
            WarNotification not = supportedRiotsNotifications[i];
            if (not.HasExpired || not.CurrentWar == null) {
                not.HasExpired = true;
                supportedRiotsNotifications.RemoveAt(i);
                warNotifications.Remove(not);
                i--;
            }
        }
    }

    WarNotification CreateWarNotification(War war) {
        // A war without a theatre gets nothing and nothing is recorded, so HandleRunningWars tries
        // again on later ticks.
        if (war.Theatre == null) return null;
        IconNotificationType iconType = IconNotificationType.WAR_ICON;
        // Internal wars take precedence over terror wars when both flags are set.
        if (war.IsInternalWar) iconType = IconNotificationType.REBELS_FIGHT;
        else if (war.IsTerrorWar) iconType = IconNotificationType.TERROSISM_FIGHT;
        WarNotification warNotification = new WarNotification(war, iconType);
        CurrentNotificationCenter.PushNotification(warNotification);
        warNotifications.AddLast(warNotification);
        return warNotification;
    }

    WarNotification GetWarNotification(War war) {
        // Returns the first notification whose CurrentWar equals war, found by scanning the whole
        // list.
        foreach (WarNotification wn in warNotifications) if (wn.CurrentWar == war) return wn;
        return null;
    }

    HighWarmongerNotification GetWarmongerNotification(GlobalPlayer badBoy) {
        foreach (HighWarmongerNotification hwn in hightWarmongerNotifications) if (hwn.TargetPlayer == badBoy) return hwn;
        return null;
    }

    void HandleTerroristsPreparation() {

    }
    #region NotificationTypes
    void OnNewTerrorismPreparation(TerrorismManager.TerrorismPreparation newPreparation) {
        TerroristsFoundNotification newNotification = null;
        newNotification = new TerroristsFoundNotification(newPreparation);
        // Dictionary.Add throws if the same preparation object is raised twice.
        terrorismPreparationDictionary.Add(newPreparation, newNotification);
        CurrentNotificationCenter.PushNotification(newNotification);
    }
    bool WarExhaustionIsHigh() {
        return HumanPlayer.WarExhaustion.ParameterValue >= Conditions.HighWarExhaustion;
    }
    bool WarmongerIsHigh() {
        return HumanPlayer.BadBoy.ParameterValue >= Conditions.HighWarmonger;
    }
    bool TerrorIsRunning() {
        for (int i = 0; i < Terrorism.Count; i++) {
            if (Terrorism[i].TerrorIsRunning) return true;
        }
        return false;
    }
    /// <summary>
    /// Removes the two subscriptions made in the constructor, skipping a null list and null
    /// entries.
    /// </summary>
    public void OnDestroy() {
        if (Terrorism != null) {
            for (int i = 0; i < Terrorism.Count; i++) {
                if (Terrorism[i] != null) {
                    Terrorism[i].OnNewPreparation -= OnNewTerrorismPreparation;
                    Terrorism[i].OnTriggerToggle -= this.OnTerrorismTriggerToggle;
                }
            }
        }
    }
    #endregion
}
