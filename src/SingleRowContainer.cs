/// <summary>
/// Wraps one table row and fills it with text cells for either a province or a state, chosen by
/// Type. UpdateData picks the branch, builds the list of strings from live game data and hands it
/// to Row.setData, and getCellValue reads a cell back from that row. Row must be assigned before
/// UpdateData runs, and the data source that Type selects must be set, either by the constructor or
/// by the matching property.
/// </summary>
public class SingleRowContainer
{
    public enum ViewType
    {
        PROVINCE_STATISTICS,
        STATES_STATISTICS
    }

    private PlayerProvince playerProvince;
    private GlobalPlayer globalPlayer;
    private SingleRow row;
    /// <summary>
    /// A field of enum type starts at its first member, so a container whose Type is never set
    /// builds province rows.
    /// </summary>
    private ViewType viewType;

    /// <summary>
    /// Only the province field is filled here; globalPlayer stays null unless GPlayer is assigned
    /// later.
    /// </summary>
    public SingleRowContainer(ref PlayerProvince pProvince)
    {
        this.playerProvince = pProvince;
    }

    public SingleRowContainer(ref GlobalPlayer gPlayer)
    {
        this.globalPlayer = gPlayer;
    }

    public PlayerProvince PProvince
    {
        get { return playerProvince; }
        set { this.playerProvince = value; }
    }

    public GlobalPlayer GPlayer
    {
        get { return globalPlayer; }
        set { this.globalPlayer = value; }
    }
    public SingleRow Row { get { return row; } set { this.row = value; } }
    public ViewType Type { get { return viewType; } set { viewType = value; } }

    public void UpdateData()
    {
        switch (viewType)
        {
            case ViewType.PROVINCE_STATISTICS:
                {
                    UpdateProvinceStatistics();
                    break;
                }
            case ViewType.STATES_STATISTICS:
                {
                    UpdateStateStatistics();
                    break;
                }
            default:
                {
                    UnityEngine.Debug.LogWarning("Could not handle received ViewType in SingleRowContainer: " + viewType.ToString());
                    break;
                }
        }
    }

    /// <summary>
    /// Column is a zero-based position in the list last passed to setData.
    /// </summary>
    public string getCellValue(int column)
    {
        return row.getData(column);
    }

    private void UpdateProvinceStatistics()
    {
        if (this.playerProvince == null)
        {
            UnityEngine.Debug.LogWarning("PlayerProvince in SingleRowContainer is not available.");
            return;
        }

        // Province rows have seven cells in this order: name, GDP, population, culture, score,
        // unhappiness and a fixed button label.
        WorldDataProvider world = GlobalManager.Instance.WorldData;

        System.Collections.Generic.List<string> data = new System.Collections.Generic.List<string>();

        data.Add(this.playerProvince.Prov.interialName);
        string formatedGDP = this.playerProvince.GDP.ToString("F0");
        data.Add(formatedGDP);
        data.Add(this.playerProvince.GetPopulationStr());
        data.Add(this.playerProvince.Prov.CurrentCulture.interialName);
        data.Add(this.playerProvince.Prov.scorePoints.ToString());
        // Unhappiness is taken as a 0..1 fraction and rounded up to a whole percent, e.g. 0.237
        // becomes Ceil(23.7) = 24 and shows as "24".
        data.Add(UnityEngine.Mathf.Ceil(this.playerProvince.CurrentUnhappy * 100) + "");
        data.Add("BTN place");

        Row.setData(data);
    }

    private void UpdateStateStatistics()
    {
        if (globalPlayer == null)
        {
            UnityEngine.Debug.LogWarning("GlobalPlayer in SingleRowContainer is not available.");
            return;
        }

        System.Collections.Generic.List<string> data = new System.Collections.Generic.List<string>();
        // Looks the player up again by ID so the row shows the current country data; if no player
        // has that ID, the row keeps its old contents.
        GlobalPlayer planetPlayer = GlobalManager.Instance.Countries.GetPlayerFromId(globalPlayer.ID);
        if (planetPlayer == null)
        {
            return;
        }

        // State rows have nine cells; column order matters to readers of getCellValue.
        data.Add(planetPlayer.Country.interialName);
        data.Add(planetPlayer.ScorePoints.ParameterValue.ToString());
        data.Add(planetPlayer.Provinces.Count.ToString());
        data.Add(planetPlayer.Economy.GDP.ParameterValue.ToString());
        data.Add(planetPlayer.Army.ArmyPower.ParameterValue.ToString());
        data.Add(planetPlayer.Population.ParameterValue.ToString());
        data.Add(planetPlayer.PoliticSystem.interialName);
        // Net money is money minus debt, e.g. 500 money and 200 debt give "300"; a larger debt
        // gives a negative number.
        data.Add((planetPlayer.Economy.Money.ParameterValue - planetPlayer.Economy.Debt.ParameterValue).ToString());
        data.Add(planetPlayer.BadBoy.ParameterValue.ToString());

        Row.setData(data);
    }

}
