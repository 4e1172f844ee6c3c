/*
 * Side notification tied to a running program. Its action cancels the program, it exposes the
 * program's icon and the target country's flag, and it expires once the program stops implementing
 * or asks for its notification to be removed.
 */
using System;
using UnityEngine;

public class ProgramNotification : GameNotification
{
    private ProgramInProcess currentProgram = null;

    /// <summary>
    /// The program must not be null here, because its OtherPlayer is read right away.
    /// </summary>
    public ProgramNotification(ProgramInProcess currentProgram, GameNotificationCategory category)
        : base(GameNotificationType.SIDE_NOTIFICATION, category, IconNotificationType.PROGRAM_PROCESS)
    {
        this.currentProgram = currentProgram;
        NotificationAction = new CancelProgramAction(CurrentProgram);
        if (CurrentProgram.OtherPlayer != null)
        {
            // Without an other player, both target values stay null.
            TargetIcon = CurrentProgram.OtherPlayer.Country.flagTex;
            TargetSprite = CurrentProgram.OtherPlayer.Country.flagSprite;
            // For a riot-support spy program against a block member, the sprite shows the block
            // leader's flag, while TargetIcon keeps the target's own texture.
            if (CurrentProgram.CurrentProgram.Type == Program.ProgramType.spySupportRiot && CurrentProgram.OtherPlayer.MemberOfBlock != null)
            {
                TargetSprite = CurrentProgram.OtherPlayer.MemberOfBlock.Leader.Country.flagSprite;
            }
        }
    }

    #region Properties

    public ProgramInProcess CurrentProgram
    {
        get { return this.currentProgram; }
    }

    public Texture ProgramIcon
    {
        get { return CurrentProgram.CurrentProgram.Icon; }
    }

    public Texture TargetIcon { get; set; }

    public Sprite ProgramSprite
    {
        get { return CurrentProgram.CurrentProgram.IconSprite; }
    }

    public Sprite TargetSprite { get; private set; }

    #endregion

    public override void UpdateState()
    {
        // Expires when the program is gone, has left the Inplementing state, or has
        // RemoveNotification set; otherwise HasExpired is written false again on each update.
        HasExpired = CurrentProgram == null || CurrentProgram.State != Program.ProgramState.Inplementing || CurrentProgram.RemoveNotification;
    }

}
