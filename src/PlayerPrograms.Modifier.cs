/*
 * Holds the project slot counters and two command-style string properties. Total slots are base
 * plus additional plus score slots, and free slots are that total minus the slots in use.
 * Assigning a project name to ImplementProject or DeactivateProject activates or ends that
 * project, and reading either property returns an empty string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class PlayerPrograms
{
    public int BaseProjectImplementationSlots { get; private set; }

    public int ProjectImplementationSlotsInUse
    {
        get
        {
            return projectImplementationSlotsInUse;
        }
    }

    public int AdditionalProjectImplementationSlots
    {
        get
        {
            return additionalProjectImplementationSlots;
        }
        set
        {
            additionalProjectImplementationSlots = value;
        }
    }

    /// <summary>
    /// Setting a name unlocks the project at no cost and skips it if it is already Active; the name
    /// itself is never stored.
    /// </summary>
    public string ImplementProject
    {
        private get
        {
            return string.Empty;
        }
        set
        {
            UnlockProjectOnStart(value, true);
        }
    }

    public string DeactivateProject
    {
        get
        {
            return string.Empty;
        }
        set
        {
            Project proj = GetProject(value);
            // Ends only a project that exists and allows being disabled for the current
            // GlobalManager player.
            if (proj != null && proj.ProjectCanBeDisabled(GlobalManager.Instance.Player))
            {
                EndProject(proj);
            }
        }
    }

    public int TotalProjectImplementationSlots
    {
        get
        {
            return BaseProjectImplementationSlots + AdditionalProjectImplementationSlots + ProjectImplementationScoreSlots;
        }
        private set { }
    }

    public int ProjectImplementationScoreSlots
    {
        get
        {
            return projectImplementationScoreSlots;
        }
        private set
        {
            this.projectImplementationScoreSlots = value;
        }
    }

    public int AvailableSlots
    {
        get
        {
            // Not clamped: with 2 base, 1 additional, 0 score slots and 4 in use, this returns -1.
            return TotalProjectImplementationSlots - ProjectImplementationSlotsInUse;
        }
    }

    public List<ProjectInfo> DeserializedProjects
    {
        get
        {
            return deserializedProjects;
        }
        private set
        {
            deserializedProjects = value;
        }
    }

    private ParameterModifier BaseSlotsModifier { get; set; }

    public ParameterModifier ScoreSlotsModifier { get; private set; }

    public override Type ModifierTypes
    {
        get { return typeof(Modifiers); }
    }

    /// <summary>
    /// The values are indices into StaticModificator, used in OnAfterModifiersCreated.
    /// </summary>
    public enum Modifiers
    {
        BASE_SLOTS = 0,
        SLOTS_FOR_SCORE = 1,
    }
}
