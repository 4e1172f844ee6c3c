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

    /// <summary>Checks the scenario data of this block.</summary>
    public void CheckIfIsSetupCorect()
    {
        throw new NotImplementedException();
    }
}
