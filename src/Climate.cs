/*
 * Describes a climate as a localized name plus a list of weather entries, each naming a weather id
 * with start and end times. Setup resolves every entry's weatherId into a Weather object through
 * the world data, and the setup check logs a message when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Climate is dependent from weathers because have to set chance for each weather in climate
/// </summary>

[Serializable]
public class Climate : ElementForEditor
{
    public string interialName = string.Empty;
    public string localzationKey = string.Empty;
	public List<WeatherData> weatherData = new List<WeatherData>();


    #region ElementForEditor setup
    public override void Setup(WorldDataProvider worldData)
    {
        for (int i = 0; i < weatherData.Count; i++)
        {
            // The resolved Weather is stored in the entry itself, so Setup must run before
            // currentWeather is read.
            weatherData[i].currentWeather = worldData.GetWeather(weatherData[i].weatherId);
        }
    }

    #endregion

    #region public meths

    public void LoadLocalization()
    {
        LanguageManager lm = LanguageManager.Instance;
        // An empty lookup falls back to a single space rather than an empty name.
        string value = lm.GetValue(localzationKey);
        if (value != string.Empty)
        {
            interialName = value;
        }
        else
        {
            interialName = " ";
        }
    }
    #endregion

    public override void CheckIfIsSetupCorect()
    {
        base.CheckIfIsSetupCorect();
        if (weatherData.Count == 0)
        {
            Debug.Log("Climate " + id + " haven't any weather data setup");
        }
    }
    #region subclass
    [Serializable]
	public class WeatherData
	{
        public string weatherId = string.Empty;
        public int startTime;
        public int endTime;
        [HideInInspector]
        public int weatherIndex;
        public Weather currentWeather;
	}


    #endregion
}
