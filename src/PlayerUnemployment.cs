/*
 * Models a player's unemployment level as a float that moves on each update by the sum of three
 * growth terms. The terms are a base growth, a general modifier and an NGO modifier. The base
 * growth comes from GDP growth measured against the development level's threshold and is
 * recomputed through the GdpLeak static modifier. Binary saves and SerializationInfo carry the
 * base growth and the general modifier.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using UnityEngine;
using System.IO;
using UnityEngine.UI;
[Serializable]
public class PlayerUnemployment : FloatParameter
{
    public enum UnemploymentModificators { GdpLeak }
    public const string UNEMPLOYMENT_GROW = "UnemploymentGrow";
    public const string UNEMPLOYMENT_GROW_MOD = "UnemploymentGrowMod";
    public const string NGO_UNEMPLOYMENT_GROW_MOD = "NgoUnemploymentGrowMod";

    /// <summary>
    /// SerializationInfo keys; GetObjectData and the SerializationInfo constructor must use the
    /// same ones.
    /// </summary>
    const string UNEMPLOYMENT_GROWTH = "UNEMPLOYMENT_GROWTH";
    const string UNEMPLOYMENT_GROWTH_MOD = "UNEMPLOYMENT_GROWTH_MOD";
    const string NGO_UNEMPLOYMENT_GROWTH_MOD = "NGO_UNEMPLOYMENT_GROWTH_MOD";

    float unemploymentGrow;

    float unemploymentGrowMod;

    float ngoUnemploymentGrowMod;

    public PlayerUnemployment(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner)
        : base(mappingType, owner)
    {
    }

	public PlayerUnemployment() 
    {
    	
    }

    public PlayerUnemployment(SerializationInfo info, StreamingContext context) :
        base(info, context)
    {
        UnemploymentGrow = info.GetSingle(UNEMPLOYMENT_GROWTH);
        UnemploymentGrowMod = info.GetSingle(UNEMPLOYMENT_GROWTH_MOD);
    }

    public float UnemploymentGrow
    {
        get { return unemploymentGrow; }
        private set { unemploymentGrow = value; }
    }
    public float UnemploymentGrowMod
    {
        get
        {
            return unemploymentGrowMod;
        }

        set
        {
            unemploymentGrowMod = value;
        }
    }

    public float NgoUnemploymentGrowMod
    {
        get { return ngoUnemploymentGrowMod; }
        set { ngoUnemploymentGrowMod = value; }
    }
    /// <summary>
    /// The change UpdateUmployedLevel applies on each call; e.g. 0.5 + 0.2 - 0.1 = 0.6.
    /// </summary>
    public float TotalUnemploymentGrow
    {
        get
        {
            return UnemploymentGrow + UnemploymentGrowMod + NgoUnemploymentGrowMod;
        }
    }

    GlobalPlayerEconomy PlayerEconomy
    {
        get
        {
            return Owner.Economy;
        }
    }

    WorldEconomy GlobalEconomy
    {
        get { return GlobalManager.Instance.economy; }
    }

    //NAPIÊCIE EKONOMICZNE
    ParameterModifier GDPLeakModifier { get; set; }

    public override Type ModifierTypes { get { return typeof(UnemploymentModificators); } }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(UNEMPLOYMENT_GROWTH, UnemploymentGrow);
        info.AddValue(UNEMPLOYMENT_GROWTH_MOD, UnemploymentGrowMod);
    }

    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);
        // Read order must match SaveObject: base growth, then the general modifier.
        UnemploymentGrow = reader.ReadSingle();
        UnemploymentGrowMod = reader.ReadSingle();
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);
        writer.Write(UnemploymentGrow);
        writer.Write(UnemploymentGrowMod);
    }

    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);

        PlayerUnemployment unemployment = playerSource.Unemployment;
        ParameterValue = unemployment.ParameterValue;
        UnemploymentGrow = unemployment.UnemploymentGrow;
        UnemploymentGrowMod = unemployment.UnemploymentGrowMod;
        // Because one update runs here, the level right after loading already includes one growth
        // step on top of the definition's value.
        UpdateUmployedLevel();
    }

    /// <summary>
    /// Refreshes only the growth term; unlike UpdateUmployedLevel it leaves ParameterValue
    /// unchanged.
    /// </summary>
    public override void CalculateModificators()
    {
        if (Owner == null)
        {
            return;
        }

        UnemploymentGrow = SetModifierValue(GetUnemploymentFromGDPLeak(), GDPLeakModifier);
    }

    /// <summary>
    /// Funkcja zwracaj¹ca wpl³yw bezrobocia na populacjê
    /// czyli im wy¿sze bezrobocie tym mniejszy wzrost populacji
    /// </summary>
    /// <returns></returns>
    public float GetUnemplyedToPopulationGrow()
    {
        return GlobalEconomy.GetUnemplyedToPopulationGrow(ParameterValue);
    }

    /// <summary>
    /// Funkcja aktualizuj¹ca poziom bezrobocia w gospodarce
    /// </summary>
    public void UpdateUmployedLevel()
    {
        // Each call adds the total growth once, so calling this twice in one turn applies growth
        // twice. It needs an owner with economy data, since GetUnemploymentFromGDPLeak reads
        // Owner.Economy.
        UnemploymentGrow = SetModifierValue(GetUnemploymentFromGDPLeak(), GDPLeakModifier);
        ParameterValue += TotalUnemploymentGrow;
    }

    /// <summary>
    /// Funkcja zwracaj¹ca wp³yw na wzrost bezrobocia w zale¿noœci od wzrostu/spadku gospodarki
    /// </summary>
    /// <returns></returns>
    public float GetUnemploymentFromGDPLeak()
    {
        // Positive when GDP grows faster than the development level's threshold; e.g. growth 1.5
        // against a threshold of 2 passes -0.5 to the world curve.
        float minimumGdpGrowToUnemployedFight = PlayerEconomy.GDP.TotalGdpGrow - PlayerEconomy.EconomicDevelopment.EDLevel.minimumGdpToUneployesFight;
        float unemploymentChanges = GlobalEconomy.GetUnemplyedGrowFromGdpLeak(minimumGdpGrowToUnemployedFight);
        // Mathf.Abs makes the limit symmetric whatever its sign; with maximumUnemployedChanges 2
        // or -2, a curve result of 3 becomes 2 and -3 becomes -2.
        unemploymentChanges = Mathf.Clamp(unemploymentChanges, -Mathf.Abs(GlobalEconomy.maximumUnemployedChanges), Math.Abs(GlobalEconomy.maximumUnemployedChanges));

        return unemploymentChanges;
    }

    public void ReloadUnemploymentGrow(float newUnemploymentGrow)
    {
        // Overwrites only the base term; the next CalculateModificators or UpdateUmployedLevel
        // replaces it with the GDP-derived value.
        UnemploymentGrow = newUnemploymentGrow;
    }

    protected override void OnAfterModifiersCreated()
    {
        // Binds by enum position, so GdpLeak must match slot 0 of StaticModificator; until this
        // runs GDPLeakModifier is null.
        GDPLeakModifier = StaticModificator[(int)UnemploymentModificators.GdpLeak];
    }
}
