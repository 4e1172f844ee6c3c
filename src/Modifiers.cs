/// <summary>
/// Lists modifier kinds in the nested Type enum, starting with none as value 0. Later members are
/// numbered in declaration order, so inserting one mid-list renumbers all that follow wherever
/// their integer values are stored or compared. It also provides three static queries keyed by a
/// Type, taking a player plus an optional selected player, a province or a simulation value. As
/// shown, their results do not depend on those arguments: a float of zero, or an empty string with
/// the out hide flag set to false.
/// </summary>
public class Modifiers
{
    /// <summary>
    /// The type of modificator.
    /// </summary>
    public enum Type
    {
        none,
        /// <summary>
        /// The ideology deficyt
        /// </summary>
        polSysDeficyt,
        polSysPopDissent,
        polSysDemoRelation,
        polSysRequires,
        polSysAnnexation,
        ecoControlgdp,
        ecoControlMinTax,
        ecoControlMaxTax,
        ecoControlDebt,
        ecoControlProjectCost,
        controlPopDissent,
        militArmyCost,
        militArmyLimit,
        militRelation,
        relationSameCulture,
        relationSameCiv,
        relationCoreProv,
        relationFriend,
        relationSystem,
        relationMilitary,
        relationBlock,
        relationTrade,
        relationDynamic,
        gdpFromTrade,
        gdpFromTaxes,
        gdpFromWorld,
        gdpEDlevMod,
        gdpStatic,
        populationEdlev,
        populationTaxes,
        populationUnemplyed,
        tradeEffBlock,
        tradeDistance,
        tradeDynamic,
        tradeStatic,
        tradeEmbargo,
        unhappyTaxes,
        unhappyPersControl,
        unhappyUnemploy,
        unhappySystem,
        unhappyCore,
        armyLimitBase,
        armyLimitPopulation,
        armyLimitMilitarism,
        armyUnkeepCost,
        armyAttackMod,
        armyDefendMod,
        relationWar,
        relationAliance,
        hdiLeveBasic,
        hdiLevelProject,
        resourcesMod,
        gdpIndustrial,
        warEuxhaustionToUnhappy,
        warDefenderToPopulationGrow,
        relationBase,
        gdpFromBlockLeader,
        unemploymentGrowFromGDPLeak,
        relationBadBoy
    }

    public static float SimulateModifiers(Modifiers.Type type, int value)
    {
        return 0.0f;
    }

    public static float GetModifiers(Modifiers.Type type, GlobalPlayer player, GlobalPlayer select = null, PlayerProvince province = null)
    {
        return 0.0f;
    }

    public static string GetModifiersString(Modifiers.Type type, GlobalPlayer player, GlobalPlayer select, bool simulation, int simulationValue, PlayerProvince province, out bool _hide)
    {
        _hide = false;
        return string.Empty;
    }
}
