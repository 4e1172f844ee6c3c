/*
 * Saves and restores the per-organization NGO state and holds a copyable list of organization
 * tasks. OrganizationSavedState supports two formats: keyed values in a SerializationInfo, where
 * every key embeds the organization id, and a positional binary stream. Saving is static and reads
 * directly from a live Organization and from NgoTaskManager's active-task dictionary. Loading
 * fills a new instance and matches the saved active task id against organization.TaskList, copying
 * saved task values onto that existing task. NgoTaskData is a ScriptableObject whose CreateCopy
 * builds a new instance with each task copied.
 */
using DLC.NGO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

namespace DLC.NGO
{
    public class OrganizationSavedState
    {

        #region Const values for names
        /// <summary>
        /// Key templates whose {0} is filled with organizationId so several organizations can share
        /// one SerializationInfo, e.g. an id of ngo1 gives DAY_WHEN_ACTIVATED_ngo1.
        /// </summary>
        const string DAY_WHEN_ACTIVATED = "DAY_WHEN_ACTIVATED_{0}";
        const string ORGANIZATION_RELATIONS = "ORGANIZATION_RELATIONS_{0}";
        const string DAY_WHEN_UNIGNORE_IS_POSSIBLE = "DAY_WHEN_UNIGNORE_IS_POSSIBLE_{0}";
        const string DAY_WHEN_NEXT_TASK_PICK_IS_AVAILABLE = "DAY_WHEN_NEXT_TASK_PICK_IS_AVAILABLE_{0}";
        const string FINISHED_UNIQUE_TASK_COUNT = "FINISHED_UNIQUE_TASK_COUNT_{0}";
        /// <summary>
        /// Filled with the list index first and the organization id second, on both save and load:
        /// index 2 of ngo1 gives FINISHED_UNIQUE_TASK_ID_2_ngo1.
        /// </summary>
        const string FINISHED_UNIQUE_TASK_ID = "FINISHED_UNIQUE_TASK_ID_{0}_{1}";
        const string ORGANIZATION_STATE = "ORGANIZATION_STATE_{0}";

        const string ACTIVE_TASK = "ACTIVE_ORGANIZATION_TASK_{0}";
        const string ACTIVE_TASK_ID = "ACTIVE_ORGANIZATION_TASK_ID_{0}";
        #endregion

        public int DayWhenActivated { get; set; }
        public float RelationWithPlayer { get; set; }
        public int DayWhenUnignoreIsPossible { get; set; }
        public int DayWhenNextTaskPickIsAvailable { get; set; }
        /// <summary>
        /// After loading, refers to the task object held in organization.TaskList that matched
        /// ActiveTaskID; stays null when no task matches.
        /// </summary>
        public OrganizationTask ActiveTask;
        public string ActiveTaskID { get; set; }
        public List<string> FinishedUniqueTasks { get; set; }
        public Organization.EOrganizationState OrganizationState { get; set; }

        public OrganizationSavedState()
        {

        }


        /// <summary>
        /// Used for loading state from save
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public OrganizationSavedState(SerializationInfo info, StreamingContext context, Organization organization)
        {
            DayWhenActivated = info.GetInt32(string.Format(DAY_WHEN_ACTIVATED, organization.organizationId));
            RelationWithPlayer = info.GetSingle(string.Format(ORGANIZATION_RELATIONS, organization.organizationId));
            DayWhenUnignoreIsPossible = info.GetInt32(string.Format(DAY_WHEN_UNIGNORE_IS_POSSIBLE, organization.organizationId));
            DayWhenNextTaskPickIsAvailable = info.GetInt32(string.Format(DAY_WHEN_NEXT_TASK_PICK_IS_AVAILABLE, organization.organizationId));
            OrganizationState = (Organization.EOrganizationState)info.GetValue(string.Format(ORGANIZATION_STATE, organization.organizationId), typeof(Organization.EOrganizationState));

            ActiveTaskID = info.GetString(string.Format(ACTIVE_TASK_ID, organization.organizationId));
            // Task values are read only when the id matches a task in the list; with keyed
            // storage, skipping them leaves the other reads unaffected.
            ActiveTask = organization.TaskList.Find(task => task.uniqueId == ActiveTaskID);
            if (ActiveTask != null)
            {
                OrganizationTask taskFromSave = new OrganizationTask();
                taskFromSave.DeserializeMe(string.Format(ACTIVE_TASK, organization.organizationId), 0, info);  //Load saved data into a temporary task
                ActiveTask.LoadValues(taskFromSave);        //Copy saved data to task assigned at organization
            }



            FinishedUniqueTasks = new List<string>();
            // The count is read first so the loop knows how many indexed id keys exist; zero
            // leaves an empty list.
            int organizationUniqueCount = info.GetInt32(string.Format(FINISHED_UNIQUE_TASK_COUNT, organization.organizationId));
            for (int i = 0; i < organizationUniqueCount; i++)
            {
                string uniqueId = info.GetString(string.Format(FINISHED_UNIQUE_TASK_ID, i, organization.organizationId));

                FinishedUniqueTasks.Add(uniqueId);
            }
        }

        /// <summary>
        /// Reads the binary layout SaveObject writes: four numbers, the state as an int, the active
        /// task id, the task's own bytes when that id is not empty, then the count followed by each
        /// finished unique task id.
        /// </summary>
        public void LoadObject(System.IO.BinaryReader reader, Organization organization)
        {
            DayWhenActivated = reader.ReadInt32();
            RelationWithPlayer = reader.ReadSingle();
            DayWhenUnignoreIsPossible = reader.ReadInt32();
            DayWhenNextTaskPickIsAvailable = reader.ReadInt32();
            OrganizationState = (Organization.EOrganizationState)reader.ReadInt32();

            ActiveTaskID = reader.ReadString();
            ActiveTask = null;      //Try find task assigned to organization, if a task id was saved
            if (string.IsNullOrEmpty(ActiveTaskID) == false)
            {
                //Find task at organiazation by ID
                for (int i = 0; i < organization.TaskList.Count; i++)
                {
                    if (organization.TaskList[i].uniqueId == ActiveTaskID)
                    {
                        ActiveTask = organization.TaskList[i];
                        break;
                    }
                }
            }

            // Task bytes are present only when a task was active at save time. They are read even
            // if the id no longer matches a task in TaskList, so the reads below stay in step.
            if (string.IsNullOrEmpty(ActiveTaskID) == false)
            {
                OrganizationTask taskFromSave = new OrganizationTask();
                taskFromSave.LoadObject(reader);  //Load saved data into a temporary task
                if (ActiveTask != null)
                    ActiveTask.LoadValues(taskFromSave);        //Copy saved data to task assigned at organization
            }



            FinishedUniqueTasks = new List<string>();
            int organizationUniqueCount = reader.ReadInt32();
            for (int i = 0; i < organizationUniqueCount; i++)
            {
                string uniqueId = reader.ReadString();

                FinishedUniqueTasks.Add(uniqueId);
            }
        }

        /// <summary>
        /// Writes the organization's live values rather than those of an OrganizationSavedState
        /// instance; the write order here must match LoadObject exactly.
        /// </summary>
        public static void SaveObject(System.IO.BinaryWriter writer, Organization organization)
        {
            writer.Write(organization.DayWhenActivated);
            writer.Write(organization.RelationWithPlayer);
            writer.Write(organization.DayWhenUnignoreIsPossible);
            writer.Write(organization.DayWhenNextTaskPickIsAvailable);
            writer.Write((int)organization.OrganizationState);

            OrganizationTask activeTask = null;
            // An organization with no entry in the dictionary leaves activeTask null, which writes
            // an empty id and no task bytes.
            NgoTaskManager.Instance.ActiveNgoTasksDictionary.TryGetValue(organization, out activeTask);


            string activeTaskID = activeTask == null ? string.Empty : activeTask.uniqueId;
            writer.Write(activeTaskID);

            if (activeTask != null)
                activeTask.SaveObject(writer);


            // The count is written before the ids so LoadObject knows how many strings follow.
            List<string> finishedUniqueIds = organization.FinishedUniqueTasksIds;
            int uniqueTasksCount = finishedUniqueIds.Count;
            writer.Write(uniqueTasksCount);
            for (int i = 0; i < uniqueTasksCount; i++)
            {
                writer.Write(finishedUniqueIds[i]);
            }

        }

        /// <summary>
        /// Used to save organization state
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        /// <param name="organization"></param>
        public static void SerializeOrganizationData(SerializationInfo info, StreamingContext context, Organization organization)
        {
            info.AddValue(string.Format(DAY_WHEN_ACTIVATED, organization.organizationId), organization.DayWhenActivated);
            info.AddValue(string.Format(ORGANIZATION_RELATIONS, organization.organizationId), organization.RelationWithPlayer);
            info.AddValue(string.Format(DAY_WHEN_UNIGNORE_IS_POSSIBLE, organization.organizationId), organization.DayWhenUnignoreIsPossible);
            info.AddValue(string.Format(DAY_WHEN_NEXT_TASK_PICK_IS_AVAILABLE, organization.organizationId), organization.DayWhenNextTaskPickIsAvailable);
            // The state is stored as an enum value here, while the binary format writes it as an
            // int.
            info.AddValue(string.Format(ORGANIZATION_STATE, organization.organizationId), organization.OrganizationState);

            OrganizationTask activeTask = null;
            NgoTaskManager.Instance.ActiveNgoTasksDictionary.TryGetValue(organization, out activeTask);


            string activeTaskID = activeTask == null ? string.Empty : activeTask.uniqueId;
            info.AddValue(string.Format(ACTIVE_TASK_ID, organization.organizationId), activeTaskID);

            if(activeTask != null)
                activeTask.SerializeMe(string.Format(ACTIVE_TASK, organization.organizationId), 0, info);


            List<string> finishedUniqueIds = organization.FinishedUniqueTasksIds;
            int uniqueTasksCount = finishedUniqueIds.Count;
            info.AddValue(string.Format(FINISHED_UNIQUE_TASK_COUNT, organization.organizationId), uniqueTasksCount);
            for (int i = 0; i < uniqueTasksCount; i++)
            {
                info.AddValue(string.Format(FINISHED_UNIQUE_TASK_ID, i, organization.organizationId), finishedUniqueIds[i]);
            }

        }
    }

    public class NgoTaskData : ScriptableObject
    {
        public List<OrganizationTask> organizationTasks;

        public NgoTaskData()
        {
            
        }

        /// <summary>
        /// Builds a new ScriptableObject with a fresh list filled by each task's CreateCopy result,
        /// so the copy does not share the original's list.
        /// </summary>
        public NgoTaskData CreateCopy()
        {
            NgoTaskData organizationCopy = ScriptableObject.CreateInstance<NgoTaskData>();

            organizationCopy.organizationTasks = new List<OrganizationTask>();
            for (int i = 0; i < organizationTasks.Count; i++)
            {
                organizationCopy.organizationTasks.Add(organizationTasks[i].CreateCopy());
            }

            return organizationCopy;
        }
    }
}
