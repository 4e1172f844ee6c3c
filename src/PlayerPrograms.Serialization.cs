/*
 * Saves and restores the player's projects, running programs and slot counters in two formats:
 * keyed SerializationInfo values, and a positional binary stream whose write and read orders must
 * match. Loading only fills DeserializedProjects and RunningPrograms as raw data. LoadValues then
 * applies that data from a source definition onto this live instance, activating or ending
 * projects and re-linking them to their running processes. Projects whose costs follow province
 * actions are applied in LoadValuesSecondPass instead, and both passes force a maintenance
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

public partial class PlayerPrograms
{
    /// <summary>
    /// A flat snapshot of one project's state and maintenance costs; the binary layout is the name
    /// as a string, then the state, money and AP as Int32 values.
    /// </summary>
    [Serializable]
    public class ProjectInfo : ISerializable
    {
        private const string PROJECT_NAME = "PROJECT_NAME";
        private const string PROJECT_STATE = "PROJECT_STATE";
        private const string PROJECT_MAINTENANCE_MONEY = "PROJECT_MAINTENANCE_MONEY";
        private const string PROJECT_MAINTENANCE_AP = "PROJECT_MAINTENANCE_AP";

        public ProjectInfo()
        {
        }

        public ProjectInfo(string projectName, Program.ProgramState state, int currentMaintenanceMoney, int currentMaintenanceAP)
        {
            ProjectName = projectName;
            State = state;
            CurrentMaintenanceMoney = currentMaintenanceMoney;
            CurrentMaintenanceAP = currentMaintenanceAP;
        }

        public ProjectInfo(SerializationInfo info, StreamingContext context)
        {
            ProjectName = info.GetString(PROJECT_NAME);
            State = (Program.ProgramState)info.GetValue(PROJECT_STATE, typeof(Program.ProgramState));
            CurrentMaintenanceMoney = info.GetInt32(PROJECT_MAINTENANCE_MONEY);
            CurrentMaintenanceAP = info.GetInt32(PROJECT_MAINTENANCE_AP);
        }

        public string ProjectName { get; private set; }
        public Program.ProgramState State { get; private set; }
        public int CurrentMaintenanceMoney { get; private set; }
        public int CurrentMaintenanceAP { get; private set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(PROJECT_NAME, ProjectName);
            info.AddValue(PROJECT_STATE, State);
            info.AddValue(PROJECT_MAINTENANCE_MONEY, CurrentMaintenanceMoney);
            info.AddValue(PROJECT_MAINTENANCE_AP, CurrentMaintenanceAP);
        }

        internal void LoadObject(BinaryReader reader)
        {
            ProjectName = reader.ReadString();
            // The enum is stored as its integer value, matching the cast in SaveObject.
            State = (Program.ProgramState)reader.ReadInt32();
            CurrentMaintenanceMoney = reader.ReadInt32();
            CurrentMaintenanceAP = reader.ReadInt32();
        }

        internal void SaveObject(BinaryWriter writer)
        {
            writer.Write(ProjectName);
            writer.Write((int)State);
            writer.Write(CurrentMaintenanceMoney);
            writer.Write(CurrentMaintenanceAP);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);

        SaveProjects(info);
        SaveRunningPrograms(info);

        info.AddValue(ADDITIONAL_SLOTS, AdditionalProjectImplementationSlots);
        info.AddValue(SCORE_SLOTS, ProjectImplementationScoreSlots);
        info.AddValue(SLOTS_IN_USE, ProjectImplementationSlotsInUse);
    }

    internal override void LoadObject(BinaryReader reader)
    {
        // The order must mirror SaveObject: base data, projects, running programs, then the
        // additional, score and in-use slot counts.
        base.LoadObject(reader);

        LoadProjects(reader);
        LoadRunningPrograms(reader);

        AdditionalProjectImplementationSlots = reader.ReadInt32();
        ProjectImplementationScoreSlots = reader.ReadInt32();
        projectImplementationSlotsInUse = reader.ReadInt32();
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);

        SaveProjects(writer);
        SaveRunningPrograms(writer);

        writer.Write(AdditionalProjectImplementationSlots);
        writer.Write(ProjectImplementationScoreSlots);
        writer.Write(ProjectImplementationSlotsInUse);
    }

    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);

        PlayerPrograms programs = playerSource.Programs;
        LoadDeserializedProjects(programs.DeserializedProjects, false);
        LoadDeserializedPrograms(programs.RunningPrograms);
        // Runs after the programs are loaded, so the RunningProject links queued by the first pass
        // can be checked against the restored running list.
        ClearRunningProjectsAfterLoad();

        AdditionalProjectImplementationSlots = programs.AdditionalProjectImplementationSlots;
        ProjectImplementationScoreSlots = programs.ProjectImplementationScoreSlots;
        // The slot counts are copied as stored, not recomputed from the restored programs.
        this.projectImplementationSlotsInUse = programs.ProjectImplementationSlotsInUse;
    }

    public void LoadValuesSecondPass(GlobalPlayerDefinition playerSource)
    {
        PlayerPrograms programs = playerSource.Programs;
        LoadDeserializedProjects(programs.DeserializedProjects, true);
    }

    private void LoadDeserializedProjects(List<ProjectInfo> infoList, bool second)
    {
        // Each pass starts a fresh list of processes to verify after load.
        ProcessListToCleanAfterLoad = new List<ProgramInProcess>();

        for (int i = 0; i < infoList.Count; i++)
        {
            Project proj = GetProject(infoList[i].ProjectName);
            if (proj == null) continue;
            // Pass selection: the first pass handles projects without
            // UpdateCostAfterProvinceAction and the second pass only those with it, so each
            // project is applied once across both passes.
            if (!second && proj.UpdateCostAfterProvinceAction || second && !proj.UpdateCostAfterProvinceAction) continue;

            Program.ProgramState state = infoList[i].State;
            // These are the saved states that leave the project switched off: the enum's zero
            // value or Disable.
            bool isState = state == default(Program.ProgramState) || state == Program.ProgramState.Disable;

            // A project saved as Active but inactive now gets its activation and effects applied;
            // a project active now but saved as off gets its end applied; every other combination
            // only takes the saved state below.
            if (state == Program.ProgramState.Active && !proj.IsProjectActive)
            {
                proj.State = Program.ProgramState.Active;
                proj.AfterActivity(Owner);
                proj.ApplyEffects(Owner, true);

                NotifyProjectChange(proj);
            }
            else if (proj.IsProjectActive && isState)
            {
                proj.ApplyEnd(Owner);
                NotifyProjectChange(proj);
            }

            // The saved state always overwrites the current one, even when no effects were applied
            // above.
            proj.State = state;
            // Active projects that still hold a process are queued, so
            // ClearRunningProjectsAfterLoad can drop stale links.
            if (proj.State == Program.ProgramState.Active && proj.RunningProject != null)
            {
                ProcessListToCleanAfterLoad.Add(proj.RunningProject);
            }
        }

        // Forced, so effect values and maintenance are recomputed now rather than at month end.
        UpdateActiveProjectsMaintenance(true);
    }

    private List<ProgramInProcess> ProcessListToCleanAfterLoad { get; set; }

    private void ClearRunningProjectsAfterLoad()
    {
        if (ProcessListToCleanAfterLoad == null) return;

        for (int i = 0; i < ProcessListToCleanAfterLoad.Count; i++)
        {
            ProgramInProcess proj = ProcessListToCleanAfterLoad[i];
            // Looks for a running program of the same type that targets Owner; if none exists, the
            // project's RunningProject is cleared.
            ProgramInProcess pip = GetRunningProgram(proj.CurrentProgram.Type, Owner);
            if (pip == null)
            {
                Project project = (Project)proj.CurrentProgram;
                project.RunningProject = null;
            }
        }

        ProcessListToCleanAfterLoad.Clear();
    }

    private void LoadDeserializedPrograms(List<ProgramInProcess> processList)
    {
        // Existing processes are flagged with RemoveNotification before removal, and they are
        // removed from the end so the indices stay valid.
        for (int i = RunningPrograms.Count - 1; i >= 0; i--)
        {
            RunningPrograms[i].RemoveNotification = true;
            RunningPrograms.RemoveAt(i);
        }

        for (int i = 0; i < processList.Count; i++)
        {
            // Each loaded process is bound to Owner and its effects copied before OnStart is
            // replayed with the flag set to true; only then does it join the running list.
            processList[i].LoadAfterDeserialization(Owner);
            processList[i].CopyEffects();

            processList[i].CurrentProgram.OnStart(processList[i], true);
            RunningPrograms.Add(processList[i]);
            Program program = processList[i].CurrentProgram;

            // Project processes copy their state onto the live project and become its
            // RunningProject.
            if (program.IsProject)
            {
                Project proj = (Project)program;
                proj.State = processList[i].State;
                proj.RunningProject = processList[i];
            }

            // Active processes replay their activation with all three flags set to true.
            if (processList[i].State == Program.ProgramState.Active)
            {
                processList[i].OnActivation(true, true, true);
            }
        }
    }

    private void LoadRunningPrograms(SerializationInfo info)
    {
        int count = (int)info.GetValue(PROGRAMS_COUNT, typeof(int));

        this.runningPrograms.Clear();

        for (int i = 0; i < count; i++)
        {
            // Keys are indexed per entry; for example, PROGRAM_PROCESS_2 holds the third process.
            ProgramInProcess pp = (ProgramInProcess)info.GetValue(string.Format(PROGRAM_PROCESS, i.ToString()), typeof(ProgramInProcess));
            RunningPrograms.Add(pp);
        }
    }

    private void LoadProjects(SerializationInfo info)
    {
        int count = (int)info.GetValue(PROJECTS_COUNT, typeof(int));

        // Clearing first means a repeated load replaces the snapshot list rather than appending to
        // it.
        this.DeserializedProjects.Clear();

        for (int i = 0; i < count; i++)
        {
            ProjectInfo pi = (ProjectInfo)info.GetValue(string.Format(PROJECT_INFO, i.ToString()), typeof(ProjectInfo));
            DeserializedProjects.Add(pi);
        }
    }

    private void LoadRunningPrograms(BinaryReader reader)
    {
        int count = reader.ReadInt32();

        this.runningPrograms.Clear();

        for (int i = 0; i < count; i++)
        {
            // Each process reads its own fields from the shared stream, so the count written first
            // decides how many records are read.
            ProgramInProcess pp = new ProgramInProcess();
            pp.LoadObject(reader);
            RunningPrograms.Add(pp);
        }
    }

    private void LoadProjects(BinaryReader reader)
    {
        int count = reader.ReadInt32();

        this.DeserializedProjects.Clear();

        for (int i = 0; i < count; i++)
        {
            ProjectInfo pi = new ProjectInfo();
            pi.LoadObject(reader);
            DeserializedProjects.Add(pi);
        }
    }

    private void SaveRunningPrograms(BinaryWriter writer)
    {
        int count = RunningPrograms.Count;
        writer.Write(count);

        for (int i = 0; i < count; i++)
        {
            ProgramInProcess pp = RunningPrograms[i];
            pp.SaveObject(writer);
        }
    }

    private void SaveRunningPrograms(SerializationInfo info)
    {
        int count = RunningPrograms.Count;
        info.AddValue(PROGRAMS_COUNT, count);

        for (int i = 0; i < count; i++)
        {
            ProgramInProcess pp = RunningPrograms[i];
            info.AddValue(string.Format(PROGRAM_PROCESS, i.ToString()), pp);
        }
    }

    private void SaveProjects(BinaryWriter writer)
    {
        int count = Projects.Count;
        writer.Write(count);

        for (int i = 0; i < count; i++)
        {
            Project project = Projects[i];
            // Every project is saved, active or not, as its name, state and current maintenance
            // costs.
            ProjectInfo pi = new ProjectInfo(project.Name, project.State, project.CurrentMaintenanceMoney, project.CurrentMaintenanceAP);
            pi.SaveObject(writer);
        }
    }

    private void SaveProjects(SerializationInfo info)
    {
        int count = Projects.Count;
        info.AddValue(PROJECTS_COUNT, count);

        for (int i = 0; i < count; i++)
        {
            Project project = Projects[i];
            ProjectInfo pi = new ProjectInfo(project.Name, project.State, project.CurrentMaintenanceMoney, project.CurrentMaintenanceAP);
            info.AddValue(string.Format(PROJECT_INFO, i.ToString()), pi);
        }
    }
}
