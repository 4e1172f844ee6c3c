/*
 * Holds this player's project list and its name lookup, and lets both be emptied.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PlayerPrograms
{
    public void ClearReferences()
    {
        // Nulls each slot before Clear, so the list drops every project reference.
        for (int i = 0; i < Projects.Count; i++)
        {
            Projects[i] = null;
        }

        Projects.Clear();

        ProjectsDictionary.Clear();
    }

    public Dictionary<string, Project> ProjectsDictionary
    {
        get
        {
            return this.projectsDictionary;
        }
        private set
        {
            this.projectsDictionary = value;
        }
    }

    public List<Project> Projects
    {
        get
        {
            return projects;
        }
    }
}
