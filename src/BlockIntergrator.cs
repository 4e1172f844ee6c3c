/*
 * Holds one integrator that can be applied to a Block: its display text, icon, leader effects, a
 * project to unlock and a minimum-relation bonus. It runs through a four-state cycle. OnStart
 * moves it to inplementing and stamps the finish day. OnActivation switches it to active and
 * applies the project, relation bonus and effects to the block's leader. OnStop moves it to
 * cooldown and reverses those changes, and OnEnd returns it to ready. The methods share currState,
 * currentBlock and the two day stamps, with days read from the global timer, and the same five
 * values are saved through ISerializable or a binary reader and writer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class BlockIntergrator : IElementWithEffects, ISerializable
{
    #region saveStrucrute
    /// <summary>
    /// Keys under which GetObjectData writes each saved value and the serialization constructor
    /// reads it back; both sides must use the same key.
    /// </summary>
    const string INTEGRATOR_ID = "INTEGRATOR_ID";
    const string STATE = "STATE";
    const string IS_ENABLED = "IS_ENABLED";
    const string DAY_WHEN_REACTIVE = "DAY_WHEN_REACTIVE";
    const string DAY_WHEN_IMPLEMENTED = "DAY_WHEN_IMPLEMENTED";
    #endregion

    public string id;
    public string interialName;
    public string nameKey; 
    public string description;
    public string descriptionKey;

    public Texture icon;
    public Sprite spriteIcon;

    //effect field

    public List<EffectValue> effectsForLeader = new List<EffectValue>();
    /// <summary>
    /// Added to the block's MinimumNeededRelation by OnActivation and subtracted by OnStop, so with
    /// 2.5 here a block at 10 goes to 12.5 while active and back to 10 after stopping.
    /// </summary>
    public float addedMinimalBlockRelation;

    private bool isEnabled = true;

    [HideInInspector]
    public bool editorVis = true;
    public bool showLeaderEffectInEditor;


    //blockIntegrator asign field
    public string projectToStart = string.Empty;
    /// <summary>
    /// Set by the trigger methods: OnStart gives inplementing, OnActivation gives active, OnStop
    /// gives cooldown and OnEnd gives ready.
    /// </summary>
    public enum State
    {
        ready,
        inplementing,
        active,
        cooldown
    }

    private State currState;
    private Block currentBlock;
    private int dayWhenBeReactivte;
    private int dayWhenInplemneted;

    private const string elementTypeName = "Block integrator";


    public BlockIntergrator()
    {

    }
    /// <summary>
    /// Rebuilds state from the keys written by GetObjectData; CurrentBlock is not among them and
    /// stays null unless set again.
    /// </summary>
    public BlockIntergrator(SerializationInfo info, StreamingContext context)
    {
        id = info.GetString(INTEGRATOR_ID);
        CurrState = (State)info.GetInt32(STATE);
        IsEnabled = info.GetBoolean(IS_ENABLED);

        DayWhenBeReactivte = info.GetInt32(DAY_WHEN_REACTIVE);
        DayWhenInplemneted = info.GetInt32(DAY_WHEN_IMPLEMENTED);
    }



    #region properties
    protected BlockManager CurrentBlockManager
    {
        get
        {
            return GlobalManager.Instance.blocks;
        }
    }
    public bool IsEnabled
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    public State CurrState
    {
        get => currState;
        set => currState = value;
    }

    public bool IsActive
    {
        get
        {
            return CurrState == BlockIntergrator.State.ready;
        }
    }

    public Block CurrentBlock
    {
        get => currentBlock;
        set => currentBlock = value;
    }

    public int DayWhenBeReactivte
    {
        get => dayWhenBeReactivte;
        set => dayWhenBeReactivte = value;
    }

    public int DayWhenInplemneted
    {
        get => dayWhenInplemneted;
        set => dayWhenInplemneted = value;
    }

    #endregion
    #region IElementWithEffects implementation
    public string ElementTypeName => elementTypeName;
    public string ElementName => id;
    public List<EffectValue> ElementEffects => effectsForLeader;

    #endregion

    #region other public methods
    /// <summary>
    /// Returns the days left in the current timed phase. For example, in inplementing with
    /// DayWhenInplemneted 15 at time 12 it returns 3. Any other state returns 0, and a day already
    /// passed gives a negative result.
    /// </summary>
    public int GetTimeToBeReady()
    {
        int curentTime = GlobalManager.Instance.timer.GetCurentTime();

        if (currState == State.inplementing)
        {
            return DayWhenInplemneted - curentTime;
        }
        if (currState == State.cooldown)
        {
            return DayWhenBeReactivte - curentTime;
        }
        return 0;
    }

    /// <summary>
    /// Replaces the display name and description with the localized strings for nameKey and
    /// descriptionKey, or with empty strings when a lookup returns empty.
    /// </summary>
    public void LoadLocalization()
    {
        LanguageManager lm = LanguageManager.Instance;
        string value = lm.GetValue(nameKey);
        if (value != string.Empty)
        {
            interialName = value;
        }
        else
        {
            interialName = string.Empty;
        }
        value = lm.GetValue(descriptionKey);
        if (value != string.Empty)
        {
            description = value;
        }
        else
        {
            description = string.Empty;
        }
    }

    #endregion

    #region trigger info
    public void OnStart(Block block)
    {
        BlockManager _blockManager = GlobalManager.Instance.blocks;

        currState = State.inplementing;
        currentBlock = block;
        // The finish day is the current time plus the manager's implementation duration, e.g. 12 +
        // 5 = 17. The block is stored so the later trigger methods can reach its leader.
        DayWhenInplemneted = GlobalManager.Instance.timer.GetCurentTime() + _blockManager.itegratorInplementationDuration;
        CurrentBlockManager.ManageIntegratorsList(this, false, false);

    }

    /// <summary>
    /// Applies the create step of each leader effect, passing this integrator with its name and
    /// sprite; does nothing while no block is assigned.
    /// </summary>
    public void OnCreate()
    {
        if (currentBlock != null)
        {
            for (int i = 0; i < effectsForLeader.Count; i++)
            {
                effectsForLeader[i].AppyCreate(currentBlock.Leader, null, this, interialName, spriteIcon);
            }
        }
    }

    /// <summary>
    /// State becomes active even with no block; the project, relation bonus, effects, popup and
    /// achievement check run only when a block is set.
    /// </summary>
    public void OnActivation(bool showNotification = true)
    {
        currState = State.active;
        if (currentBlock != null)
        {
            //turn on project
            ActivateProject(currentBlock.Leader);
            //add block relation
            currentBlock.MinimumNeededRelation += addedMinimalBlockRelation;



            for (int i = 0; i < effectsForLeader.Count; i++)
            {
                effectsForLeader[i].ApplyStart(currentBlock.Leader, null, null, true);
            }


            string blockName = LanguageManager.Instance.GetValue("BLOCK");
            string msg = string.Format("{0} \n{1}", LanguageManager.Instance.GetValue("BLOCK_INTERGRATOR_INPLEMENT"), interialName);
            // showNotification set to false skips only this popup; effects and the achievement
            // check still run.
            if (showNotification)
                UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, blockName, msg, UiPopupSetupManager.PopupType.blockIntegratorCancel, true, CurrentBlockManager.blockIcon, null);

            // The achievement check is made only when an AchievementsManager instance exists.
            if (AchievementsManager.Instance != null)
                AchievementsManager.Instance.CheckAchievementsList<AchievementActiveBlockIntegrators>(AchievementsManager.Instance.ActiveBlockIntegratorsAchievements);
        }
    }

    public void OnStop()
    {
        BlockManager _blockManager = GlobalManager.Instance.blocks;

        currState = State.cooldown;
        // The cooldown end day is set even without a block, so GetTimeToBeReady counts down in
        // either case.
        DayWhenBeReactivte = GlobalManager.Instance.timer.GetCurentTime() + _blockManager.cooldownAfterIntegratorEnd;

        if (currentBlock != null)
        {
            //turn of project
            DisableProject(currentBlock.Leader);
            //remove block relation
            currentBlock.MinimumNeededRelation -= addedMinimalBlockRelation;

            // Ends each leader effect on the same leader that OnActivation started it on.
            for (int i = 0; i < effectsForLeader.Count; i++)
            {
                effectsForLeader[i].ApplyEnd(currentBlock.Leader, null);
            }
        }
    }

    public void OnEnd()
    {
        currState = State.ready;
        // Passes true as the first flag, where OnStart passes false.
        CurrentBlockManager.ManageIntegratorsList(this, true, false);
    }
    #endregion

    #region saving
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(INTEGRATOR_ID, id);
        info.AddValue(STATE, (int)CurrState);
        info.AddValue(IS_ENABLED, IsEnabled);
        info.AddValue(DAY_WHEN_REACTIVE, DayWhenBeReactivte);
        info.AddValue(DAY_WHEN_IMPLEMENTED, DayWhenInplemneted);
    }

    /// <summary>
    /// Reads fields in the exact order SaveObject writes them: id, state as int, enabled flag,
    /// reactivation day, implementation day. A change to one side must be mirrored in the other, or
    /// every later read from the stream goes out of step.
    /// </summary>
    internal void LoadObject(System.IO.BinaryReader reader)
    {
        id = reader.ReadString();
        CurrState = (State)reader.ReadInt32();
        IsEnabled = reader.ReadBoolean();

        DayWhenBeReactivte = reader.ReadInt32();
        DayWhenInplemneted = reader.ReadInt32();
    }

    internal void SaveObject(System.IO.BinaryWriter writer)
    {
        writer.Write(id);
        writer.Write((int)CurrState);
        writer.Write(IsEnabled);
        writer.Write(DayWhenBeReactivte);
        writer.Write(DayWhenInplemneted);
    }
    #endregion

    #region private meths

    /// <summary>
    /// Turn on project that is given from integrator
    /// </summary>
    /// <param name="blockLeader"></param>
    private void ActivateProject(GlobalPlayer blockLeader)
    {
        PlayerPrograms programs = blockLeader.Programs;

        // Unlocks projectToStart for the leader; DisableProject ends the same project tree when
        // OnStop runs.
        programs.UnlockProjectOnStart(projectToStart, false);
    }
    /// <summary>
    /// Turn off project that is given from integrator
    /// </summary>
    /// <param name="blockLeader"></param>
    private void DisableProject(GlobalPlayer blockLeader)
    {
        PlayerPrograms programs = blockLeader.Programs;

        programs.EndProjectTree(projectToStart);
    }

    #endregion
}
