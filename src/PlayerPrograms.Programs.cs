/*
 * Exposes the live list of programs currently in process.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PlayerPrograms
{
    public List<ProgramInProcess> RunningPrograms
    {
        get
        {
            return runningPrograms;
        }
    }
}
