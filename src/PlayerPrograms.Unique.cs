public partial class PlayerPrograms
{
    /// <summary>
    /// Handles ProgramManager's unique-project event, which is subscribed in the constructor and
    /// removed in ReleaseManager; player is the one who implemented the project.
    /// </summary>
    private void OnUniqueAlreadyImplemented(ProjectDefinition uniqueDefinition, GlobalPlayer player)
    {
        bool isLocalPlayer = GlobalManager.Instance.Player == Owner;
        string msg;
        string projectName;
        string countryName;

        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        projectName = Localizer.GetValue(uniqueDefinition.displayNameLocKey);
        countryName = Localizer.GetValue(player.Country.localzationKey);

        // if this player implemented project, return. No need to show popup ower again.
        if (player == Owner)
        {
            return;
        }

        // dismist in minus. run program refunding.
        for (int i = 0; i < RunningPrograms.Count; i++)
        {
            ProgramInProcess running = RunningPrograms[i];
            if (running.CurrentProgram.IsProject)
            {
                Project project = (running.CurrentProgram as Project);
                // Only the first running process of this unique definition is dismissed, which
                // refunds it at DismistProgram's project ratio.
                if (project.IsUnique && project.Definition == uniqueDefinition)
                {
                    DismistProgram(running.CurrentProgram, running.OtherPlayer);
                    break;
                }
            }
        }

        // The popup is shown only when this instance belongs to the local player.
        if (isLocalPlayer)
        {
            // The localized text is a format string that takes the implementing country's name
            // first, then the project name.
            msg = string.Format(UniqueProjectSomeoneElseKey, countryName, projectName);
            popup.ShowOkPopup(null, UniqueProjectPopupTitle, msg, UiPopupSetupManager.PopupType.uniqueProjectOther, true
                , uniqueDefinition.iconSprite);
        }
    }
}
