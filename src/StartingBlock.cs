using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A block that exists when a scenario starts: its leader and members, by country id.
/// </summary>
[Serializable]
public class StartingBlock
{
    /// <summary>One member country of a starting block.</summary>
    [Serializable]
    public class CountryInBlock
    {
        public string countryId;
    }

    public string id;
    public string leaderCountryId;
    public List<CountryInBlock> countriesInBlock = new List<CountryInBlock>();

    [SerializeField]
    private string blockNameText;

    public string BlockNameText { get { return blockNameText; } set { blockNameText = value; } }

    /// <summary>
    /// Logs what BlockManager.SetupBlocks cannot use: a leader that is not among the members, and
    /// members that are not countries of the current scenario.
    /// </summary>
    public void CheckIfIsSetupCorect()
    {
        if (countriesInBlock.Find(c => c.countryId == leaderCountryId) == null)
        {
            Debug.LogError("Starting block " + id + " has leader " + leaderCountryId + " that is not in its countries");
        }

        List<Country> countries = GlobalManager.Instance.Scenario.countries;
        for (int i = 0; i < countriesInBlock.Count; i++)
        {
            if (countries.Find(c => c.id == countriesInBlock[i].countryId) == null)
            {
                Debug.LogError("Starting block " + id + " has country " + countriesInBlock[i].countryId + " that is not in the scenario");
            }
        }
    }
}
