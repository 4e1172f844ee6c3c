/*
 * Raises one notification for each running program of the human player once that program is in the
 * implementing state. FastUpdate drives the work: HandlePrograms scans the running programs of
 * GlobalManager's player, pushes new notifications to the notification center and records them in
 * a dictionary keyed by program. RemovePrograms then prunes that dictionary. Because of the
 * dictionary, a program is not announced again while its entry remains. The listed spy, relation
 * and help types go out under the diplomatic category and all others under the program category.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgramNotificationsHandler : NotificationHandlerBase {

    Dictionary<ProgramInProcess, ProgramNotification> programNotificationsDictionary = new Dictionary<ProgramInProcess, ProgramNotification>();

    public ProgramNotificationsHandler() {
        SetReferences();
    }

    public override void FastUpdate() {
        HandlePrograms();
    }

    void HandlePrograms() {
        // Before a player exists nothing is scanned, and the dictionary is not pruned either.
        if (GlobalManager.Instance.Player == null) return;

        List<ProgramInProcess> runningList = GlobalManager.Instance.Player.Programs.RunningPrograms;
        for (int i = 0; i < runningList.Count; i++) {
            ProgramNotification notTemp = null;
            // The list comes from GlobalManager's player, but only programs whose Owner is
            // HumanPlayer are considered.
            if (runningList[i].Owner != HumanPlayer) continue;
            // A program first seen in another state gets no entry yet; it is picked up on a later
            // tick once it reaches the implementing state.
            if (!programNotificationsDictionary.ContainsKey(runningList[i]) && runningList[i].State == Program.ProgramState.Inplementing) {
                notTemp = new ProgramNotification(runningList[i], this.GetProgramCategory(runningList[i]));
                programNotificationsDictionary.Add(runningList[i], notTemp);
                CurrentNotificationCenter.PushNotification(notTemp);
            }
        }
        // Pruning runs after the scan, so a program that is still running but whose notification
        // expired is dropped here once it has left the implementing state, and can be announced
        // again if it enters that state later.
        RemovePrograms(runningList);
    }

    GameNotificationCategory GetProgramCategory(ProgramInProcess process) {
        GameNotificationCategory category = GameNotificationCategory.PROGRAM;
        // Only the listed types become DIPLOMATIC; every other type keeps the PROGRAM default.
        switch (process.CurrentProgram.Type) {
            case Program.ProgramType.spyMakeCoreProvince:
            case Program.ProgramType.spyCreateDissent:
            case Program.ProgramType.spyLoseArmyMorale:
            case Program.ProgramType.spyOtherCntRelation:
            case Program.ProgramType.spyBlockRelation:
            case Program.ProgramType.spyInfluencePolitic:
            case Program.ProgramType.spyNuclearPotential:
            case Program.ProgramType.spySupportRiot:
            case Program.ProgramType.newProgramToIncreaseRelation:
            case Program.ProgramType.spyStockExchangeSpecialForHumanPlayer:
            case Program.ProgramType.diplRelationAdd:
            case Program.ProgramType.diplRelationDecr:
            case Program.ProgramType.countryHelp:
                category = GameNotificationCategory.DIPLOMATIC;
                break;
        }
        return category;
    }

    void RemovePrograms(List<ProgramInProcess> sourceList) {
        // Keys are collected first and removed afterwards, because removing from a Dictionary
        // while enumerating its Keys throws.
        List<ProgramInProcess> removeList = new List<ProgramInProcess>();
        foreach (ProgramInProcess pr in programNotificationsDictionary.Keys) {
            // An expired notification whose program is still implementing keeps its entry, so the
            // program is not pushed a second time while it stays in that state.
            if (!sourceList.Contains(pr) || (programNotificationsDictionary[pr].HasExpired && pr.State != Program.ProgramState.Inplementing)) removeList.Add(pr);
        }
        for (int i = 0; i < removeList.Count; i++) {
            programNotificationsDictionary.Remove(removeList[i]);
        }
    }
}
