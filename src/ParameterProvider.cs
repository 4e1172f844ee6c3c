/*
 * Holds the serialized list of parameter definitions and creates BaseParameter objects by
 * ParameterMappingType. A static list of classes indexed by the enum value is filled lazily on
 * first use, and each class is then built through reflection from its (ParameterMappingType,
 * GlobalPlayer) constructor. GetParameter creates a parameter and copies settings from the
 * definition with the same mapping. Shared "shell" instances with no owner are cached per class,
 * so callers can ask for value, modifier and element types without a player. LoadLocalization
 * fills the display names of definitions, their static modificators and their visualisations from
 * their localization keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using WorldOfDefault.Country.Parameters;
using DLC.NGO;

/// <summary>
/// This class stores ParameterDefinitions and has a static method for creating new parameters
/// 
/// </summary>
public class ParameterProvider : MonoBehaviour
{
    /// <summary>
    /// BaseParameter.ParameterMappingType
    /// </summary>
    [HideInInspector]
    public int propertyMapping;

    /// <summary>
    /// Need to be enhanced
    /// </summary>
    [HideInInspector]
    public int modifierMapping;

    /// <summary>
    /// This field stores the definitions of the parameters
    /// If we need to change something - we change it here
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private List<BaseParameter> parameters = new List<BaseParameter>();

    // CRAP BELOW

    [SerializeField]
    private List<Texture> flagTemplatesForNewCountry = new List<Texture>();

    /// <summary>
    /// Paired with the flag template list above and exposed through its own property.
    /// </summary>
    [SerializeField]
    private List<Color> colorsForFlagTemplates = new List<Color>();

    // CRAP ENDS, why flags here I doesn't know

    /// <summary>
    /// Parameter type is a way to match a type of BaseParameter (e.g. PlayerPopulation) 
    /// 
    /// </summary>
    public enum ParameterMappingType
    {
        /// <summary>
        /// The order of these members must match the order of the classes in MapParameterTypes,
        /// because the enum value is used as the list index.
        /// </summary>
        NONE,
        PLAYER_SCORE,
        PLAYER_ACTION_POINTS,
        PLAYER_POPULATION,
        PLAYER_WARMONGER,
        PLAYER_WAR_EXHAUSTION,
        PLAYER_MONEY,
        PLAYER_DEBT,
        PLAYER_GDP,
        PLAYER_RESOURCES,
        PLAYER_UNEMPLOYMENT,
        PLAYER_TAX_RATE,
        PLAYER_HDI,
        PLAYER_ECONOMY_CONTROL,
        PLAYER_PERSONAL_CONTROL,
        PLAYER_MILITARISM,
        PLAYER_POLITIC_SYSTEM,
        PLAYER_ARMY_POWER,
        PLAYER_ARMY_COSTS,
        PLAYER_RELATION,
        PLAYER_UNHAPPY,
        PLAYER_TRADE,
        PLAYER_CUSTOM_SETTINGS,
        PLAYER_STOCK_EXCHANGE,
        PLAYER_NUCLEAR_POTENTIAL,
        PLAYER_PROGRAMS,
        PLAYER_ECONOMIC_DEVELOPMENT,
        PLAYER_BUILDINGS,
        ORGANIZATION_RELATIONS,
        /// <summary>
        /// INVALID_MAP has no entry in the class list, so passing it to the lookups below would
        /// index the list with -1.
        /// </summary>
        INVALID_MAP = -1
    }

    public List<BaseParameter> Parameters
    {
        get { return parameters; }
    }

    public List<Texture> FlagTemplatesForNewCountry
    {
        get { return flagTemplatesForNewCountry; }
    }

    public List<Color> ColorsForFlagTemplates
    {
        get { return colorsForFlagTemplates; }
    }

	/// <summary>
	/// Overwrites each display name with the text looked up by its LocalizationKey, for every
	/// definition, its static modificators and its visualisations.
	/// </summary>
	public void LoadLocalization()
	{
		var langManager = LanguageManager.Instance;
		for (int i = 0; i < Parameters.Count; i++) 
		{
			Parameters[i].InternalName = langManager.GetValue (Parameters[i].LocalizationKey);
			for (int j = 0; j < Parameters[i].StaticModificator.Count; j++) 
			{
				Parameters[i].StaticModificator[j].InterialName = langManager.GetValue (Parameters[i].StaticModificator[j].LocalizationKey);
			}
			for (int j = 0; j < Parameters[i].Visualisations.Count; j++) 
			{
				Parameters[i].Visualisations[j].InternalName = langManager.GetValue (Parameters[i].Visualisations[j].LocalizationKey);
			}
		}

	}


    /// <summary>
    /// Parameter type is a way to match a type of BaseParameter (e.g. PlayerPopulation) 
    /// </summary>
    private static List<System.Type> classTypes = new List<System.Type>();

    /// <summary>
    /// Creates a new parameter based on the mapping type.
    /// This static reflection method is used all over the places, when we need to create a parameter and we know the mapping type for it.
    /// We need to be able to create the mapping types on the fly.
    /// </summary>
    /// <returns>New parameter.</returns>
    /// <param name="propertyMapping">The BaseParameter.ParameterMappingType</param>
    /// <param name="valueType">BaseParameter.ValueType</param>
    public BaseParameter CreateParameter(ParameterMappingType propertyMapping, GlobalPlayer owner, BaseParameter.ValueType valueType = BaseParameter.ValueType.CUSTOM_CLASS)
    {
        // The class list is filled on first use by any of the static or instance lookups.
        if (classTypes.Count == 0)
        {
            MapParameterTypes();
        }
        BaseParameter baseParameter = null;

        if (valueType == BaseParameter.ValueType.CUSTOM_CLASS)
        {
            // Indexes the class list by the enum value, e.g. PLAYER_MONEY (6) gives PlayerMoney.
            System.Type classType = ParameterProvider.classTypes[(int)propertyMapping];

            System.Reflection.ConstructorInfo ctorParams = classType.GetConstructor(new System.Type[]
            {
                typeof(ParameterMappingType),
                typeof(GlobalPlayer),
            });
            // A class with no (ParameterMappingType, GlobalPlayer) constructor gives a null
            // result.
            if (ctorParams != null)
            {
                baseParameter = (BaseParameter)ctorParams.Invoke(new object[]
                {
                    propertyMapping, owner
                });
            }
        }
        else
        {
            // Only INTEGER and FLOAT are handled; any other value type leaves the result null.
            switch (valueType)
            {
                case BaseParameter.ValueType.INTEGER:
                    baseParameter = new IntParameter(propertyMapping, owner);
                    break;
                case BaseParameter.ValueType.FLOAT:
                    baseParameter = new FloatParameter(propertyMapping, owner);
                    break;
            }
        }
        // Modificators are created only for a parameter that was actually built.
        if (baseParameter != null)
        {
            baseParameter.CreateModificators();
        }
        return baseParameter;
    }

    /// <summary>
    /// Settings are copied only when a definition with the same mapping exists; otherwise the fresh
    /// parameter is returned as built.
    /// </summary>
    public BaseParameter GetParameter(ParameterMappingType propertyMapping, GlobalPlayer owner, BaseParameter.ValueType valueType = BaseParameter.ValueType.CUSTOM_CLASS)
    {
        var newParam = this.CreateParameter(propertyMapping, owner, valueType);
        var definition = this.GetParameterDefinition(propertyMapping);
        if (definition != null)
        {
            newParam.CopyFromDefinition(definition);
        }
        return newParam;
    }

    public BaseParameter GetParameterDefinition(ParameterMappingType propertyMapping)
    {
        // Returns the first definition with this mapping, or null when there is none.
        var parameter = Parameters.Find((BaseParameter currentDefinition) =>
        {
            return currentDefinition.PropertyMapping == propertyMapping;
        });
        return parameter;
    }

    /// <summary>
    /// One shell per class, shared by every caller and built with a null owner.
    /// </summary>
    private static Dictionary<System.Type, BaseParameter> emptyShellParameters =
        new Dictionary<System.Type, BaseParameter>();

    public static BaseParameter GetParameterDescriptionShell(ParameterMappingType parameterType)
    {
        if (classTypes.Count == 0)
        {
            MapParameterTypes();
        }
        // Goes through the per-class cache, so repeated calls return the same instance.
        var parameter = GetEmptyShellParameter(classTypes[(int)parameterType], parameterType);
        return parameter;
    }

    /// <summary>
    /// Without a shell, both out types stay null and CUSTOM_CLASS is returned.
    /// </summary>
    public static BaseParameter.ValueType GetParamtersTypes(ParameterMappingType parameterType, out System.Type modificatorsType, out System.Type elementsType)
    {
        modificatorsType = null;
        elementsType = null;
        var parameter = GetParameterDescriptionShell(parameterType);
        if (parameter != null)
        {
            modificatorsType = parameter.ModifierTypes;
            elementsType = parameter.ParameterFields;
            return parameter.ParameterValueType;
        }
        return BaseParameter.ValueType.CUSTOM_CLASS;
    }

    /// <summary>
    /// Returns the shell's ModifierTypes, or null when no shell can be built.
    /// </summary>
    public static System.Type GetParamtersModificators(ParameterMappingType parameterType)
    {
        if (classTypes.Count == 0)
        {
            MapParameterTypes();
        }
        var objType = classTypes[(int)parameterType];
        var parameter = GetEmptyShellParameter(objType, parameterType);
        if (parameter != null)
        {
            return parameter.ModifierTypes;
        }
        return null;
    }

    /// <summary>
    /// Returns the shell's ParameterFields, or null when no shell can be built.
    /// </summary>
    public static System.Type GetParamtersElements(ParameterMappingType parameterType)
    {
        if (classTypes.Count == 0)
        {
            MapParameterTypes();
        }
        var objType = classTypes[(int)parameterType];

        var parameter = GetEmptyShellParameter(objType, parameterType);
        if (parameter != null)
        {
            return parameter.ParameterFields;
        }
        return null;
    }

    public static BaseParameter GetPlayerParameter(GlobalPlayer player, ParameterMappingType type)
    {
        // Organization relations always come from the shared shell, whatever player is passed;
        // other mappings come from the player, and a null player gives null.
        if(type == ParameterMappingType.ORGANIZATION_RELATIONS)
        {
            return GetParameterDescriptionShell(type);
        }
        if (player != null)
        {
            return player.GetParameter(type);
        }
        return null;
    }

    private static BaseParameter GetEmptyShellParameter(System.Type objectType, ParameterMappingType parameterType)
    {
        BaseParameter parameter = null;
        // When the type is missing from the cache, TryGetValue leaves parameter null, which
        // triggers construction.
        emptyShellParameters.TryGetValue(objectType, out parameter);
        if (parameter == null)
        {
            var ctorParams = objectType.GetConstructor(new System.Type[]
            {
                typeof(ParameterMappingType),
				typeof(GlobalPlayer), 
            });
            if (ctorParams != null)
            {
                parameter = (BaseParameter)ctorParams.Invoke(new object[]
                {
                    parameterType, null
                });
                // A shell is cached only when the constructor exists, so a class without one is
                // looked up again on every call and always yields null.
                emptyShellParameters.Add(objectType, parameter);
            }
        }
        return parameter;
    }


    /// <summary>
    /// Temp bug fix for releasing
    /// If you don't need the reflection during the Runtime, this method can be removed
    /// </summary>
    private static void MapParameterTypes()
    {
        // Entry 0 is BaseParameter for NONE; the entries after it follow the enum order, giving 29
        // entries for values 0 to 28.
        ParameterProvider.classTypes.Add(typeof(BaseParameter));
        ParameterProvider.classTypes.Add(typeof(PlayerScorePoints));
        ParameterProvider.classTypes.Add(typeof(PlayerActionPoints));
        ParameterProvider.classTypes.Add(typeof(PlayerPopulation));
        ParameterProvider.classTypes.Add(typeof(PlayerWarmonger));
        ParameterProvider.classTypes.Add(typeof(PlayerWarExhaustion));
        ParameterProvider.classTypes.Add(typeof(PlayerMoney));
        ParameterProvider.classTypes.Add(typeof(PlayerDebt));
        ParameterProvider.classTypes.Add(typeof(PlayerGDP));
        ParameterProvider.classTypes.Add(typeof(PlayerResources));
        ParameterProvider.classTypes.Add(typeof(PlayerUnemployment));
        ParameterProvider.classTypes.Add(typeof(PlayerTaxes));
        ParameterProvider.classTypes.Add(typeof(PlayerHDI));
        ParameterProvider.classTypes.Add(typeof(PlayerEconomyControl));
        ParameterProvider.classTypes.Add(typeof(PlayerPersonalControl));
        ParameterProvider.classTypes.Add(typeof(PlayerMilitarism));
        ParameterProvider.classTypes.Add(typeof(PlayerPoliticSystem));
        ParameterProvider.classTypes.Add(typeof(PlayerArmyPower));
        ParameterProvider.classTypes.Add(typeof(PlayerArmyCosts));
        ParameterProvider.classTypes.Add(typeof(PlayerRelation));
        ParameterProvider.classTypes.Add(typeof(PlayerUnhappy));
        ParameterProvider.classTypes.Add(typeof(PlayerTrade));
		ParameterProvider.classTypes.Add(typeof(PlayerCustomSettings));
		ParameterProvider.classTypes.Add(typeof(PlayerStockExchange));
        ParameterProvider.classTypes.Add(typeof(PlayerNuclearPotential));
        ParameterProvider.classTypes.Add(typeof(PlayerPrograms));
        ParameterProvider.classTypes.Add(typeof(PlayerEconomicDevelopment));
        ParameterProvider.classTypes.Add(typeof(PlayerBuildings));
        ParameterProvider.classTypes.Add(typeof(OrganizationRelations));
    }
}
