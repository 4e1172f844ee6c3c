using System;
using UnityEngine;

/// <summary>
/// Starts riots (internal wars) and applies their outcome.
/// </summary>
public class RiotManager : MonoBehaviour
{
    public void CreateRiot(GlobalPlayer player, PlayerProvince province, float unhappy)
    {
        throw new NotImplementedException();
    }

    public void TriggerWin(War war)
    {
        throw new NotImplementedException();
    }

    public void TriggerLose(War war)
    {
        throw new NotImplementedException();
    }

    public void TriggerWinAsSupportedRiot(War war)
    {
        throw new NotImplementedException();
    }

    public Program GetProgram(Program.ProgramType programType)
    {
        throw new NotImplementedException();
    }
}
