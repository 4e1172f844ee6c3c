/*
 * Models three per-player float and int parameters: unrest, war exhaustion and warmonger score.
 * Each builds on a parameter base, stores its extra fields both through SerializationInfo and
 * through a binary reader/writer pair kept in matching order, and copies starting values from a
 * GlobalPlayerDefinition in LoadValues. PlayerUnhappy averages province unrest into its value,
 * tracks the unhappiest province, and fills its static modifiers from the global economy, voting,
 * war and relations managers. Several properties work as effect targets: assigning them acts on
 * provinces, other countries or wars, while reading them returns zero or an empty instance.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = System.Object;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerUnhappy : FloatParameter
{
    /// <summary>
    /// Compared in CanShowModificatorIcons against the parameter name a dynamic modifier's effect
    /// changes, to pick out per-province anxiety modifiers.
    /// </summary>
    public const string ADD_ANEXITY_IN_PROVINCE = "AddAnxietyInProvince";
    public const string ADDITIONAL_UNHAPPY = "AdditionalUnhappy";
    [SerializeField]
    private float additionalUnhappy = 0;
    [SerializeField]
    private float ngoAdditionalUnhappy = 0;

    private const string ADDITIONAL_UNHAPPY_STRING = "ADDITIONAL_UNHAPPY_STRING";
    private const string NGO_ADDITIONAL_UNHAPPY_STRING = "NGO_ADDITIONAL_UNHAPPY_STRING";

    private const string HIGHEST_UNHAPPY = "HIGHEST_UNHAPPY";
    private const string DIFFERENT_CULTURE_UNHAPPY = "DIFFERENT_CULTURE_UNHAPPY";
    private const string DIFFERENT_CIV_UNHAPPY = "DIFFERENT_CIV_UNHAPPY";

    /// <summary>
    /// Stored on save, while the matching province reference below is not, so after loading the
    /// level is known but the province stays null until UpdateUnhappy runs again.
    /// </summary>
    [SerializeField]
    private float highestUnhappyLevel = 0;
    [NonSerialized]
    private PlayerProvince provinceWithHighestUnhappyLevel = null;

    public PlayerUnhappy()
    {

    }
    /// <summary>
    /// Seeds the culture and civilization unrest values from the relations settings, and asks the
    /// owner to recompute its static unrest if an owner is set.
    /// </summary>
    public PlayerUnhappy(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner)
        : base(mappingType, owner)
    {
        ResetStaticDifferentCultureUnhappy();
        ResetStaticDifferentCivilizationUnhappy();
    }

    /// <summary>
    /// Reads the same keys GetObjectData writes. Assigning AdditionalUnhappy recomputes it from
    /// dynamic modifiers instead of keeping the stored number.
    /// </summary>
    public PlayerUnhappy(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        AdditionalUnhappy = info.GetSingle(ADDITIONAL_UNHAPPY_STRING);

        HighestUnhappyLevel = info.GetSingle(HIGHEST_UNHAPPY);
        DifferentCultureUnhappyValue = info.GetSingle(DIFFERENT_CULTURE_UNHAPPY);
        DifferentCivilizationUnhappyValue = info.GetSingle(DIFFERENT_CIV_UNHAPPY);
    }

    /// <summary>
    /// Reading gives the province average computed by UpdateUnhappy. The setter never writes
    /// currentValue itself: it passes the value to Owner.AddUnhappy, then refreshes the static
    /// modifiers and the display string.
    /// </summary>
    public override float ParameterValue
    {
        get
        {
            return currentValue;
        }
        set
        {
            if (Owner != null)
            {
                Owner.AddUnhappy(value);
            }
            CalculateModificators();
            SetStringValue();
        }
    }

    private ParameterModifier TaxesModifier { get; set; }
    private ParameterModifier UnemployModifier { get; set; }
    private ParameterModifier PersonalControlModifier { get; set; }
    private ParameterModifier PoliticSystemModifier { get; set; }
    private ParameterModifier WarEuxhaustionModifier { get; set; }
    private ParameterModifier DifferentCulture { get; set; }
    private ParameterModifier DifferentCivilization { get; set; }
    private ParameterModifier SeparatismLevelModifier { get; set; }
    private ParameterModifier CultureConversionModifier { get; set; }
    /// <summary>
    /// The backing field is derived, not assigned: both get and set rebuild it from the current
    /// dynamic modifiers, and any value assigned is dropped.
    /// </summary>
    [NeutralizeParameter]
    public float AdditionalUnhappy
    {
        get
        {
            UpdateAdditionalUnhappy();
            return additionalUnhappy;
        }
        set
        {
            UpdateAdditionalUnhappy();
        }
    }
    public float NgoAdditionalUnhappy
    {
        get
        {
            return ngoAdditionalUnhappy;
        }
        set
        {
            ngoAdditionalUnhappy = value;
            UpdateAdditionalUnhappy();
        }
    }
    public float HighestUnhappyLevel
    {
        get { return highestUnhappyLevel; }
        private set { highestUnhappyLevel = value; }
    }

    public PlayerProvince ProvinceWithHighestUnhappyLevel
    {
        get { return provinceWithHighestUnhappyLevel; }
        private set { provinceWithHighestUnhappyLevel = value; }
    }

    public float DifferentCultureUnhappyValue { get; private set; }
    public float DifferentCivilizationUnhappyValue { get; private set; }
    /// <summary>
    /// Effect target. Assigning it adds the value to every owned province's CurrentUnhappy, so 5
    /// raises each province by 5. Reading it always gives 0.
    /// </summary>
    public float InstantUnhappy
    {
        private get
        {
            return 0;
        }
        set
        {
            for (int i = 0; i < Owner.Provinces.Count; i++)
            {
                Owner.Provinces[i].CurrentUnhappy += value;
            }
        }
    }
    /// <summary>
    /// Alias for NgoAdditionalUnhappy. Setting it stores the NGO value and recomputes the
    /// additional unrest.
    /// </summary>
    public float NgoUnhappyModifier
    {
        get
        {
            return NgoAdditionalUnhappy;
        }
        set
        {
            NgoAdditionalUnhappy = value;
        }
    }

    /// <summary>
    /// Setting this only triggers a recompute of additional unrest from the dynamic modifiers; the
    /// assigned value is not read here.
    /// </summary>
    public FloatPropertyWithTarget AddAnxietyInProvince
    {
        get
        {
            return FloatPropertyWithTarget.EmptyInstance;
        }
        set
        {
            UpdateAdditionalUnhappy();
        }
    }

    /// <summary>
    /// Effect target that adds value.Value to the unrest of the country found by value.TargetId.
    /// Nothing happens if no country matches.
    /// </summary>
    public FloatPropertyWithTarget AddDissentToCountry
    {
        private get
        {
            return FloatPropertyWithTarget.EmptyInstance;
        }
        set
        {
            GlobalManager gm = GlobalManager.Instance;
            GlobalPlayer target = gm.Countries.GetPlayerFromCountryId(value.TargetId);
            if (value != null && target != null)
            {
                target.AddUnhappy(value.Value);
            }
        }
    }
    /// <summary>
    /// Zeroes CurrentUnhappy in each owned province. It does not change this parameter's own value.
    /// </summary>
    public void ResetCurrentUnhappyProvinces()
    {
        for (int i = 0; i < Owner.Provinces.Count; i++)
        {
            Owner.Provinces[i].CurrentUnhappy = 0;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(ADDITIONAL_UNHAPPY_STRING, AdditionalUnhappy);
        info.AddValue(HIGHEST_UNHAPPY, HighestUnhappyLevel);
        info.AddValue(DIFFERENT_CULTURE_UNHAPPY, DifferentCultureUnhappyValue);
        info.AddValue(DIFFERENT_CIV_UNHAPPY, DifferentCivilizationUnhappyValue);
    }

    /// <summary>
    /// Binary load. It must read in the same order SaveObject writes: additional, highest, culture,
    /// then civilization unrest.
    /// </summary>
    internal override void LoadObject(System.IO.BinaryReader reader)
    {
        base.LoadObject(reader);

        AdditionalUnhappy = reader.ReadSingle();
        HighestUnhappyLevel = reader.ReadSingle();
        DifferentCultureUnhappyValue = reader.ReadSingle();
        DifferentCivilizationUnhappyValue = reader.ReadSingle();
    }

    internal override void SaveObject(System.IO.BinaryWriter writer)
    {
        base.SaveObject(writer);

        writer.Write(AdditionalUnhappy);
        writer.Write(HighestUnhappyLevel);
        writer.Write(DifferentCultureUnhappyValue);
        writer.Write(DifferentCivilizationUnhappyValue);
    }
    /// <summary>
    /// Sets the stored highest level only. The province reference is left as it was.
    /// </summary>
    public void SetHighestUnhappyLevel(float value)
    {
        HighestUnhappyLevel = value;
    }

    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        PlayerUnhappy source = playerSource.TotalUnhappy;
        // Copied straight into currentValue: the setter would hand it to Owner.AddUnhappy and add
        // it again to the provinces, which have their own unrest loaded already.
        currentValue = source.ParameterValue;
        // This recomputes from this object's own dynamic modifiers; the source's additional unrest
        // is not copied.
        AdditionalUnhappy = source.AdditionalUnhappy;

        DifferentCultureUnhappyValue = source.DifferentCultureUnhappyValue;
        DifferentCivilizationUnhappyValue = source.DifferentCivilizationUnhappyValue;
        CalculateModificators();
    }

    /// <summary>
    /// Modifiers that add anxiety to one province are shown only when a province is selected and it
    /// is that modifier's target. All other modifiers are always shown.
    /// </summary>
    public override bool CanShowModificatorIcons(ParameterModifierDynamic dynamicMod, GlobalPlayer selectedPlayer, PlayerProvince selectedProvince)
    {
        bool result = true;
        if (dynamicMod.CurrEffect.ParameterToModify == ADD_ANEXITY_IN_PROVINCE)
        {
            if (selectedProvince == null || dynamicMod.TargetProvince != selectedProvince)
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Each member's number is an index into StaticModificator, used in OnAfterModifiersCreated, so
    /// the order must match the order of the static modifier list.
    /// </summary>
    public enum UnhappyModificators : int
    {
        Taxes = 0,
        Unemploy,
        PersonalControl,
        PoliticSystem,
        WarEuxhaustion,
        DifferentCulture,
        DifferentCivilization,
        SeparatismLevel,
        CultureConversionProcess
    }

    public override Type ModifierTypes
    {
        get
        {
            return typeof(UnhappyModificators);
        }
    }

    /// <summary>
    /// Fills each static modifier for the player selected through camSelector, falling back to the
    /// owner, so the shown breakdown follows the selection rather than always the owner.
    /// Unemployment gives all or nothing: the full high-unemployment penalty once unemployment
    /// passes the development level's threshold, else 0. The four province-based modifiers take
    /// values from the selected province, or are zeroed when none is selected.
    /// </summary>
    public override void CalculateModificators()
    {
        if (Owner == null)
        {
            return;
        }
        GlobalPlayer selectedPlayer = GlobalManager.Instance.camSelector.SelectedPlayer;
        if (selectedPlayer == null)
        {
            selectedPlayer = Owner;
        }
        WorldEconomy economy = GlobalManager.Instance.economy;
        SetModifierValue(economy.GetUnheappyModFromTaxes(selectedPlayer.Economy.TaxRate.FloatValue), TaxesModifier);
        if (selectedPlayer.Economy.Unemployment.ParameterValue > selectedPlayer.Economy.EconomicDevelopment.EDLevel.hightUnemployesLevel)
        {
            SetModifierValue(economy.hightUneployesUnheappyMod, UnemployModifier);
        }
        else
        {
            SetModifierValue(0, UnemployModifier);
        }
        VotingRules voting = GlobalManager.Instance.voting;
        SetModifierValue(voting.GetUnheappyMod(selectedPlayer.Control.ParameterValueClamped), PersonalControlModifier);
        SetModifierValue(selectedPlayer.PoliticSystem.populationDissent, PoliticSystemModifier);
        WarManager war = GlobalManager.Instance.war;
        SetModifierValue(war.GetWarExhaustionToUnhappyModifier(selectedPlayer), WarEuxhaustionModifier);
        PlayerProvince selectedProvince = GlobalManager.Instance.camSelector.SelectedPlayerProvince;
        if (selectedProvince != null)
        {
            SetModifierValue(selectedProvince.UnhappyDifferentCulture, DifferentCulture);
            SetModifierValue(selectedProvince.UnhappyDifferentCivilization, DifferentCivilization);
            SetModifierValue(selectedProvince.SeparatismLevelAnxiety, SeparatismLevelModifier);
            SetModifierValue(selectedProvince.CultureConversionProcess, CultureConversionModifier);
        }
        else
        {
            SetModifierValue(0, DifferentCulture);
            SetModifierValue(0, DifferentCivilization);
            SetModifierValue(0, SeparatismLevelModifier);
            SetModifierValue(0, CultureConversionModifier);
        }
    }

    /// <summary>
    /// Does nothing without an owner, so a parameter not yet bound to a player keeps its last
    /// additional unrest.
    /// </summary>
    public void UpdateAdditionalUnhappy()
    {
        if (Owner != null)
        {
            CalculateAdditionalUnhappy();
        }
    }

    /// <summary>
    /// Sums the dynamic modifiers. Neutralize effects add the modifier's CurrentValue, all others
    /// add the effect's fixed Value. Example: a neutralize modifier at 3 and another effect of 2
    /// give 5.
    /// </summary>
    private void CalculateAdditionalUnhappy()
    {
        additionalUnhappy = 0.0f;
        for (int i = 0; i < DynamicModificator.Count; i++)
        {
            ParameterModifierDynamic dynMod = DynamicModificator[i];
            EffectValue currEffect = dynMod.CurrEffect;
            if (dynMod != null)
            {
                if (currEffect.Behaviour == EffectValue.EffBehaviour.neutralize)
                {
                    additionalUnhappy += dynMod.CurrentValue;
                }
                else
                {
                    additionalUnhappy += currEffect.Value;
                }
            }
        }
    }
    /// <summary>
    /// Resets the culture unrest to the relations setting, discarding amounts added by
    /// SetDifferentCultureUnhappyValue. Without GlobalManager.Instance nothing changes.
    /// </summary>
    public void ResetStaticDifferentCultureUnhappy()
    {
        if (GlobalManager.Instance != null)
        {
            DifferentCultureUnhappyValue = GlobalManager.Instance.relations.provinceUnheappyCulture;
            if (Owner != null)
            {
                Owner.CalculateStaticUnhappy();
            }
        }
    }

    /// <summary>
    /// Same reset as above for civilization unrest, taken from the relations civilization setting.
    /// </summary>
    public void ResetStaticDifferentCivilizationUnhappy()
    {
        if (GlobalManager.Instance != null)
        {
            DifferentCivilizationUnhappyValue = GlobalManager.Instance.relations.provinceUnheappyCivilization;
            if (Owner != null)
            {
                Owner.CalculateStaticUnhappy();
            }
        }
    }

    /// <summary>
    /// Rebuilds the value as the mean of each province's CalculateUnhappy result. Provinces with no
    /// owner are first given this one, presumably so their unrest can be computed. Example: 10, 20
    /// and 30 give 20, with 30 and its province recorded as highest.
    /// </summary>
    public void UpdateUnhappy()
    {
        currentValue = 0;
        HighestUnhappyLevel = 0;
        for (int i = 0; i < Owner.Provinces.Count; i++)
        {
            if (Owner.Provinces[i].Owner == null)
            {
                Owner.Provinces[i].Owner = Owner;
            }
            float provinceUnhappyLevel = Owner.Provinces[i].CalculateUnhappy();
            // A strict comparison keeps the first province on ties. If no province is above 0, the
            // level stays 0 and the province reference is not updated.
            if (provinceUnhappyLevel > HighestUnhappyLevel)
            {
                HighestUnhappyLevel = provinceUnhappyLevel;
                ProvinceWithHighestUnhappyLevel = Owner.Provinces[i];
            }
            currentValue += provinceUnhappyLevel;
        }
        currentValue /= Owner.Provinces.Count;


    }

    /// <summary>
    /// Despite the name, this adds to the current value rather than replacing it.
    /// </summary>
    public void SetDifferentCultureUnhappyValue(float value)
    {
        DifferentCultureUnhappyValue += value;
    }
    public void SetDifferentCivilizationUnhappyValue(float value)
    {
        DifferentCivilizationUnhappyValue += value;
    }

    /// <summary>
    /// Caches each static modifier by its enum index. CalculateModificators depends on this having
    /// run, since it writes through these references.
    /// </summary>
    protected override void OnAfterModifiersCreated()
    {
        TaxesModifier = StaticModificator[(int)UnhappyModificators.Taxes];
        UnemployModifier = StaticModificator[(int)UnhappyModificators.Unemploy];
        PersonalControlModifier = StaticModificator[(int)UnhappyModificators.PersonalControl];
        PoliticSystemModifier = StaticModificator[(int)UnhappyModificators.PoliticSystem];
        WarEuxhaustionModifier = StaticModificator[(int)UnhappyModificators.WarEuxhaustion];
        DifferentCulture = StaticModificator[(int)UnhappyModificators.DifferentCulture];
        DifferentCivilization = StaticModificator[(int)UnhappyModificators.DifferentCivilization];
        SeparatismLevelModifier = StaticModificator[(int)UnhappyModificators.SeparatismLevel];
        CultureConversionModifier = StaticModificator[(int)UnhappyModificators.CultureConversionProcess];
    }
}

/// <summary>
/// War exhaustion, with a monthly decrease that applies only while the owner is at peace.
/// </summary>
[Serializable]
public class PlayerWarExhaustion : FloatParameter
{
    private const string DECREASE_MOD = "DECREASE_MOD";
    private const string NGO_DECREASE_MOD = "NGO_DECREASE_MOD";

    /// <summary>
    /// Per-player change to the monthly decrease. It is saved, unlike the NGO part below.
    /// </summary>
    [SerializeField]
    private float decreaseMod = 0;

    [SerializeField]
    private float ngoDecreaseMod = 0;
    public PlayerWarExhaustion()
    {

    }
    public PlayerWarExhaustion(ParameterProvider.ParameterMappingType propertyMapping, GlobalPlayer owner)
        : base(propertyMapping, owner)
    {

    }

    public PlayerWarExhaustion(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        DecreaseMod = info.GetSingle(DECREASE_MOD);
    }

    public float DecreaseMod
    {
        get { return decreaseMod; }
        set { decreaseMod = value; }
    }

    public float NgoDecreaseMod
    {
        get 
        {
            return ngoDecreaseMod;
        }
        set
        {
            ngoDecreaseMod = value;
        }
    }
    /// <summary>
    /// Negative monthly change, or 0 while the owner has running wars or has no owner. Example: a
    /// base of 2, DecreaseMod -0.5 and NGO 1 give -2.5. A sum below zero is floored, so it never
    /// raises exhaustion.
    /// </summary>
    public float DecreseValue
    {
        get
        {
            if (Owner != null && Owner.RunningWars.Count == 0)
            {
                return (-1) * Mathf.Max(0, GlobalManager.Instance.war.warEuxhautionDecreasedPerMonth + DecreaseMod + NgoDecreaseMod);
            }
            else return 0;

        }
    }

    /// <summary>
    /// Reads only DecreaseMod after the base data, matching SaveObject.
    /// </summary>
    internal override void LoadObject(System.IO.BinaryReader reader)
    {
        base.LoadObject(reader);
        DecreaseMod = reader.ReadSingle();
    }

    internal override void SaveObject(System.IO.BinaryWriter writer)
    {
        base.SaveObject(writer);
        writer.Write(DecreaseMod);
    }

    /// <summary>
    /// Applies the peace-time decrease only while exhaustion is above 0, through the setter so
    /// change handling runs.
    /// </summary>
    public void DecreaseWarLoses()
    {
        if (ParameterValue > 0)
        {
            ParameterValue += DecreseValue; 
        }
    }
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(DECREASE_MOD, DecreaseMod);
    }
    /// <summary>
    /// Unlike PlayerUnhappy, this copies through the ParameterValue setter, so the base class's
    /// setter logic runs on load.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        PlayerWarExhaustion source = playerSource.WarExhaustion;
        ParameterValue = source.ParameterValue;
        DecreaseMod = source.DecreaseMod;
    }

    /// <summary>
    /// After the base handling, re-checks war-losses achievements, but only for the human player
    /// and when the achievements manager exists.
    /// </summary>
    protected override void ParameterValueChanged()
    {
        base.ParameterValueChanged();
        if (Owner != null && Owner.IsHumanPlayer)
        {
            if (AchievementsManagerInstance != null)
            {
                AchievementsManagerInstance.CheckAchievementsList<AchievementWarLosesLevel>(AchievementsManagerInstance.WarLosesLevelAchievements);
            }
        }
    }
}

/// <summary>
/// Integer warmonger score that never drops below 0 and decays by a monthly amount.
/// </summary>
[Serializable]
public class PlayerWarmonger : IntParameter
{
    private const string WARMONGER_DECREASE_MOD = "WARMONGER_DECREASE_MOD";
    private const string NGO_WARMONGER_DECREASE_MOD = "NGO_WARMONGER_DECREASE_MOD";
    /// <summary>
    /// Name of the effect target that declares war, matching the DeclareWar property.
    /// </summary>
    public const string DECLARATE_WAR = "DeclareWar";

    [SerializeField]
    private int badBoyDecreaseMod = 0;
    [SerializeField]
    private int ngoBadBoyDecreaseMod = 0;

    public PlayerWarmonger()
    {
    }
    public PlayerWarmonger(ParameterProvider.ParameterMappingType parameterMapping, GlobalPlayer owner)
        : base(parameterMapping, owner)
    {

    }

    public PlayerWarmonger(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        BadBoyDecreaseMod = (int)info.GetValue(WARMONGER_DECREASE_MOD, typeof(int));
    }

    public int BadBoyDecreaseMod
    {
        get { return badBoyDecreaseMod; }
        set { badBoyDecreaseMod = value; }
    }

    public int NgoBadBoyDecreaseMod
    {
        get
        {
            return ngoBadBoyDecreaseMod;
        }
        set
        {
            ngoBadBoyDecreaseMod = value;
        }
    }

    /// <summary>
    /// Monthly decay, floored at 0 so modifiers can slow it but never reverse it. Example: a base
    /// of 3 with BadBoyDecreaseMod -5 gives 0.
    /// </summary>
    public int BadBoyDecreaseTotal
    {
        get
        {
            return Mathf.Max(0, GlobalManager.Instance.war.badBoyMonthDecrease + BadBoyDecreaseMod + NgoBadBoyDecreaseMod);
        }
    }

    /// <summary>
    /// Change is judged against the raw value before flooring. So setting -5 while at 0 counts as a
    /// change even though the value stays 0. It then triggers resolution updates, relation updates
    /// and, for the human player, achievement checks.
    /// </summary>
    public override int ParameterValue
    {
        get { return currentValue; }
        set
        {
            bool warmongerChanged = currentValue != value;
            currentValue = Mathf.Max(0, value);
            if (warmongerChanged && Owner != null)
            {
                Owner.UpdateResolutions();
                GlobalManager.Instance.relations.UpdateRelationsAfterChangeWarmonger(Owner);
                if (Owner.IsHumanPlayer && AchievementsManagerInstance != null)
                {
                    AchievementsManagerInstance.CheckAchievementsList<AchievementWarmongerLevel>(AchievementsManagerInstance.WarmongerLevelAchievements);
                }
            }
        }
    }
    /// <summary>
    /// Effect target. The war target comes from TargetId. If that finds no country or finds the
    /// owner, Value is tried as a country id, and the call stops if that also fails.
    /// </summary>
    public StringPropertyWithTarget DeclareWar
    {
        private get
        {
            return StringPropertyWithTarget.EmptyInstance;
        }
        set
        {
            GlobalPlayer target = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);
            if (target == null || target == Owner)
            {
                if (!string.IsNullOrEmpty(value.Value))
                {
                    target = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.Value);
                }
                if (target == null || target == Owner)
                {
                    return;
                }
            }
            WarManager war = GlobalManager.Instance.war;

            War newWar = war.CreateWar(Owner, target, true, false, false);
            if (newWar != null)
            {
                // Between two AI countries the theatre is started and accepted at once. A human
                // attacker only gets it started. When an AI declares on a human player, nothing
                // more happens here.
                if (!Owner.IsHumanPlayer && !target.IsHumanPlayer)
                {
                    newWar.StartTheatre(TheatreOfWar.ConflictSide.Attacker);
                    newWar.Theatre.TheatreAccept(false);
                }
                else if(Owner.IsHumanPlayer)
                {
                    newWar.StartTheatre(TheatreOfWar.ConflictSide.Attacker);
                }
            }
        }
    }

    internal override void LoadObject(System.IO.BinaryReader reader)
    {
        base.LoadObject(reader);
        BadBoyDecreaseMod = reader.ReadInt32();
    }

    internal override void SaveObject(System.IO.BinaryWriter writer)
    {
        base.SaveObject(writer);
        writer.Write(BadBoyDecreaseMod);
    }

    /// <summary>
    /// Subtracts the decay through the setter, which floors at 0. Example: 4 minus 6 gives 0.
    /// </summary>
    public void WarmongerDecreaseUpdate()
    {
        ParameterValue -= BadBoyDecreaseTotal;
    }

    /// <summary>
    /// Relation penalty the other player gives for this score: 0 unless its political system reacts
    /// to high warmongering, else that system's value for the current score.
    /// </summary>
    public float GetRelationFormWarmonger(GlobalPlayer otherPlayer)
    {
        PoliticSystem otherPoliticSystem = otherPlayer.PoliticSystem;
        if (!otherPoliticSystem.haveNegativeRelationWithHightWarmongerCountry)
        {
            return 0;
        }
        else
        {
            return otherPoliticSystem.GetWarmongerMod(ParameterValue);
        }
    }
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(WARMONGER_DECREASE_MOD, BadBoyDecreaseMod);
    }
    /// <summary>
    /// Copies through the setter, so a changed value here also runs resolution and relation
    /// updates.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        PlayerWarmonger source = playerSource.BadBoy;

        ParameterValue = source.ParameterValue;
        BadBoyDecreaseMod = source.BadBoyDecreaseMod;

    }
}
