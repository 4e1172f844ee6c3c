/*
 * Models one player's instance of a project built from a shared ProjectDefinition. It reads costs
 * and display data from the definition unless the definition's SetupTool copy flags substitute
 * values, and decides whether the project can start, run or be stopped. A constructor taking only
 * a definition sets up empty dependency lists and the effect mapping, while the player constructor
 * copies an existing project with its parent id, child ids and copied effects.
 * FillProjectsDependencies resolves required and forbidden names into Project links and
 * back-links, which HaveResources and the disable checks then read. The lifecycle runs OnStart
 * (Inplementing), OnActivation (Active, effects applied, maintenance added), OnEnd (Cooldown,
 * effects reverted, maintenance removed) and OnCooldownEnd (Ready), with parents and children
 * locking, unlocking and blocking ending along the way.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static ParameterProvider;

public class Project : Program
{
    /// <summary>
    /// Shared source of defaults; the player constructor reuses the same definition object as the
    /// project it copies.
    /// </summary>
    protected ProjectDefinition definition;
    /// <summary>
    /// Raised only through the State setter; SetState changes the state without notifying
    /// subscribers.
    /// </summary>
    public event Action<ProgramState> OnStateChange;
    const string elementTypeName = "Project";
    protected ProgramState state;
    /// <summary>
    /// Set only by the player constructor or the Owner setter; ProgramsOwner, maintenance
    /// bookkeeping and the unique registration all read it.
    /// </summary>
    protected GlobalPlayer owner;
    /// <summary>
    /// Cleared on activation and again when the cooldown ends.
    /// </summary>
    protected ProgramInProcess runningProject;

    /// <summary>
    /// Per-instance effects filled by the player constructor; activation, ending and reverting act
    /// on these, not on the definition's Effects list.
    /// </summary>
    List<EffectValue> ownEffects = new List<EffectValue>();
    /// <summary>
    /// Id of the parent project among the owner's programs; any negative value means no parent,
    /// which GetParentProject, HaveActiveParent and OnCooldownEnd treat as a root.
    /// </summary>
    protected int projectParent = -1;
    /// <summary>
    /// Ids of child projects, resolved through the owner's PlayerPrograms each time they are used.
    /// </summary>
    protected List<int> projectChilds = new List<int>();

    /// <summary>
    /// Builds a project from its definition alone: no owner, parent, children or own effects are
    /// set, only empty dependency lists, the hidden flag and the effect mapping.
    /// </summary>
    public Project(ProjectDefinition definition)
    {
        this.definition = definition;
        RequiredProjectsList = new List<Project>();
        ForbiddenProjectsList = new List<Project>();
        ForbiddenByProjectsList = new List<Project>();
        RequiredByProjectsList = new List<Project>();
        IsHiden = definition.isHidden;
        HandleEffectsMapping();
    }

    /// <summary>
    /// Creates a player's copy of an existing project: it shares the definition, copies the parent
    /// id and the child ids into this instance's own list, starts in Ready without raising
    /// OnStateChange, and gets fresh dependency lists that FillProjectsDependencies has to
    /// populate.
    /// </summary>
    public Project(GlobalPlayer player, Project project)
    {
        owner = player;
        definition = project.definition;
        DescriptionKey = definition.descriptionKey;
        this.projectParent = project.projectParent;
        projectChilds.AddRange(project.ProjectChilds);
        state = ProgramState.Ready;
        IsParentHidden = project.IsParentHidden;

        RequiredProjectsList = new List<Project>();
        ForbiddenProjectsList = new List<Project>();
        ForbiddenByProjectsList = new List<Project>();
        RequiredByProjectsList = new List<Project>();
        HandleEffectsMapping();

        // prepare effects list
        for (int i = 0; i < project.Effects.Count; i++)
        {
            // Each definition effect goes through GetCopy, and OwnEffects holds the results rather
            // than the definition's entries.
            EffectValue temp = project.Effects[i].GetCopy();
            OwnEffects.Add(temp);
        }
    }

    public ProjectDefinition Definition
    {
        get
        {
            return definition;
        }
    }
    public override int Pid
    {
        get
        {
            return Definition.Pid;
        }
    }
    public List<string> RequiredProjectsNames
    {
        get
        {
            return definition.requiredProjects;
        }
    }
    public List<string> ForbiddenProjectsNames
    {
        get
        {
            return definition.forbiddenProjects;
        }
    }
    public List<Project> ForbiddenProjectsList
    {
        get;
        private set;
    }
    public List<Project> ForbiddenByProjectsList
    {
        get;
        private set;
    }
    public List<Project> RequiredByProjectsList
    {
        get;
        private set;
    }
    public List<Project> RequiredProjectsList
    {
        get;
        private set;
    }
    public bool IsParentHidden
    {
        get;
        set;
    }
    /// <summary>
    /// Like most getters below, returns the SetupTool value when its copy flag is set and the
    /// definition value otherwise; the flag is read on every access, so changing it changes the
    /// result at once.
    /// </summary>
    public string DisplayName
    {
        get
        {
            if (SetupTool.copyDisplayName)
            {
                return SetupTool.displayName;
            }
            return Definition.displayName;
        }
    }
    public override string Name
    {
        get
        {
            if (SetupTool.copyName)
            {
                return SetupTool.name;
            }
            return Definition.name;
        }
    }
    public override string Description
    {
        get
        {
            if (SetupTool.copyDescription)
            {
                return SetupTool.description;
            }
            return Definition.description;
        }
    }
    public string ShortDescription
    {
        get
        {
            if (SetupTool.copyShortDescription)
            {
                return SetupTool.shortDescription;
            }
            return Definition.shortDescription;
        }
    }
    
    public string NoEffectText
    {
        get
        {
            return Definition.noEffectsDescription;
        }
    }
    public override string ElementTypeName
    {
        get
        {
            return elementTypeName;
        }
    }
    public bool UpdateCostAfterProvinceAction
    {
        get
        {
            return Definition.updateCostAfterProvinceAction;
        }
    }
    public override Texture Icon
    {
        get
        {
            if (SetupTool.copyIcon)
            {
                return SetupTool.icon;
            }
            
            return Definition.icon;
        }
    }
    public override Sprite IconSprite
    {
        get
        {
            if (SetupTool.copyIconSprite)
            {
                return SetupTool.iconSprite;
            }

            return Definition.iconSprite;
        }
    }
    public override int InplementationTime
    {
        get
        {
            if (SetupTool.copyInplementationTime)
            {
                return SetupTool.inplementationTime;
            }
            return Definition.inplementationTime;
        }
    }
    public override int ColdownTime
    {
        get
        {
            if (SetupTool.copyCooldownTime)
            {
                return SetupTool.cooldownTime;
            }
            return Definition.cooldownTime;
        }
    }
    public override int InplementationMoney
    {
        get
        {
            if (SetupTool.copyInplementationMoney)
            {
                return SetupTool.inplementationMoney;
            }
            return Definition.inplementationMoney;
        }
    }
    public override int InplementationAP
    {
        get
        {
            if (SetupTool.copyInplementationAP)
            {
                return SetupTool.inplementationAP;
            }
            return Definition.inplementationAP;
        }
    }
    public override int MaintenceMoney
    {
        get
        {
            if (SetupTool.copyMaintanceMoney)
            {
                return SetupTool.maintanceMoney;
            }
            return Definition.maintanceMoney;
        }
    }
    public override int MaintenceAP
    {
        get
        {
            if (SetupTool.copyMaintanceAp)
            {
                return SetupTool.maintanceAP;
            }
            return Definition.maintanceAP;
        }
    }
    /// <summary>
    /// Flag for scaling costs by province count; the per-province factor itself is
    /// ScaleCostToProvinceNr.
    /// </summary>
    public bool ScaleCostToCountrySize
    {
        get
        {
            if (SetupTool.copyScaleCostToProvinceNr)
            {
                return SetupTool.scaleCostToProvinceNr;
            }
            return Definition.scaleCostToProvinceNr;
        }
    }
    public float ScaleCostToProvinceNr
    {
        get
        {
            if (SetupTool.copyCostPerProvince)
            {
                return SetupTool.costPerProvince;
            }
            return Definition.costPerProvince;
        }
    }
    /// <summary>
    /// Resource factors have no SetupTool override; the scaling helpers use them instead of the
    /// money factors when isResources is true.
    /// </summary>
    public float ScaleResourceCostToProvinceNr
    {
        get
        {
            return Definition.resourcesCostPerProvince;
        }
    }

    public float ScaleResourceCostToPopulation
    {
        get
        {
            return Definition.resourcesCostPerPopulation;
        }
    }
    public float ScaleResourceCostToGDP
    {
        get
        {
            return Definition.resourcesCostPerGdp;
        }
    }


    public bool ScaleCostToCountryPopulation
    {
        get
        {
            if (SetupTool.copyScaleCostToPopulation)
            {
                return SetupTool.scaleCostToPopulation;
            }
            return Definition.scaleCostToPopulation;
        }
    }
    public float ScaleCostToPopulation
    {
        get
        {
            if (SetupTool.copyCostPerPopulationPopulationMember)
            {
                return SetupTool.costPerPopulationPopulationMember;
            }
            return Definition.costPerPopulationPopulationMember;
        }
    }

    public bool ScaleCostToGDP
    {
        get
        {
            if (SetupTool.copyScaleCountryGdp)
            {
                return SetupTool.scaleCountryGdp;
            }
            return Definition.scaleCountryGdp;
        }
    }
    public float GdpCostScale
    {
        get
        {
            if (SetupTool.copyCostPerGdp)
            {
                return SetupTool.costPerGdp;
            }
            return Definition.costPerGdp;
        }
    }
    /// <summary>
    /// Implementation flags and factors feed only ScaleImplementationMod, so they affect the start
    /// money and AP costs but not maintenance or resources.
    /// </summary>
    public bool ScaleImplementationToGdp
    {
        get
        {
            if (SetupTool.copyScaleImplementationToGdp)
            {
                return SetupTool.scaleImplementationToGdp;
            }
            return Definition.scaleImplementationToGdp;
        }
    }

    public float ImplementationScalePerGdp
    {
        get
        {
            if (SetupTool.copyImplementationScalePerGdp)
            {
                return SetupTool.implementationScalePerGdp;
            }
            return Definition.implementationScalePerGdp;
        }
    }

    public bool ScaleImplementationToPopulation
    {
        get
        {
            if (SetupTool.copyScaleImplementationToPopulation)
            {
                return SetupTool.scaleImplementationToPopulation;
            }
            return Definition.scaleImplementationToPopulation;
        }
    }

    public float ImplementationScalePerPopulation
    {
        get
        {
            if (SetupTool.copyImplementationScalePerPopulation)
            {
                return SetupTool.implementationScalePerPopulation;
            }
            return Definition.implementationScalePerPopulation;
        }
    }

    public bool ScaleImplementationToProvinceNumber
    {
        get
        {
            if (SetupTool.copyScaleImplementationToProvinceNumber)
            {
                return SetupTool.scaleImplementationToProvinceNumber;
            }
            return Definition.scaleImplementationToProvinceNumber;
        }
    }

    public float ImplementationScalePerProvince
    {
        get
        {
            if (SetupTool.copyImplementationScalePerProvince)
            {
                return SetupTool.implementationScalePerProvince;
            }
            return Definition.implementationScalePerProvince;
        }
    }


    public List<EffectValue> OwnEffects
    {
        get
        {
            return ownEffects;
        }
    }
    /// <summary>
    /// Returns the definition's shared list, which HandleEffectsMapping and the activation popup
    /// read.
    /// </summary>
    public override List<EffectValue> Effects
    {
        get
        {
            return Definition.effects;
        }
    }
    /// <summary>
    /// is project have active status
    /// </summary>
    public bool IsProjectActive
    {
        get
        {
            return state == ProgramState.Active;
        }
    }
    /// <summary>
    /// Is ready to start
    /// </summary>
    public bool IsProjectReadyToActivation
    {
        get
        {
            return state == ProgramState.Ready;
        }
    }
    public int ProjectParent
    {
        get
        {
            return projectParent;
        }
        set
        {
            projectParent = value;
        }
    }
    public List<int> ProjectChilds
    {
        get
        {
            return projectChilds;
        }
        set
        {
            projectChilds = value;
        }
    }
    /// <summary>
    /// The setter notifies OnStateChange subscribers with the new value every time, even when it
    /// equals the old one.
    /// </summary>
    public ProgramState State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            if (OnStateChange != null)
                OnStateChange(state);
        }

    }
    /// <summary>
    /// Changes the state silently, without raising OnStateChange.
    /// </summary>
    public void SetState(ProgramState cstate)
    {
        state = cstate;
    }
    /// <summary>
    /// Always true; assignments are ignored.
    /// </summary>
    public override bool StayForever
    {
        get
        {
            return true;
        }
        set
        {
        }
    }
    public override bool IsProject
    {
        get
        {
            return true;
        }
    }
    public bool IsUnique
    {
        get
        {
            return Definition.isUnique;
        }
    }
    public bool HaveChilds
    {
        get
        {
            return ProjectChilds.Count > 0;
        }
    }
    /// <summary>
    /// Cleared on children by LockAferStart and OnEnd, and set again by AfterActivity and
    /// OnCooldownEnd.
    /// </summary>
    protected bool unlock = true;
    public bool Unlock
    {
        get
        {
            return unlock;
        }
        set
        {
            unlock = value;
        }
    }
    /// <summary>
    /// A definition with isCancelDisabled makes the getter return false regardless of the stored
    /// flag, which CheckPosiblesOfEnding and AfterActivity keep updating.
    /// </summary>
    protected bool canBeEnded = true;
    public bool CanBeEnded
    {
        get
        {
            if (definition.isCancelDisabled)
            {
                return false;
            }
            return canBeEnded;
        }
        set
        {
       
            canBeEnded = value;
        }
    }
    public GlobalPlayer Owner
    {
        get
        {
            return owner;
        }
        set
        {
            owner = value;
        }
    }
    /// <summary>
    /// Reads owner.Programs, so it needs owner to have been set by the player constructor or the
    /// Owner setter.
    /// </summary>
    public PlayerPrograms ProgramsOwner
    {
        get
        {
            return owner.Programs;
        }
    }
    public ProgramInProcess RunningProject
    {
        get
        {
            return runningProject;
        }
        set
        {
            runningProject = value;
        }
    }

    public virtual int RequiredHDILevel
    {
        get
        {
            return definition.requiredHDILevel;
        }
    }

    public virtual float ResourcesCost
    {
        get
        {
            return definition.resourcesCost;
        }
    }

    /// <summary>
    /// Distinct ParameterMapping values among the definition effects, rebuilt by
    /// HandleEffectsMapping.
    /// </summary>
    private List<ParameterMappingType> effectsMapping = new List<ParameterMappingType>();
    protected List<ParameterMappingType> EffectsMapping
    {
        get
        {
            return this.effectsMapping;
        }
    }

    public ProjectDefinitionSetupTool SetupTool
    {
        get
        {
            return Definition.SetupTool;
        }
    }

    /// <summary>
    /// Clears and rebuilds the list with each mapping once; e.g. effects mapped A, B, A give [A,
    /// B]. Both constructors call it.
    /// </summary>
    private void HandleEffectsMapping()
    {
        EffectsMapping.Clear();
        for (int i = 0; i < Effects.Count; i++)
        {
            ParameterMappingType paraType = Effects[i].ParameterMapping;
            if (!EffectsMapping.Contains(paraType))
            {
                EffectsMapping.Add(paraType);
            }
        }
    }

    public bool IsEffectAvailable(ParameterMappingType mapping)
    {
        return EffectsMapping.Contains(mapping);
    }

    /// <summary>
    /// Start check: == binds tighter than &amp;, so the first term is CheckImplementationSlots
    /// &amp; (CheckActionPoints == true). Both operands are evaluated, and with isRevert true it
    /// equals both being true. The remaining checks short-circuit from left to right, so an HDI
    /// failure skips the resource and dependency checks.
    /// </summary>
    public override bool HaveResources(GlobalPlayer gp, GlobalPlayer otherPlayer)
    {
        bool isRevert = true ;

        return CheckImplementationSlots(gp) & CheckActionPoints(gp) == isRevert
                && CheckHDILevel(gp)
                && CheckResources(gp)
                && CheckRequiredProjects()
                && CheckForbiddenProjects(gp)
                && !IsProjectForbidden();
    }
    /// <summary>
    /// Compares current action points with the scaled start AP cost after the cap.
    /// </summary>
    public bool CheckActionPoints(GlobalPlayer player)
    {
        return player.ActionPoints.ParameterValue >= this.GetProjectAPCost(player);
    }
    public bool CheckHDILevel(GlobalPlayer player)
    {
        return player.Economy.HDI.HdiLevel >= RequiredHDILevel;
    }
    /// <summary>
    /// Needs at least one free slot; e.g. 3 total with 3 in use gives 0, so false.
    /// </summary>
    public bool CheckImplementationSlots(GlobalPlayer player)
    {
        PlayerPrograms programs = player.Programs;
        return programs.TotalProjectImplementationSlots - programs.ProjectImplementationSlotsInUse > 0;
    }

    /// <summary>
    /// Every required project must be Active; one still Inplementing fails the check. An empty list
    /// passes.
    /// </summary>
    public bool CheckRequiredProjects()
    {
        //check if required projects is active
        for (int i = 0; i < RequiredProjectsList.Count; i++)
        {
            if (!RequiredProjectsList[i].IsProjectActive)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// True if any project that forbids this one is Active or Inplementing; the list is filled by
    /// the other projects' FillProjectsDependencies.
    /// </summary>
    public bool IsProjectForbidden()
    {
        //check if projects that forbid this one are active or implementing
        for (int i = 0; i < ForbiddenByProjectsList.Count; i++)
        {
            if ((ForbiddenByProjectsList[i].IsProjectActive) || (ForbiddenByProjectsList[i].State == ProgramState.Inplementing))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Back-link counterpart used by ProjectCanBeDisabled: this project cannot be disabled while a
    /// dependent is Active or Inplementing.
    /// </summary>
    public bool IsRequiredByOtherProject()
    {
        //check if projects that require this one are active or implementing
        for (int i = 0; i < RequiredByProjectsList.Count; i++)
        {
            if ((RequiredByProjectsList[i].IsProjectActive) || (RequiredByProjectsList[i].State == ProgramState.Inplementing))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fails if any project this one forbids is Active or Inplementing; together with
    /// IsProjectForbidden, the exclusion holds in both directions.
    /// </summary>
    public bool CheckForbiddenProjects(GlobalPlayer player)
    {
        PlayerPrograms programs = player.Programs;
        //check if forbidden projects is active
        for (int i = 0; i < ForbiddenProjectsList.Count; i++)
        {
            if ((ForbiddenProjectsList[i].IsProjectActive) || (ForbiddenProjectsList[i].State == ProgramState.Inplementing))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// A base cost of exactly 0 passes without reading the economy; otherwise the available
    /// resources are compared with GetProjectResourcesCost, which may scale the base.
    /// </summary>
    public bool CheckResources(GlobalPlayer player)
    {
        if (ResourcesCost == 0)
        {
            return true;
        }
       return player.Economy.NaturalResources.AvailableResources >= this.GetProjectResourcesCost(player);
    }
    /// <summary>
    /// Locks each child id that resolves; ids that do not resolve are skipped.
    /// </summary>
    public void LockAferStart(PlayerPrograms programs)
    {
        for (int i = 0; i < ProjectChilds.Count; i++)
        {
            Project temp = programs.GetProject(ProjectChilds[i]);
            if (temp != null)
            {
                temp.unlock = false;
            }
        }
    }
    /// <summary>
    /// Resolves names to projects in the given PlayerPrograms and registers this project in each
    /// found project's RequiredBy or ForbiddenBy list. Back-links therefore exist only from
    /// projects that have run this.
    /// </summary>
    public void FillProjectsDependencies(PlayerPrograms playerPrograms)
    {
        FillProjectsList(RequiredProjectsNames, RequiredProjectsList, playerPrograms);
        FillProjectsList(ForbiddenProjectsNames, ForbiddenProjectsList, playerPrograms, true);
    }
    /// <summary>
    /// Unknown names are skipped. The list being filled is cleared first, but the back-lists on the
    /// other projects are only appended to.
    /// </summary>
    private void FillProjectsList(List<string> projectNamesList, List<Project> projectsListToFill, PlayerPrograms playerPrograms, bool addToForbiddenByList = false)
    {
        projectsListToFill.Clear();
        for (int i = 0; i < projectNamesList.Count; i++)
        {
            Project tempProject = playerPrograms.GetProject(projectNamesList[i]);
            if (tempProject != null)
            {
                projectsListToFill.Add(tempProject);

                if (addToForbiddenByList)
                {
                    tempProject.ForbiddenByProjectsList.Add(this);
                }
                else
                {
                    tempProject.RequiredByProjectsList.Add(this);
                }
            }
        }
    }
    /// <summary>
    /// Sums the enabled implementation scalings and falls back to 1 when none is enabled; e.g. 20
    /// provinces at 0.5 with nothing else gives 10, so 100 base money costs 1000. An enabled flag
    /// with factor 0 gives 0, making the start cost 0.
    /// </summary>
    float ScaleImplementationMod(GlobalPlayer gp)
    {
        bool isScaleChange = false;
        float mod = 0;

        if (ScaleImplementationToProvinceNumber)
        {
            mod += gp.Provinces.Count * ImplementationScalePerProvince;
            isScaleChange = true;
        }
        if (ScaleImplementationToPopulation)
        {
            mod += gp.Population.ParameterValue * (float)ImplementationScalePerPopulation;
            isScaleChange = true;
        }
        if (ScaleImplementationToGdp)
        {
            mod += gp.Economy.GDP.ParameterValue * (float)ImplementationScalePerGdp;
            isScaleChange = true;
        }
        if (!isScaleChange)
        {
            mod = 1;
        }
        return mod;
    }

    /// <summary>
    /// Returns 0 when province scaling is off, so GetMaintenanceCostAfterScale can add all three
    /// helpers unconditionally.
    /// </summary>
    public float GetMaintenanceProvinceScaleMod(GlobalPlayer gp, bool isResources = false)
    {
        if (ScaleCostToCountrySize)
        {
            int value = gp.Provinces.Count;
            float scale = isResources ? ScaleResourceCostToProvinceNr : ScaleCostToProvinceNr;
            return value * scale;
        }
        return 0;
    }
    public float GetMaintenanceGDPScaleMod(GlobalPlayer gp, bool isResources = false)
    {
        if (ScaleCostToGDP)
        {
            int value = gp.Economy.GDP.ParameterValue;
            float scale = isResources ? ScaleResourceCostToGDP : GdpCostScale;
            return value * (float)scale;
        }
        return 0;
    }
    public float GetMaintenancePopulationScaleMod(GlobalPlayer gp, bool isResources = false)
    {
        if (ScaleCostToCountryPopulation)
        {
            int value = gp.Population.ParameterValue;
            float scale = isResources ? ScaleResourceCostToPopulation : ScaleCostToPopulation;
            return value * (float)scale;
        }
        return 0;
    }

    /// <summary>
    /// Gives the same sum as the three maintenance helpers combined, choosing money or resource
    /// factors by isResources, and uses 1 when no scaling is enabled.
    /// </summary>
    float ScaleMod(GlobalPlayer gp, bool isResources)
    {
        bool isScaleChange = false;
        float mod = 0;


        if (ScaleCostToCountrySize)
        {
            if (!isResources)
            {
                mod += gp.Provinces.Count * ScaleCostToProvinceNr;
            }
            else
            {
                mod += gp.Provinces.Count * ScaleResourceCostToProvinceNr;
            }
            isScaleChange = true;
        }
        if (ScaleCostToCountryPopulation)
        {
            if (!isResources)
            {
                mod += gp.Population.ParameterValue * ScaleCostToPopulation;
            }
            else
            {
                mod += gp.Population.ParameterValue * ScaleResourceCostToPopulation;
            }
            isScaleChange = true;
        }
        if (ScaleCostToGDP)
        {
            if (!isResources)
            {
                mod += gp.Economy.GDP.ParameterValue * GdpCostScale;
            }
            else
            {
                mod += gp.Economy.GDP.ParameterValue * ScaleResourceCostToGDP;
            }
            isScaleChange = true;
        }
        if (!isScaleChange)
        {
            mod = 1;
        }
        return mod;
    }

    /// <summary>
    /// Rounds up; e.g. 150 money with mod 0.01 gives 1.5, charged as 2.
    /// </summary>
    public int GetProjectMoneyCost(GlobalPlayer gp)
    {
        return Mathf.CeilToInt(InplementationMoney * ScaleImplementationMod(gp));
    }
    /// <summary>
    /// The scaled AP cost is rounded up, then capped at the global action points limit; e.g. 4 AP
    /// with mod 3 gives 12, which a limit of 10 reduces to 10.
    /// </summary>
    public int GetProjectAPCost(GlobalPlayer gp)
    {
        return Mathf.Min(GlobalManager.Instance.Data.others.actionPointsLimit, Mathf.CeilToInt(InplementationAP * ScaleImplementationMod(gp)));
    }
    /// <summary>
    /// Without any cost scaling flag the base maintenance is returned as is; with one, the base is
    /// multiplied by each enabled scale rather than kept as a floor.
    /// </summary>
    public int GetProjectMoneyMaintance(GlobalPlayer gp)
    {
        if (this.ScaleCostToCountryPopulation || this.ScaleCostToCountrySize || this.ScaleCostToGDP)
        {
            return GetMaintenanceCostAfterScale(gp, this.MaintenceMoney);
        }
        return MaintenceMoney;
    }

    /// <summary>
    /// Each component is rounded up on its own before summing; e.g. base 3 with population mod 0.5
    /// and province mod 0.2 gives ceil(1.5) + ceil(0.6) + 0 = 3. There is no fallback to 1 here,
    /// and the callers only use it when a scaling flag is set.
    /// </summary>
    protected int GetMaintenanceCostAfterScale(GlobalPlayer gp, float baseValue, bool isResource = false)
    {
        int population = Mathf.CeilToInt(GetMaintenancePopulationScaleMod(gp, isResource) * baseValue);
        int province = Mathf.CeilToInt(GetMaintenanceProvinceScaleMod(gp, isResource) * baseValue);
        int gdp = Mathf.CeilToInt(GetMaintenanceGDPScaleMod(gp, isResource) * baseValue);
        int costAfetrScale = gdp + province + population;
        return costAfetrScale;
    }

    /// <summary>
    /// Uses the resource factors when scaling; the unscaled cost is the base rounded up.
    /// </summary>
    public int GetProjectResourcesCost(GlobalPlayer gp)
    {
        if (this.ScaleCostToCountryPopulation || this.ScaleCostToCountrySize || this.ScaleCostToGDP)
        {
            return GetMaintenanceCostAfterScale(gp, this.ResourcesCost, true);
        }
        return Mathf.CeilToInt(this.ResourcesCost);
    }
    public int GetProjectAPMaintance(GlobalPlayer gp)
    {
        if (this.ScaleCostToCountryPopulation || this.ScaleCostToCountrySize || this.ScaleCostToGDP)
        {
            return GetMaintenanceCostAfterScale(gp, this.MaintenceAP);
        }
        return MaintenceAP;
    }
    /// <summary>
    /// Maintenance last added to the owner's economy; OnEnd and UpdateProjectMaintenance subtract
    /// exactly these values, so the totals stay consistent even if the country changed since
    /// activation.
    /// </summary>
    public int CurrentMaintenanceMoney
    {
        get;
        set;
    }
    public int CurrentMaintenanceAP
    {
        get;
        set;
    }
    /// <summary>
    /// Returns null for a negative parent id; otherwise returns whatever GetProject gives for that
    /// id.
    /// </summary>
    public Project GetParentProject()
    {
        if (projectParent >= 0)
        {
            Project parent = ProgramsOwner.GetProject(projectParent);
            return parent;
        }

        return null;
    }
    /// <summary>
    /// A project without a parent counts as having an active parent; with a parent id, the parent
    /// must resolve and be Active.
    /// </summary>
    public bool HaveActiveParent()
    {
        if (projectParent >= 0)
        {
            Project parent = ProgramsOwner.GetProject(projectParent);
            if (parent != null && parent.State == ProgramState.Active)
            {
                return true;
            }
            return false;
        }

        return true;
    }
    /// <summary>
    /// Sets canBeEnded to false as soon as any child is Active, and to true otherwise, including
    /// when there are no children. OnEnd calls this on the parent when a child stops.
    /// </summary>
    public void CheckPosiblesOfEnding()
    {
        bool haveActiveChilds = true;
        for (int i = 0; i < ProjectChilds.Count; i++)
        {
            Project tempChild = ProgramsOwner.GetProject(ProjectChilds[i]);
            //check if have active childs
            if (tempChild.State == ProgramState.Active)
            {
                haveActiveChilds = false;
            }
        }
        canBeEnded = haveActiveChilds;
    }


    // overided for internal project stuff
    public override void OnStart(ProgramInProcess process, bool isLoading = false)
    {
        base.OnStart(process, false);
        State = ProgramState.Inplementing;
    }
    /// <summary>
    /// Activate program. It should happen after inplementation period.
    /// </summary>
    /// <param name="process">Process from wichh you should take program and player</param>
    /// <returns>Will affect be sucessed (ignored)</returns>
    public override bool OnActivation(ProgramInProcess process, bool ignoreProbability = false, bool isLoadGame = false)
    {
        // The state becomes Active before AfterActivity and ApplyEffects run, so checks made
        // during those calls see this project as active.
        State = ProgramState.Active;
        runningProject = null;
        AfterActivity(process.Owner);
        ApplyEffects(process.Owner, false, isLoadGame);
        
        if (IsUnique)
        {
            // Registers with the owner field rather than process.Owner.
            GlobalManager.Instance.programs.UniqueProjectImplemented(owner, this);
        }

        if (process.Owner.IsHumanPlayer)
        {
            string playerInfo;
            playerInfo = LanguageManager.Instance.GetValue("PROJECT_IMPLEMENTED_INFO");
            UiPopup tempPopup = UnityUiRoot.Instance.PopupWindow;
            tempPopup.SetupProject(this);
            if (Effects.Count > 0)
            {
                // An empty NoEffectText is passed on as null.
                string emptyInfo = (NoEffectText != string.Empty) ? NoEffectText : null;
                tempPopup.SetupEffects(Effects, process.Owner, emptyInfo);
            }
            tempPopup.SetupOpenSound(GlobalManager.Instance.SoundManager.ProjectImplementSound);
            tempPopup.ShowOkPopup(null, playerInfo, DisplayName, UiPopupSetupManager.PopupType.empty, hideOnBack: true, icon: IconSprite);
        }
        return true;
    }
    /// <summary>
    /// With activateAsStartupProject, effects flagged DontActivateAaStartingProject are skipped,
    /// and all others get ApplyStart; in a normal activation every effect gets it. When loading a
    /// game, effects that ForbiddenEffectsOnLoad reports as double get false as the last argument.
    /// </summary>
    public void ApplyEffects(GlobalPlayer owner, bool activateAsStartupProject = false, bool isLoadGame = false)
    {
        int activationMode = 10;
        for (int i = 0; i < OwnEffects.Count; i++)
        {
            bool skipDoubleApply = isLoadGame && ForbiddenEffectsOnLoad.IsDoubleEffectForbidden(OwnEffects[i]);
            if (activateAsStartupProject && OwnEffects[i].DontActivateAaStartingProject == false)
            {
                OwnEffects[i].ApplyStart(owner, null, null, !skipDoubleApply);
            }
            else if (activateAsStartupProject && OwnEffects[i].DontActivateAaStartingProject == true)
            {
                activationMode = 10;
            }
            else
            {
                OwnEffects[i].ApplyStart(owner, null, null, !skipDoubleApply);
            }
        }
    }
    /// <summary>
    /// Runs each own effect's creation step, stops an Active parent from being ended, makes this
    /// project endable and unlocks every child. It then records the maintenance and adds it to the
    /// owner's economy totals.
    /// </summary>
    public void AfterActivity(GlobalPlayer owner)
    {
        for (int i = 0; i < OwnEffects.Count; i++)
        {
            OwnEffects[i].AppyCreate(owner, null, 0, this, null, DisplayName, null, null, null, this, string.Empty, 0);
        }

        Project temp = ProgramsOwner.GetProject(projectParent);
        if (temp != null)
        {
            if (temp.State == ProgramState.Active)
            {
                temp.canBeEnded = false;
            }
        }

        canBeEnded = true;
        for (int i = 0; i < ProjectChilds.Count; i++)
        {
            Project temp1 = this.ProgramsOwner.GetProject(ProjectChilds[i]);
            temp1.unlock = true;
        }

        // update maintenance values
        CurrentMaintenanceMoney = GetProjectMoneyMaintance(owner);
        CurrentMaintenanceAP = GetProjectAPMaintance(owner);
        owner.Economy.ProjectMoneyCost += CurrentMaintenanceMoney;
        owner.Economy.ProjectAPCost += CurrentMaintenanceAP;
    }
    /// <summary>
    /// Reverses activation: it reverts the own effects, enters Cooldown, lets the parent recompute
    /// whether it can end, locks every child and removes the maintenance recorded at activation.
    /// </summary>
    public override void OnEnd(ProgramInProcess process)
    {
        ApplyRevertEffects(process.Owner);
        State = ProgramState.Cooldown;
        Project parent = ProgramsOwner.GetProject(projectParent);
        if (parent != null)
        {
            parent.CheckPosiblesOfEnding();
        }

        for (int i = 0; i < ProjectChilds.Count; i++)
        {
            Project temp = ProgramsOwner.GetProject(ProjectChilds[i]);
            temp.unlock = false;
        }

        // reduce maintenance values
        owner.Economy.ProjectMoneyCost -= CurrentMaintenanceMoney;
        owner.Economy.ProjectAPCost -= CurrentMaintenanceAP;
    }
    /// <summary>
    /// Calls ApplyEnd on each own effect with the given player; this is the same loop as
    /// ApplyRevertEffects.
    /// </summary>
    public void ApplyEnd(GlobalPlayer projectOwner)
    {
        for (int i = 0; i < OwnEffects.Count; i++)
        {
            OwnEffects[i].ApplyEnd(projectOwner, null);
        }
    }
    /// <summary>
    /// Re-prices maintenance for an active project; e.g. a stored 5 and a new 7 change the economy
    /// total by +2. Projects that are not active are left alone.
    /// </summary>
    public void UpdateProjectMaintenance()
    {
        if (IsProjectActive)
        {
            // reduce maintenance values
            owner.Economy.ProjectMoneyCost -= CurrentMaintenanceMoney;
            owner.Economy.ProjectAPCost -= CurrentMaintenanceAP;

            CurrentMaintenanceMoney = GetProjectMoneyMaintance(owner);
            CurrentMaintenanceAP = GetProjectAPMaintance(owner);
            owner.Economy.ProjectMoneyCost += CurrentMaintenanceMoney;
            owner.Economy.ProjectAPCost += CurrentMaintenanceAP;
        }
    }

    public void ApplyRevertEffects(GlobalPlayer owner)
    {
        for (int i = 0; i < OwnEffects.Count; i++)
        {
            OwnEffects[i].ApplyEnd(owner, null);
        }
    }

    /// <summary>
    /// Returns to Ready and unlocks only when there is no parent or the parent is Active; with an
    /// unresolved or inactive parent, the unlock flag keeps its previous value.
    /// </summary>
    public override void OnCooldownEnd(ProgramInProcess process)
    {
        base.OnCooldownEnd(process);

        runningProject = null;
        State = ProgramState.Ready;

        if (projectParent >= 0)
        {
            Project parent = this.ProgramsOwner.GetProject(projectParent);
            if (parent != null)
            {
                if (parent.State == ProgramState.Active)
                {
                    unlock = true;
                }
            }
        }
        else
        {
            unlock = true;
        }
    }
    /// <summary>
    /// Looks itself up by Pid in the owner's programs and returns false if it is absent. Any child
    /// that is Active or Inplementing, or any dependent found by IsRequiredByOtherProject, then
    /// prevents disabling.
    /// </summary>
    public bool ProjectCanBeDisabled(GlobalPlayer player)
    {
        bool isRevert = true;

        Project tempProject = ProgramsOwner.GetProject(Pid);
        if (tempProject == null)
        {
            return false;
        }

        if (ProjectChilds != null)
        {
            if (ProjectChilds.Count > 0)
            {
                for (int i = 0; i < ProjectChilds.Count; i++)
                {
                    Project child = ProgramsOwner.GetProject(ProjectChilds[i]);
                    if (child != null)
                    {
                        if ((child.state == ProgramState.Active) || (child.state == ProgramState.Inplementing))
                        {
                            isRevert = false;
                            break;
                        }
                    }
                }
            }
        }
        if (isRevert)
        {
            isRevert = !IsRequiredByOtherProject();
        }

        return isRevert;
    }
    /// <summary>
    /// A parent id that does not resolve is treated like a root, which needs only the unique check.
    /// A child also needs its parent, looked up again by Pid in the owner's programs, to be Active,
    /// and is otherwise unavailable.
    /// </summary>
    public bool ProjectIsAvailableToStart(GlobalPlayer player)
    {
        bool isRevert = false;

        Project parent = ProgramsOwner.GetProject(projectParent);

        if (parent == null)
        {
            isRevert = IsUniqueProjectAvailable();
        }
        else
        {
            Project tempParent = this.Owner.Programs.GetProject(parent.Pid);

            if (tempParent != null)
            {
                if (tempParent.State == ProgramState.Active)
                    isRevert = IsUniqueProjectAvailable();
            }
        }

        return isRevert;
    }

    /// <summary>
    /// Defers to the global programs registry, which OnActivation also informs when a unique
    /// project is implemented.
    /// </summary>
    public bool IsUniqueProjectAvailable()
    {
        return GlobalManager.Instance.programs.IsUniqueProjectAvailable(this);
    }
    public override string ToString()
    {
        return string.Format("ID: {0}", Name);
    }
}
