/*
 * Defines a program that one country runs, usually against another. It holds serialized settings
 * for timing, costs, failure chance and a list of effects. The per-run state lives in a
 * ProgramInProcess: ActivateEffects creates each effect's instance, OnActivation rolls for success
 * and applies the effects' start, OnNeutralize and OnEnd apply their later stages, and the
 * remaining hooks are empty virtuals for subclasses. Costs are either fixed or a fraction of the
 * GDP of the initiator or the target. On activation it also changes the owner's industry level for
 * the industry program types and shows result popups to the human player.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Program : IElementWithEffects
{
	/// <summary>
	/// Values are cast to int when CanBeImplement asks whether a program is running, and Unity
	/// stores enum fields as integers, so inserting or reordering members changes the numbers they
	/// map to.
	/// </summary>
	public enum ProgramType
	{
		none_is_project = 0,
		diplRelationAdd,
		diplRelationDecr,
		afterWarRelations,
		afterAlianceRelations,
		afterSpyFailRelation,
		afterLeaveBlock,
		tradePromote,
		embargoInposition,
		countryHelp,
		industryToAgricultre,
		industryToProduction,
		industryToServices,
		spyMakeCoreProvince,
		spyCreateDissent,
		spyLoseArmyMorale,
		spyOtherCntRelation,
		spyBlockRelation,
		spyInfluencePolitic,
		internalWarWin,
		internalWarLose,
		issueEmbargoProgram,
		stockExchangeMemberProgram,
		nuclearAttackHQ,
		spyNuclearPotential,
		spyStockExchangeIncome,
		spySupportRiot,
		newProgramToIncreaseRelation,
		spyStockExchangeSpecialForHumanPlayer,
		refuseOwnedCoreProvince,
		nonAggressionPact,
		dipGrantProvince,
		blocPeacefulAnnexation
	}

	/// <summary>
	/// Defaults to true. Only OnActivation reads it, and only for programs that are not
	/// SpyOperation.
	/// </summary>
	public bool ShowPopupWhenActivate {
		get { return showPopupWhenActivate; }
		set { showPopupWhenActivate = value;}
	}

	/// <summary>
	/// LoadLocalization copies the unlocalized Name into this before replacing Name, so the id
	/// keeps the asset name.
	/// </summary>
	public string ProgramId {
		get { return programId; }
		protected set { programId = value; }
	}

	public virtual string Name {
		get { return name;}
		set { name = value;}
	}

	public virtual string NameKey {
		get { return nameKey;}
		set { nameKey = value;}
	}

	public virtual string Description {
		get { return description;}
		set { description = value;}
	}

	public virtual string DescriptionKey {
		get { return descriptionKey;}
		set { descriptionKey = value;}
	}

	public virtual int Pid {
		get { return pid;}
		set { pid = value;}
	}

	public ProgramType Type {
		get { return type;}
		set { type = value;}
	}

	/// <summary>
	/// These three types pass CanBeActivate with only an owner. They also skip the generic result
	/// popup in OnActivation.
	/// </summary>
	public bool IsIndustryProgram {
		get {
			return Type == ProgramType.industryToAgricultre
			|| Type == ProgramType.industryToProduction
			|| Type == ProgramType.industryToServices
			;
		}
	}

	public virtual Texture Icon {
		get { return icon;}
		set { icon = value;}
	}

	public virtual Sprite IconSprite {
		get { return iconSprite;}
		set { iconSprite = value;}
	}

	public bool InvertIcon {
		get { return invertIcon;}
		set { invertIcon = value;}
	}

	public virtual bool IsHiden {
		get { return isHiden;}
		set { isHiden = value;}
	}

	public virtual bool StayForever {
		get { return stayForever;}
		set { stayForever = value;}
	}

	public virtual bool CanBeStartedMultipleTimes {
		get { return canBeStartedMultipleTimes;}
		set { canBeStartedMultipleTimes = value;}
	}

	public int DurationTime {
		get { return durationTime;}
		set { durationTime = value;}
	}

	public virtual int InplementationTime {
		get { return inplementationTime;}
		set { inplementationTime = value;}
	}

	public virtual int ColdownTime {
		get { return coldownTime;}
		set { coldownTime = value;}
	}

	public int CooldownWhenFailed {
		get { return cooldownWhenFailed;}
		set { cooldownWhenFailed = value;}
	}
		
	public enum ProgramState
	{
		Ready,
		Inplementing,
		Active,
		Cooldown,
		Disable
	}

	/// <summary>
	/// Selects how GetOperationCostMoney and GetOperationCostAp compute a cost. DO_NOT_SCALE uses
	/// the fixed Inplementation value. The other two multiply the GDP of the initiator or of the
	/// target by the matching modifier.
	/// </summary>
	public enum CostScaleType
	{
		DO_NOT_SCALE,
		SCALE_TO_PLAYER,
		SCALE_TO_TARGET_PLAYER
	}

	public CostScaleType MoneyScaleToGDPType {
		get { return moneyScaleToGDP;}
		set { moneyScaleToGDP = value;}
	}

	public CostScaleType ApScaleToGDPType {
		get { return apScaleToGDP;}
		set { apScaleToGDP = value;}
	}

	public float MoneyCostGDPModifier {
		get { return moneyCostGDPModifier;}
		set { moneyCostGDPModifier = value;}
	}

	public virtual int InplementationMoney {
		get { return inplementationMoney;}
		set { inplementationMoney = value;}
	}

	public float ApCostGDPModifier {
		get { return apCostGDPModifier;}
		set { apCostGDPModifier = value;}
	}

	public virtual int InplementationAP {
		get { return inplementationAP;}
		set { inplementationAP = value;}
	}

	public virtual int MaintenceMoney {
		get { return maintenceMoney;}
		set { maintenceMoney = value;}
	}

	public virtual int MaintenceAP {
		get { return maintenceAP;}
		set { maintenceAP = value;}
	}

	public int ChanceToFail {
		get { return chanceToFail;}
		set { chanceToFail = value;}
	}

	public virtual List<EffectValue> Effects {
		get { return effects; }
	}

	public bool ShowOnlyForBlockMembers {
		get { return showOnlyForBlockMembers;}
		set { showOnlyForBlockMembers = value;}
	}

	public bool EditorVisProgram {
		get { return editorVisProgram;}
		set { editorVisProgram = value;}
	}

	public virtual bool IsProject {
		get {
			return false;
		}
	}

	[SerializeField]
	protected bool showPopupWhenActivate = true;

	[SerializeField]
	protected string name;

	[SerializeField]
	private string programId;

	[SerializeField]
	protected string nameKey;

	[SerializeField]
	protected string description;

	[SerializeField]
	protected string descriptionKey;

	[SerializeField]
	protected int pid;

	[SerializeField]
	protected ProgramType type;

	[SerializeField]
	protected Texture icon;

	[SerializeField]
	protected Sprite iconSprite;

	[SerializeField]
	protected bool invertIcon;

	[SerializeField]
	protected bool isHiden;

	[SerializeField]
	protected bool stayForever;

	[SerializeField]
	protected bool canBeStartedMultipleTimes;

	[SerializeField]
	protected int durationTime;

	[SerializeField]
	protected int inplementationTime;

	[SerializeField]
	protected int coldownTime;

	[SerializeField]
	protected int cooldownWhenFailed;

	[SerializeField]
	protected CostScaleType moneyScaleToGDP;

	[SerializeField]
	protected CostScaleType apScaleToGDP;

	/// <summary>
	/// The default of 0.01 makes a scaled cost 1% of GDP. Example: a GDP of 250000 gives a cost of
	/// 2500.
	/// </summary>
	[SerializeField]
	protected float moneyCostGDPModifier = 0.01f;

	[SerializeField]
	protected int inplementationMoney;

	[SerializeField]
	protected float apCostGDPModifier = 0.01f;

	[SerializeField]
	protected int inplementationAP;

	[SerializeField]
	protected int maintenceMoney;

	[SerializeField]
	protected int maintenceAP;

	[SerializeField]
	protected int chanceToFail;

	[SerializeField]
	protected List<EffectValue> effects = new List<EffectValue>();

	[SerializeField]
	protected bool showOnlyForBlockMembers;

	[SerializeField]
	private bool editorVisProgram;

	private const string elementTypeName = "Program";

	/// <summary>
	/// Only action points are compared with the AP cost. A balance exactly equal to the cost counts
	/// as enough.
	/// </summary>
	public virtual bool HaveResources(GlobalPlayer gp, GlobalPlayer otherPlayer)
	{
		var cost = GetOperationCostAp(gp, otherPlayer);
		if (gp.ActionPoints.ParameterValue >= cost) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Must run before Name is localized. Calling it a second time would copy the localized name
	/// into ProgramId. An empty lookup keeps the existing name or description.
	/// </summary>
	public void LoadLocalization ()
	{
		var ln = LanguageManager.Instance;
		this.ProgramId = this.Name;
		var n = ln.GetValue(this.NameKey);
		if (n != string.Empty)
			this.Name = n;
		n = ln.GetValue(this.DescriptionKey);
		if (n != string.Empty)
			this.Description = n;
	}

	public virtual string ElementTypeName {
		get {
			return elementTypeName;
		}
	}

	public virtual string ElementName {
		get {
			return Name;
		}
	}

	public virtual List<EffectValue> ElementEffects {
		get {
			return Effects;
		}
	}

	/// <summary>
	/// Changes this definition's own effect list: each effect is reset when it ends and applies to
	/// the owner rather than the other player. The program also never expires.
	/// </summary>
	public void SetupAsProject()
	{
		stayForever = true;
		for (int i = 0; i < Effects.Count; i++) {
			Effects[i].Behaviour = EffectValue.EffBehaviour.resetOnEnd;
			Effects[i].ToOtherPlayer = false;
		}
	}

	/// <summary>
	/// Gives the success chance in percent. Example: a chanceToFail of 30 returns 70.
	/// </summary>
	public int GetProbability()
	{
		return 100 - chanceToFail;
	}

	/// <summary>
	/// Only tradePromote and embargoInposition have conditions. Both are refused while a
	/// tradePromote runs between the same pair of players. An embargo is also refused against a
	/// member of the starter's own block. Every other type returns true.
	/// </summary>
	public virtual bool CanBeImplement(GlobalPlayer playerWhoWantStart, GlobalPlayer otherPlayer, int pid)
	{
		switch (type) {
			case ProgramType.tradePromote:
				if (playerWhoWantStart.Economy.ExportEffiency.HaveTradeEmbargo(otherPlayer)) {
					return false;
				}
				if (GlobalManager.Instance.programs.IsProgramRuning(playerWhoWantStart, otherPlayer, (int)ProgramType.tradePromote)) {
					return false;
				}
				break;
			case ProgramType.embargoInposition:
				if (playerWhoWantStart.MemberOfBlock != null && playerWhoWantStart.MemberOfBlock.IsPlayerInBlock(otherPlayer)) {
					return false;
				}
				if (GlobalManager.Instance.programs.IsProgramRuning(playerWhoWantStart, otherPlayer, (int)ProgramType.tradePromote)) {
					return false;
				}
				break;
		}
		return true;
	}

	public virtual void OnStart(ProgramInProcess process, bool isLoading = false)
	{
		ActivateEffects(process, isLoading);
	}

	public void ActivateEffects(ProgramInProcess process, bool isLoading = false)
	{
		// A null process is only logged, so callers get no error back.
		if (process == null) {
			Debug.LogWarningFormat("Program {0} could not activate effects, process is null", Name);
			return;
		}
		for (int i = 0; i < process.Effects.Count; i++) {
			// Creates each effect's running instance with the duration of the process's current
			// program.
			process.Effects[i].AppyCreate(process.Owner, process.OtherPlayer, process.CurrentProgram.durationTime, process.CurrentProgram, process, null, null, null, null, this, string.Empty, 0);
			// Target ids are only resolved for visible programs owned by the local player.
			if (process.CurrentProgram.IsHiden == false 
				&& process.Owner == GlobalManager.Instance.Player)
			{
				process.Effects[i].TargetId = process.Effects[i].GetTargetId(process.Owner, process.OtherPlayer);
				// When a save is being loaded, the stored selected country or province takes
				// priority over the freshly computed target.
				if (isLoading)
				{
					if (process.Effects[i].TargetIdFieldSource == EffectValue.TargetIdSource.SelectedCountry && process.OtherPlayer != null)
						process.Effects[i].TargetId = process.OtherPlayer.Country.id;
					else if (process.Effects[i].TargetIdFieldSource == EffectValue.TargetIdSource.SelectedProvince && process.SelectedProvince != null)
						process.Effects[i].TargetId = process.SelectedProvince.Prov.id;
				}

				if (process.Effects[i].RunningEffectValue != null)
				{
					process.Effects[i].RunningEffectValue.TargetId = process.Effects[i].TargetId;
				}
			}
		}

	}

	public virtual void OnInplementStep(ProgramInProcess process)
	{
	}

	protected bool CanBeActivate(ProgramInProcess process)
	{
		// Industry programs need only an owner. Every other program needs both players to exist.
		if (process.Owner != null && process.CurrentProgram.IsIndustryProgram) {
			return true;
		}
		if (process.Owner == null || process.OtherPlayer == null || process.Owner.NoneExist || process.OtherPlayer.NoneExist) {
			return false;
		}
		return true;
	}

	public virtual bool OnActivation(ProgramInProcess process, bool ignoreProbability = false, bool isLoadGame = false)
	{
		if (!CanBeActivate(process)) {
			return false;
		}
		var success = true;
		bool isIndustryProgram = process.CurrentProgram.IsIndustryProgram;
		// ignoreProbability skips the roll, so success stays true.
		if (ignoreProbability == false)
			success = CheckOperationSuccess();

		// For a non-aggression pact, the relations check replaces the random roll and its result
		// is reported back to the relations manager.
		if(process.CurrentProgram.type == ProgramType.nonAggressionPact && ignoreProbability == false)
		{
			success = GlobalManager.Instance.relations.CheckNonAggressionPactForSuccess(process.Owner, process.OtherPlayer);
			GlobalManager.Instance.relations.EvaluateNonAggressionPactSuccess(success);
		}

		process.WasFail = !success;

		if (success)
		{
			
			for (int i = 0; i < process.Effects.Count; i++) 
			{
				// Granting a province after a declared war must keep the relation effect on the receiving country
				if (process.CurrentProgram.type == ProgramType.dipGrantProvince && process.Effects[i].ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_RELATION)
				{
					if (process.Effects[i].TargetId != process.OtherPlayer.Country.id)
					{
						process.Effects[i].TargetId = process.OtherPlayer.Country.id;
						process.Effects[i].RunningEffectValue.TargetId = process.OtherPlayer.Country.id;
					}
				}
				// Only during a game load, effects listed as forbidden doubles get false as their
				// last argument, so that their start is not applied a second time.
				bool isForbiddenDouble = isLoadGame && ForbiddenEffectsOnLoad.IsDoubleEffectForbidden(process.Effects[i]);
				process.Effects[i].ApplyStart(process.Owner, process.OtherPlayer, null, isForbiddenDouble == false);
			}
			// The level is captured after the effects have started but before the switch below, so
			// the popup appears only when the switch actually changed the level.
			var prevLvl = process.Owner.Economy.CurrentIndustryLevel;
			switch (process.CurrentProgram.type)
			{
				case ProgramType.industryToAgricultre:
					process.Owner.Economy.SetIndustryLevel(IndustryLevel.Type.Agriculture);
					isIndustryProgram = true;
					break;
				case ProgramType.industryToProduction:
					process.Owner.Economy.SetIndustryLevel(IndustryLevel.Type.Mining_Production);
					isIndustryProgram = true;
					break;
				case ProgramType.industryToServices:
					process.Owner.Economy.SetIndustryLevel(IndustryLevel.Type.HT_Services);
					isIndustryProgram = true;
					break;
			}
         
			if (isHiden == false && isIndustryProgram && process.Owner.IsHumanPlayer) {
				if (prevLvl != process.Owner.Economy.CurrentIndustryLevel) {
					var newLvl = process.Owner.Economy.CurrentIndustryLevel;
					string popUpTitle = LanguageManager.Instance.GetValue("PROJECT_IMPLEMENTED_INFO");
					string popUpMessage = LanguageManager.Instance.GetValue(newLvl.interialName);
					UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, popUpTitle, popUpMessage, UiPopupSetupManager.PopupType.empty, true, newLvl.icon);
				}
			}
		}

		// The generic result popup is skipped for spy operations, when ShowPopupWhenActivate is
		// off, for industry programs and for non-human owners.
		if (!(process.CurrentProgram is SpyOperation)) {
			if (ShowPopupWhenActivate) {
				if (isIndustryProgram == false)
				{
					if (process.Owner.IsHumanPlayer) {
						var lang = LanguageManager.Instance;
						string title = string.Empty;
						string message = string.Empty;
						if (success) {
							title = lang.GetValue("PROGRAM_SUCCESS");
							message = lang.GetValue("PROGRAM_SUCCESS_DESC");
						} else {
							title = lang.GetValue("PROGRAM_FAILURE");
							message = lang.GetValue("PROGRAM_FAILURE_DESC");
						}

						// A successful countryHelp returns here without any popup. A failed one
						// still shows the failure popup.
						if (type == ProgramType.countryHelp) {
							if (success) {
								return success;
							}
						}

						// The localized message receives the program name as {0} and the target
						// country's name as {1}.
						message = string.Format(message, Name, process.OtherPlayer.Country.interialName);

						var focusBtnLang = LanguageManager.Instance.GetValue("FOCUS");
						// nuclearAttackHQ never gets this popup. On success, the effect list and a
						// success sound are added before the popup is shown.
						if (UnityUiRoot.Instance != null && UnityUiRoot.Instance.PopupWindow != null && Type != ProgramType.nuclearAttackHQ) {
							if (success) {
								UnityUiRoot.Instance.PopupWindow.SetupEffects(Effects, process.OtherPlayer);
								SoundsManager sm = GlobalManager.Instance.SoundManager;
								if (sm != null) {
									sm.PlaySound(sm.GenericSuccessSound);
								}
							}
							var windowDescription = UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null,
						                                      title, message, UiPopupSetupManager.PopupType.empty, true, iconSprite, focusBtnLang);

							// The popup's second button, labelled with the FOCUS text, moves the
							// camera: to the selected province for blocPeacefulAnnexation,
							// otherwise to the target's capital.
							if (process.CurrentProgram.type == ProgramType.blocPeacefulAnnexation)
								windowDescription.ActionAtPopupNo = () => ScrollToTarget(process.SelectedProvince);
							else
								windowDescription.ActionAtPopupNo = () => ScrollToTarget(process.OtherPlayer);
						}
					}
				}
			}
		}
		return success;
	}

	void ScrollToTarget(GlobalPlayer player)
	{
		// Does nothing if the player, its capital province or the camera selector is missing.
		if (player != null && player.CapialProvince != null) {
			var cam = GlobalManager.Instance.camSelector;
			if (cam != null) {
				cam.SetTarget(player.CapialProvince.Pos);
			}
		}
	}

	void ScrollToTarget(PlayerProvince prov)
	{
		// Does nothing if the province, its map instance or the camera selector is missing.
		if (prov != null && prov.InstanceOnMap != null) {
			var cam = GlobalManager.Instance.camSelector;
			if (cam != null) {
				cam.SetTarget(prov.InstanceOnMap.Pos);
			}
		}
	}

	/// <summary>
	/// Only effects whose behaviour is neutralize are applied. All others are left untouched.
	/// </summary>
	public void OnNeutralize(ProgramInProcess process)
	{
		for (int i = 0; i < process.Effects.Count; i++) 
		{
			if (process.Effects[i].Behaviour == EffectValue.EffBehaviour.neutralize)
				process.Effects[i].ApplyNeutralize(process.Owner, process.OtherPlayer);
		}
	}

	/// <summary>
	/// Applies the end step to every effect, whatever its behaviour.
	/// </summary>
	public virtual void OnEnd(ProgramInProcess process)
	{
		for (int i = 0; i < process.Effects.Count; i++) {
			process.Effects[i].ApplyEnd(process.Owner, process.OtherPlayer);
		}
	}

	public virtual void OnCooldownStep(ProgramInProcess process)
	{
	}

	public virtual void OnCooldownEnd(ProgramInProcess process)
	{
	}

	/// <summary>
	/// GDP is truncated to int before it is multiplied, and the product is then rounded. Example: a
	/// GDP of 1234.9 becomes 1234, and 1234 × 0.01 = 12.34, which rounds to 12. A missing target
	/// gives 0 when scaling to the target.
	/// </summary>
	public virtual int GetOperationCostMoney(GlobalPlayer initiator, GlobalPlayer targetCountry)
	{
		switch (MoneyScaleToGDPType) {
		case CostScaleType.DO_NOT_SCALE:
			return InplementationMoney;
		case CostScaleType.SCALE_TO_PLAYER:
			return Mathf.RoundToInt ((int)initiator.Economy.GDP * MoneyCostGDPModifier);
		case CostScaleType.SCALE_TO_TARGET_PLAYER:
			if (targetCountry != null) {
				return Mathf.RoundToInt ((int)targetCountry.Economy.GDP * MoneyCostGDPModifier);
			} else {
				return 0;
			}

		}
		return 0;
	}

	/// <summary>
	/// Uses the same scaling rules as the money cost, with ApCostGDPModifier and InplementationAP.
	/// HaveResources compares this result with the initiator's action points.
	/// </summary>
	public virtual int GetOperationCostAp(GlobalPlayer initiator, GlobalPlayer targetCountry)
	{
		switch (ApScaleToGDPType)
		{
			case CostScaleType.DO_NOT_SCALE:
				return InplementationAP;
			case CostScaleType.SCALE_TO_PLAYER:
				return Mathf.RoundToInt((int)initiator.Economy.GDP * ApCostGDPModifier);
			case CostScaleType.SCALE_TO_TARGET_PLAYER:	
				if (targetCountry != null) {
					return Mathf.RoundToInt((int)targetCountry.Economy.GDP * ApCostGDPModifier);
				}
				else
				{
					return 0;
				}
			
		}
		return 0;
	}

	private bool CheckOperationSuccess()
	{
		// The roll is an integer from 0 to 100 inclusive, which is 101 possible values. Success
		// means the roll is at most 100 - chanceToFail. Example: with a chanceToFail of 30, rolls
		// 0 to 70 succeed, which is 71 of 101 outcomes. With 0 every roll succeeds, and with 100
		// only a roll of 0 succeeds.
		int value = UnityEngine.Random.Range(0, 101);
		int chancesToSuccess = 100 - chanceToFail;
		bool success = value <= chancesToSuccess;
		return success;
	}
}
