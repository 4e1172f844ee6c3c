/*
 * Holds the authored settings of one resolution type and turns them into live
 * ResolutionProposition objects. LoadLocalization replaces the name, the text and the displayed
 * effect names with localized strings. It also records whether any effect attacks a target, so it
 * should run before GetResolutionProposition copies that flag. Unless the per-resolution flags say
 * otherwise, costs fall back to the values on the shared ResolutionsManager, which is fetched
 * lazily from GlobalManager. SaveState and LoadState write and read a fixed sequence of scalar
 * fields, and conditions and effects are not part of that stream.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class ResolutionDefinition : iSaver
{

    [SerializeField]
    private string resolutionId = "New resolution";
    [SerializeField]
    private string resolutionName = "New resolution";
    [SerializeField]
    private string resolutionNameKey;
    [SerializeField]
    private string resolutionText;
    [SerializeField]
    private string resolutionTextKey;
    [SerializeField]
    private float requiredSupport = 50;

    [SerializeField]
    private bool hasDuration;
    [SerializeField]
    private int timeDuration;
    [SerializeField]
    private int propositionCost;
    [SerializeField]
    private int actionPointsPropositionCost;
    [SerializeField]
    private bool useDefinedCost;
    [SerializeField]
    private bool cannotBeDisabled;
    [SerializeField]
    private bool useDefinedAPCost;
    [SerializeField]
    private ResolutionRating resolutionRating;
    [SerializeField]
    private ResolutionProposeProbability proposeProbability;
    [SerializeField]
    private bool hideInTutorial;

    [SerializeField]
    private List<ResolutionEffectToDisplay> effectsToDisplay = new List<ResolutionEffectToDisplay>();
    [SerializeField]
    private List<ResolutionEffect> effects = new List<ResolutionEffect>();
    [SerializeField]
    private List<ResolutionCondition> conditions = new List<ResolutionCondition>();

    /// <summary>
    /// Not serialized by Unity; it is filled on first use through CurrentResolutionsManager and
    /// cached for later reads.
    /// </summary>
    private ResolutionsManager currentResolutionsManager;

    [SerializeField]
    private bool proposerCanBeSelected = true;
    [SerializeField]
    private bool targetSelectedByPlayer = false;
    [SerializeField]
    private int targetLimit = 5;
    [SerializeField]
    private bool hasTargetLimit = false;
    /// <summary>
    /// Runtime-only flag. LoadLocalization sets it to true when it finds an ATTACK_TARGET effect,
    /// and nothing in this class resets it to false.
    /// </summary>
    private bool haveAttackTargetEffect = false;

    [SerializeField]
    private bool showInEditor = true;

    [SerializeField]
    private bool showConditionsInEditor = false;
    [SerializeField]
    private bool showEffectsInEditor = false;

    public string ResolutionId { get => resolutionId; set => resolutionId = value; }

    public string ResolutionName { get { return resolutionName; } set { resolutionName = value; } }
    public string ResolutionNameKey { get => resolutionNameKey; set => resolutionNameKey = value; }
    public string ResolutionText { get { return resolutionText; } set { resolutionText = value; } }
    public string ResolutionTextKey { get => resolutionTextKey; set => resolutionTextKey = value; }
    public float RequiredSupport { get => requiredSupport; set => requiredSupport = value; }
    public bool HasDuration { get { return hasDuration; } set { hasDuration = value; } }
    public int TimeDuration { get { return timeDuration; } set { timeDuration = value; } }
    /// <summary>
    /// The stored propositionCost is returned only when UseDefinedCost is true; otherwise the
    /// manager's shared cost is used, so the setter has no visible effect while that flag is false.
    /// Example: stored 20, flag false, manager cost 10 gives 10.
    /// </summary>
    public int PropositionCost
    {
        get
        {
            if (UseDefinedCost)
            {
                return propositionCost;
            }
            return CurrentResolutionsManager.PropositionCost;
        }
        set { propositionCost = value; }
    }
    /// <summary>
    /// Same rule as PropositionCost, but keyed on UseDefinedAPCost and the manager's action point
    /// cost.
    /// </summary>
    public int ActionPointsPropositionCost
    {
        get
        {
            if (UseDefinedAPCost)
            {
                return actionPointsPropositionCost;
            }

            return CurrentResolutionsManager.PropositionActionPointsCost;
        }
        set { actionPointsPropositionCost = value; }
    }
    public bool UseDefinedCost { get { return useDefinedCost; } set { useDefinedCost = value; } }
    public bool CannotBeDisabled { get => cannotBeDisabled; set => cannotBeDisabled = value; }
    public bool UseDefinedAPCost { get => useDefinedAPCost; set => useDefinedAPCost = value; }
    /// <summary>
    /// Creates an empty ResolutionRating on the first read when none was assigned, so callers never
    /// get null. The created instance is kept for later reads.
    /// </summary>
    public ResolutionRating Rating
    {
        get
        {
            if (resolutionRating == null)
            {
                resolutionRating = ScriptableObject.CreateInstance<ResolutionRating>();
            }

            return resolutionRating;
        }
        set { resolutionRating = value; }
    }
    public ResolutionProposeProbability ProposeProbability { get => proposeProbability; set => proposeProbability = value; }
    public bool HideInTutorial { get => hideInTutorial; set => hideInTutorial = value; }

    /// <summary>
    /// Resolved lazily from GlobalManager.Instance and cached, so GlobalManager must exist when
    /// this is first read.
    /// </summary>
    public ResolutionsManager CurrentResolutionsManager
    {
        get
        {
            if (currentResolutionsManager == null)
            {
                currentResolutionsManager = GlobalManager.Instance.resolutionsManager;
            }

            return currentResolutionsManager;
        }
    }




    public List<ResolutionEffectToDisplay> EffectsToDisplay { get => effectsToDisplay; set => effectsToDisplay = value; }
    public List<ResolutionEffect> Effects { get => effects; set => effects = value; }
    public List<ResolutionCondition> Conditions { get => conditions; set => conditions = value; }
    public bool ProposerCanBeSelected { get => proposerCanBeSelected; set => proposerCanBeSelected = value; }
    public bool TargetSelectedByPlayer { get { return targetSelectedByPlayer; } set { targetSelectedByPlayer = value; } }
    public int TargetLimit { get { return targetLimit; } set { targetLimit = value; } }
    public bool HasTargetLimit { get { return hasTargetLimit; } set { hasTargetLimit = value; } }
    public bool ShowInEditor { get => showInEditor; set => showInEditor = value; }
    public bool ShowConditionsInEditor { get { return showConditionsInEditor; } set { showConditionsInEditor = value; } }
    public bool ShowEffectsInEditor { get { return showEffectsInEditor; } set { showEffectsInEditor = value; } }

    public bool HaveAttackTargetEffect { get => haveAttackTargetEffect; }

    /// <summary>
    /// Looks up both keys and each displayed effect's key. Any lookup that returns an empty string
    /// is replaced by a single space, so none of these fields is left empty after this runs.
    /// </summary>
    public void LoadLocalization()
    {
        LanguageManager languageManager = LanguageManager.Instance;
        //load key
        string value = languageManager.GetValue(resolutionNameKey);

        if (value != string.Empty)
        {
            resolutionName = value;
        }
        else
        {
            resolutionName = " ";
        }

        value = languageManager.GetValue(resolutionTextKey);
        if (value != string.Empty)
        {
            resolutionText = value;
        }
        else
        {
            resolutionText = " ";
        }

        for (int i = 0; i < EffectsToDisplay.Count; i++)
        {
            value = languageManager.GetValue(EffectsToDisplay[i].EffectNameKey);
            if (value != string.Empty)
            {
                EffectsToDisplay[i].EffectNameText = value;
            }
            else
            {
                EffectsToDisplay[i].EffectNameText = " ";
            }
        }


        // Null entries are skipped and the loop stops at the first ATTACK_TARGET effect. The flag
        // only ever goes from false to true here.
        for (int i = 0; i < Effects.Count; i++)
        {
            if (Effects[i] != null && Effects[i].CurrentEffectType == ResolutionEffect.EffectType.ATTACK_TARGET)
            {
                haveAttackTargetEffect = true;
                break;
            }
        }
    }

    /// <summary>
    /// Builds a proposition that shares data with this definition. The Conditions list and the
    /// Rating and ProposeProbability objects are assigned by reference, and the effect entries are
    /// the same instances. As a result, state set on an effect or on the rating through one
    /// proposition is seen by every proposition made from this definition.
    /// </summary>
    public ResolutionProposition GetResolutionProposition()
    {
        ResolutionProposition newResolution = new ResolutionProposition();

        // copy data from resolution definition
        newResolution.ResolutionId = ResolutionId;
        newResolution.ResolutionName = ResolutionName;
        newResolution.ResolutionText = ResolutionText;

        newResolution.HasDuration = HasDuration;
        newResolution.HasTargetLimit = HasTargetLimit;
        newResolution.TargetLimit = TargetLimit;
        // newResolution is typed as ResolutionProposition, so this writes that class's own
        // TimeDuration field rather than the inherited one.
        newResolution.TimeDuration = TimeDuration;

        newResolution.Conditions = Conditions;

        newResolution.TargetSelectedByPlayer = TargetSelectedByPlayer;

        newResolution.UseDefinedAPCost = UseDefinedAPCost;
        // The getters resolve the cost first, so the proposition stores the effective value at
        // this moment. If the copied flag is false, the proposition will still read the manager's
        // current cost instead.
        newResolution.ActionPointsPropositionCost = ActionPointsPropositionCost;
        newResolution.UseDefinedCost = UseDefinedCost;
        newResolution.PropositionCost = PropositionCost;

        newResolution.ProposerCanBeSelected = ProposerCanBeSelected;
        newResolution.Rating = Rating;
        newResolution.ProposeProbability = ProposeProbability;
        newResolution.RequiredSupport = RequiredSupport;
        newResolution.CannotBeDisabled = CannotBeDisabled;

        // This value is only meaningful once LoadLocalization has run on this definition.
        newResolution.haveAttackTargetEffect = HaveAttackTargetEffect;

        // add new effect objects to resolution
        for (int j = 0; j < Effects.Count; j++)
        {
            newResolution.Effects.Add(Effects[j]);
        }

        // add new effects to display to resolution
        for (int j = 0; j < EffectsToDisplay.Count; j++)
        {
            newResolution.EffectsToDisplay.Add(EffectsToDisplay[j]);
        }

        return newResolution;
    }

    public void StartNew()
    {
    }

    /*
     * Save the current state in the binary writer for load/save
     */
    public void SaveState(BinaryWriter bw)
    {
        //nie zapisujemy conditions i effektOw, poniewaz one sa tutaj predefiniowane i pobierane

        bw.Write(resolutionId);
        // Raw fields are written, not the cost getters, so the stored costs are saved even while
        // the manager's costs are in effect. The order and types written here must match LoadState
        // exactly.
        bw.Write(resolutionName);
        bw.Write(resolutionText);
        bw.Write(requiredSupport);
        bw.Write(hasDuration);
        bw.Write(timeDuration);
        bw.Write(propositionCost);
        bw.Write(actionPointsPropositionCost);
        bw.Write(useDefinedCost);
        bw.Write(useDefinedAPCost);
        bw.Write(proposerCanBeSelected);
        bw.Write(targetSelectedByPlayer);
        bw.Write(targetLimit);
        bw.Write(hasTargetLimit);
    }

    /*
     * Load state from a specific binary reader for load/save
     */
    public void LoadState(BinaryReader br)
    {
        // Reads in the same order that SaveState writes: three strings, a float, then the bools
        // and ints in sequence. Reordering either side shifts and corrupts every later field.
        resolutionId = br.ReadString();
        resolutionName = br.ReadString();
        resolutionText = br.ReadString();
        requiredSupport = br.ReadSingle();
        hasDuration = br.ReadBoolean();
        timeDuration = br.ReadInt32();
        propositionCost = br.ReadInt32();
        actionPointsPropositionCost = br.ReadInt32();
        useDefinedCost = br.ReadBoolean();
        useDefinedAPCost = br.ReadBoolean();
        proposerCanBeSelected = br.ReadBoolean();
        targetSelectedByPlayer = br.ReadBoolean();
        targetLimit = br.ReadInt32();
        hasTargetLimit = br.ReadBoolean(); ;
    }

    /// <summary>
    /// Only action points decide affordability here; the money check is available separately
    /// through HasRequiredMoney.
    /// </summary>
    public bool CanAffordToPropose(GlobalPlayer proposer)
    {
        return HasRequiredActionPoints(proposer);
    }
    public bool HasRequiredMoney(GlobalPlayer proposer)
    {
        // Compares against the effective cost, so with UseDefinedCost false this uses the
        // manager's cost. Equality passes: money 10 against a cost of 10 returns true.
        return proposer.Economy.Money.ParameterValue >= PropositionCost;
    }

    public bool HasRequiredActionPoints(GlobalPlayer proposer)
    {
        return proposer.ActionPoints.ParameterValue >= ActionPointsPropositionCost;
    }
}
