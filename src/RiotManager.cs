using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts riots (internal wars) and applies their outcome.
/// </summary>
public class RiotManager : MonoBehaviour
{
    /// <summary>
    /// Hidden programs applied to the country when its internal war ends (internalWarWin,
    /// internalWarLose).
    /// </summary>
    [SerializeField]
    private List<Program> programs = new List<Program>();

    /// <summary>
    /// The rebels' army: for each unit a random number from min to max (max excluded).
    /// </summary>
    [SerializeField]
    private List<TerrorismManager.TerroristsUnit> riotUnits = new List<TerrorismManager.TerroristsUnit>();

    /// <summary>
    /// The province rises as a temporary rebel country (holding it as its capital) with its own army, at war with the country
    /// (the country attacks, the rebels defend); the rebels' whole army is in the theatre at once.
    /// </summary>
    public void CreateRiot(GlobalPlayer player, PlayerProvince province, float unhappy)
    {
        CountriesProvider countries = GlobalManager.Instance.Countries;
        string name = "Riot_Player_From_" + player.Country.interialName;
        GlobalPlayer riotPlayer = countries.AddNewTemporaryGlobalPlayer(name);
        riotPlayer.name = name;
        riotPlayer.IsTemporaryPlayer = true;
        riotPlayer.IsRiotPlayer = true;
        riotPlayer.PlayerLiberator = player;

        Country riotCountry = riotPlayer.Country;
        riotCountry.CountryType = Country.CountrySourceType.RiotCountry;
        riotCountry.SourceProvinceId = province.Prov.id;
        riotCountry.flagSprite = player.FlagForRiots;
        riotCountry.SetupCountryName();

        player.GiveProvinceToOtherPlayer(riotPlayer, province, true, false, false, false);
        riotPlayer.CapialProvince = province.InstanceOnMap;
        player.RiotPlayer = riotPlayer;

        WorldDataProvider worldData = GlobalManager.Instance.WorldData;
        riotPlayer.Army.ArmyPower.SetIgnoreLimits(true);
        for (int i = 0; i < riotUnits.Count; i++)
        {
            MilitaryUnit unit = worldData.GetUnit(riotUnits[i].unitId);
            riotPlayer.Army.AddUnit(unit, Random.Range(riotUnits[i].unitMinAmount, riotUnits[i].unitMaxAmount));
        }

        War war = GlobalManager.Instance.war.CreateWar(player, riotPlayer, true);
        war.IsInternalWar = true;
        war.StartRiotTheatre();
    }

    /// <summary>
    /// The country beat its rebels.
    /// </summary>
    public void TriggerWin(War war)
    {
        ImplementProgram(war, Program.ProgramType.internalWarWin);
    }

    /// <summary>
    /// The rebels beat the country.
    /// </summary>
    public void TriggerLose(War war)
    {
        ImplementProgram(war, Program.ProgramType.internalWarLose);
    }

    /// <summary>
    /// The rebels the human supported beat the country: for the country a lost internal war.
    /// </summary>
    public void TriggerWinAsSupportedRiot(War war)
    {
        ImplementProgram(war, Program.ProgramType.internalWarLose);
    }

    public Program GetProgram(Program.ProgramType programType)
    {
        return programs.Find(program => program.Type == programType);
    }

    /// <summary>
    /// The program goes to the country of the internal war, the side that is not the rebels; as
    /// the rebels are removed when the war ends, the country is also its other side.
    /// </summary>
    private void ImplementProgram(War war, Program.ProgramType programType)
    {
        GlobalPlayer country = war.AttackersLider.IsRiotPlayer ? war.DefendersLider : war.AttackersLider;
        GlobalManager.Instance.programs.ImplementHiddenProgram(country, country, GetProgram(programType));
    }
}
