/*
 * Tracks a country's control parameter and a target value that it moves toward at each election.
 * CalculateValue adds the project, NGO, economic-development, core-province and war contributions
 * into the target, recording each part on its own display modifier. Setting ParameterValue
 * refreshes only the unhappiness modifier. Elections then move the value toward the clamped target
 * by no more than the voting rules' maximum change. Both save paths write the base data first,
 * then the target, then the program modifier, and read them back in that order.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.IO;
using System;

[Serializable]
public class PlayerPersonalControl : IntParameter, IVotingParameter
{
    /// <summary>
    /// Entry names for SerializationInfo; renaming one stops the deserialization constructor from
    /// finding entries that were written under the old name.
    /// </summary>
    private const string TARGET_VALUE = "TARGET_VALUE";
    private const string TARGET_PROGRAM_MODIFIER = "TARGET_PROGRAM_MODIFIER";

    protected int targetValue;
    [SerializeField]
    private int personalControlTargetProgramModifier;
    [SerializeField]
    private int ngoPersonalControlTargetProgramModifier;

    public PlayerPersonalControl()
    { }

    /// <summary>
    /// Turns on the base parameter's bounds using the system-parameter range, which is the same
    /// range that ParameterValueClamped and TargetValueClamped use.
    /// </summary>
    public PlayerPersonalControl(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {
        UseMinValue = true;
        MinValue = GlobalPlayer.MIN_SYSTEM_PARAMETERS;
        UseMaxValue = true;
        MaxValue = GlobalPlayer.MAX_SYSTEM_PARAMETERS;
    }

    #region IDeserializationCallback - load object

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(TARGET_VALUE, TargetValue);
        info.AddValue(TARGET_PROGRAM_MODIFIER, PersonalControlTargetProgramModifier);
    }

    #endregion IDeserializationCallback - load object

    /// <summary>
    /// TargetValue is restored first, but setting PersonalControlTargetProgramModifier then runs
    /// CalculateValue, which overwrites TargetValue whenever Owner is already set.
    /// </summary>
    public PlayerPersonalControl(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        TargetValue = (int)info.GetValue(TARGET_VALUE, typeof(int));
        PersonalControlTargetProgramModifier = (int)info.GetValue(TARGET_PROGRAM_MODIFIER, typeof(int));
    }

    #region Save/Load object
    /// <summary>
    /// Reads must stay in the same order and types as SaveObject writes; the modifier setter here
    /// can also replace the TargetValue just read.
    /// </summary>
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);
        TargetValue = reader.ReadInt32();
        PersonalControlTargetProgramModifier = reader.ReadInt32();
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);
        writer.Write(TargetValue);
        writer.Write(PersonalControlTargetProgramModifier);
    }
    #endregion Save/Load Object

    /// <summary>
    /// Stores the value without clamping and then recomputes the unhappiness modifier; only
    /// ParameterValueClamped applies the range.
    /// </summary>
    public override int ParameterValue
    {
        get { return currentValue; }
        set
        {
            currentValue = value;
            CalculateModificators();
        }
    }

    public int ParameterValueClamped
    {
        get { return Mathf.Clamp(ParameterValue, GlobalPlayer.MIN_SYSTEM_PARAMETERS, GlobalPlayer.MAX_SYSTEM_PARAMETERS); }
    }

    protected VotingRules PoliticRules
    {
        get { return GlobalManager.Instance.voting; }
    }

    public ParameterModifier UnhappyModifier { get; set; }
    public ParameterModifier FromProjectsModifier { get; set; }
    public ParameterModifier EDLevelModifier { get; set; }
    public ParameterModifier HaveCoreProvincesModifier { get; set; }
    public ParameterModifier OtherHaveCoreToOwnProvincesModifier { get; set; }
    public ParameterModifier WarModifier { get; set; }

    /// <summary>
    /// Copying TargetValue is only an interim step, because the final CalculateValue rebuilds the
    /// target from the owner's state whenever Owner is set.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        PlayerPersonalControl personalControl = playerSource.Control;
        ParameterValue = personalControl.ParameterValue;
        TargetValue = personalControl.TargetValue;
        PersonalControlTargetProgramModifier = personalControl.PersonalControlTargetProgramModifier;
        CalculateModificators();
        CalculateValue();
    }

    public int TargetValue
    {
        get { return targetValue; }
        set
        {
            targetValue = value;
        }
    }

    public int TargetValueClamped
    {
        get { return Mathf.Clamp(TargetValue, GlobalPlayer.MIN_SYSTEM_PARAMETERS, GlobalPlayer.MAX_SYSTEM_PARAMETERS); }
    }

    public int PersonalControlTargetProgramModifier
    {
        get { return personalControlTargetProgramModifier; }
        set
        {
            personalControlTargetProgramModifier = value;
            CalculateValue();
        }
    }

    public int NgoPersonalControlTargetProgramModifier
    {
        get { return ngoPersonalControlTargetProgramModifier; }
        set
        {
            ngoPersonalControlTargetProgramModifier = value;
            CalculateValue();
        }
    }

    /// <summary>
    /// Works as a write-only command, because the getter always returns the empty instance. It
    /// pulls the target country's control toward this country's control by at most |Value|. For
    /// example, with this country at 60, the other at 40 and Value -5, the difference 20 is clamped
    /// to 5 and the other country becomes 45. An unknown country id changes nothing.
    /// </summary>
    public IntPropertyWithTarget AssimilationCountryToOwn
    {
        private get { return IntPropertyWithTarget.EmptyInstance; }
        set
        {
            GlobalManager gman = GlobalManager.Instance;
            GlobalPlayer player = gman.Countries.GetPlayerFromCountryId(value.TargetId);
            if (player != null)
            {

                int absVal = Mathf.Abs(value.Value);

                player.Control.ParameterValue += Mathf.Clamp(this.ParameterValue - player.Control.ParameterValue, -absVal, absVal);
            }
        }
    }

    /// <summary>
    /// Both sides are clamped first, so an out-of-range value or target cannot widen the gap beyond
    /// the system-parameter range.
    /// </summary>
    public int DifferenceToTarget
    {
        get { return TargetValueClamped - ParameterValueClamped; }
    }

    public override System.Type ModifierTypes
    {
        get { return typeof(ModifierTypesEnum); }
    }

    /// <summary>
    /// Every condition also writes its modifier when it contributes 0, so a bonus that no longer
    /// applies is cleared from the display. Any development level other than Low or Med takes the
    /// high value.
    /// </summary>
    public override void CalculateValue()
    {
        if (Owner == null)
            return;

        VotingRules rules = GlobalManager.Instance.voting;
        int target = PersonalControlTargetProgramModifier + NgoPersonalControlTargetProgramModifier;
        SetModifierValue(target, FromProjectsModifier);

        int edLevelMod = 0;
        if (Owner.Economy.EconomicDevelopment.EDLevel.type == EDlevel.Type.Low)
            edLevelMod = rules.ED_LowControlMod;
        else if (Owner.Economy.EconomicDevelopment.EDLevel.type == EDlevel.Type.Med)
            edLevelMod = rules.ED_MedControlMod;
        else
            edLevelMod = rules.ED_HightControlMod;
        target += edLevelMod;
        SetModifierValue(edLevelMod, EDLevelModifier);

        int coreInOtherMod = 0;
        if (Owner.HaveCoreProvinceInOtherCountry)
            coreInOtherMod = rules.coreInOtherCntControlMod;
        target += coreInOtherMod;
        SetModifierValue(coreInOtherMod, HaveCoreProvincesModifier);

        int otherHaveCoreMod = 0;
        if (Owner.OtherCountryHaveCoreProvineInIt)
            otherHaveCoreMod = rules.otherCntHaveCoreControlMod;
        target += otherHaveCoreMod;
        SetModifierValue(otherHaveCoreMod, OtherHaveCoreToOwnProvincesModifier);

        int warMod = 0;
        if (Owner.InWar)
            warMod = rules.warControlMod;
        target += warMod;
        SetModifierValue(warMod, WarModifier);

        TargetValue = target;
    }

    /// <summary>
    /// For example, with a maximum change of 3 and a difference of -7, the change is -3.
    /// </summary>
    public int GetParameterChangeInNextElection()
    {
        VotingRules rules = GlobalManager.Instance.voting;
        return Mathf.Clamp(DifferenceToTarget, -rules.maxParemetersChange, rules.maxParemetersChange);
    }

    public int GetParameterValueAfterNextElection()
    {
        return ParameterValue + GetParameterChangeInNextElection();
    }

    /// <summary>
    /// Goes through the ParameterValue setter, so the unhappiness modifier is recomputed after the
    /// vote.
    /// </summary>
    public void ApplyVotingResult()
    {
        ParameterValue += GetParameterChangeInNextElection();
    }

    public override void CalculateModificators()
    {
        if (Owner == null)
            return;

        SetModifierValue(PoliticRules.GetUnheappyMod(ParameterValue), UnhappyModifier);
    }

    /// <summary>
    /// Looks up the modifiers by enum index, so the enum order below must match the order of
    /// StaticModificator.
    /// </summary>
    protected override void OnAfterModifiersCreated()
    {
        UnhappyModifier = this.StaticModificator[(int)ModifierTypesEnum.Unhappy];
        FromProjectsModifier = this.StaticModificator[(int)ModifierTypesEnum.FromProjects];
        EDLevelModifier = this.StaticModificator[(int)ModifierTypesEnum.EDLevel];
        HaveCoreProvincesModifier = this.StaticModificator[(int)ModifierTypesEnum.HaveCoreProvinces];
        OtherHaveCoreToOwnProvincesModifier = this.StaticModificator[(int)ModifierTypesEnum.OtherHaveCoreToOwnProvinces];
        WarModifier = this.StaticModificator[(int)ModifierTypesEnum.War];
    }

    public enum ModifierTypesEnum
    {
        Unhappy,
        FromProjects,
        EDLevel,
        HaveCoreProvinces,
        OtherHaveCoreToOwnProvinces,
        War,
    }
}
