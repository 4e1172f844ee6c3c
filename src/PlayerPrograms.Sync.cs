/*
 * Raises change events for programs and projects, refreshes the stock exchange window when a
 * required project changes, and dismisses a project's processes that are still implementing.
 */
using System;
using UnityEngine;

public partial class PlayerPrograms
{
    private static Predicate<ProgramInProcess> pq;

    private void NotifyProjectChange(Program program)
    {
        if (program != null)
        {
            if (program.IsProject)
            {
                // The cast selects the Project overload, so projects go to OnProjectChange and
                // never to OnProgramChange.
                NotifyProjectChange(program as Project);
            }
            else if (this.OnProgramChange != null)
            {
                this.OnProgramChange(program);
            }
        }
    }

    private void NotifyProjectChange(Project project)
    {
        if (this.OnProjectChange != null && project != null)
        {
            this.OnProjectChange(project);
        }
    }

    private void NotifyStockExchange(Program currentProgram)
    {
        PlayerStockExchange players = Owner.Economy.StockExchange;
        // Applies only to a human owner whose exchange is still closed and whose required-project
        // list names this program; the window refreshes only if it is visible.
        if (Owner.IsHumanPlayer && !players.IsStockExchangeOpen && players.StockManager.RequiredProjects.Contains(currentProgram.Name))
        {
            UiStockExchangeWindow uiStockExchangeWindow = UnityUiRoot.Instance.StockExchangeWindow;
            if (uiStockExchangeWindow.IsWindowVisible)
            {
                uiStockExchangeWindow.UpdateViews();
            }
        }
    }

    public void CloseRunningProjects(Project projectToDisable)
    {
        if (projectToDisable != null)
        {
            // Iterates backwards because DismistProgram removes entries from RunningPrograms.
            for (int i = RunningPrograms.Count - 1; i >= 0; i--)
            {
                ProgramInProcess project = RunningPrograms[i];
                if (project.State == Program.ProgramState.Inplementing && project.CurrentProgram.ProgramId == projectToDisable.ProgramId)
                {
                    this.DismistProgram(project.CurrentProgram, project.OtherPlayer);
                }
            }
        }
    }
}
