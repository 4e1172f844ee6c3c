/*
 * Keeps a ProvinceSeparatism object for every province each country owns, advances them all on the
 * daily timer, and keeps the map markers and the human's high-separatism list in step with them.
 * InitManager starts everything: it creates the separatism objects and markers, registers for the
 * daily tick, and sets the initialized flag that ReleaseManager and OnCountryCultureChanged check.
 * Each path that changes values (the daily tick, a load and a culture change) ends with
 * OnSeparatismChanged. That call redraws the markers and may push one notification. Saving and
 * loading go through SeparatismManagerSaveState, keyed by province id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// Scenario manager of province separatism and culture conversion. Once the game starts every
    /// owned province gets its ProvinceSeparatism; each day they move on, the human's provinces at
    /// the high level are listed, and a side notification points at them.
    /// </summary>
    public class SeparatismManager : MonoBehaviour, ITick
    {
        [SerializeField]
        private string startConversionPopupKey;
        [SerializeField]
        private string startConversionDifferentCulturePopupKey;
        [SerializeField]
        private string refuseConversionPopupKey;

        /// <summary>
        /// The list order is the level order; InitManager marks only the first entry as IsFirst.
        /// </summary>
        [SerializeField]
        private List<SeparatismLevel> levels = new List<SeparatismLevel>();
        [SerializeField]
        private float dailyGrowth;
        /// <summary>
        /// An index into levels. A province is listed as high when its level index is at or above
        /// this value, so 2 lists the provinces at the third level and at every later one.
        /// </summary>
        [SerializeField]
        private int highSeparatismLevelIndex;
        [SerializeField]
        private int conversionMoneyCost;
        [SerializeField]
        private int conversionApCost;
        [SerializeField]
        private int conversionDays;
        [SerializeField]
        private float conversionAnxiety;

        [SerializeField]
        private UiMapSeparatismLevel mapLevelPrefab;

        /// <summary>
        /// Holds the list object that a pushed notification keeps, so Refresh refills that same
        /// list in place and does not build a new one.
        /// </summary>
        private readonly SeparatismListManager listManager = new SeparatismListManager();
        private readonly List<UiMapSeparatismLevel> mapLevels = new List<UiMapSeparatismLevel>();
        /// <summary>
        /// Set only after the timer registration, so ReleaseManager undoes nothing that was never
        /// done and a culture change before start is ignored.
        /// </summary>
        private bool initialized;

        public string StartConversionPopupKey { get { return startConversionPopupKey; } }
        public string StartConversionDifferentCulturePopupKey { get { return startConversionDifferentCulturePopupKey; } }
        public string RefuseConversionPopupKey { get { return refuseConversionPopupKey; } }

        public List<SeparatismLevel> Levels { get { return levels; } }
        public float DailyGrowth { get { return dailyGrowth; } }
        public int ConversionMoneyCost { get { return conversionMoneyCost; } }
        public int ConversionApCost { get { return conversionApCost; } }
        public int ConversionDays { get { return conversionDays; } }
        public float ConversionAnxiety { get { return conversionAnxiety; } }
        public SeparatismListManager ListManager { get { return listManager; } }

        /// <summary>
        /// Gives every owned province its separatism and its map marker, and starts the daily
        /// update.
        /// </summary>
        public void InitManager(bool isLoad)
        {
            // Only index 0 gets IsFirst true and every other level is set to false, so the flag
            // follows whichever level comes first in the list.
            for (int i = 0; i < levels.Count; i++)
            {
                levels[i].IsFirst = i == 0;
            }
            List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
            for (int i = 0; i < players.Count; i++)
            {
                for (int j = 0; j < players[i].Provinces.Count; j++)
                {
                    PlayerProvince province = players[i].Provinces[j];
                    // Creating the separatism here means every province owned at this moment has
                    // one before the first tick.
                    ProvinceSeparatism separatism = GetSeparatism(province);
                    // A province with no map instance, or a scenario with no marker prefab, still
                    // gets its separatism but no marker.
                    if (mapLevelPrefab != null && province.InstanceOnMap != null)
                    {
                        UiMapSeparatismLevel mapLevel = Instantiate(mapLevelPrefab, transform);
                        mapLevel.transform.position = province.InstanceOnMap.Pos;
                        mapLevel.CurrentSeparatism = separatism;
                        mapLevels.Add(mapLevel);
                    }
                }
            }
            // From here on the timer calls Tick once per game day.
            GlobalManager.Instance.timer.AddObjectToUpdate(this, TimerLoop.Type.DailyUpdate);
            initialized = true;
        }

        public void ReleaseManager()
        {
            // Returning here makes a release before InitManager, or a second release, do nothing.
            if (!initialized)
            {
                return;
            }
            GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, TimerLoop.Type.DailyUpdate);
            for (int i = 0; i < mapLevels.Count; i++)
            {
                Destroy(mapLevels[i].gameObject);
            }
            mapLevels.Clear();
            initialized = false;
        }

        /// <summary>
        /// The province's separatism, made when the province has none yet (a province of a
        /// country created after the start).
        /// </summary>
        public ProvinceSeparatism GetSeparatism(PlayerProvince province)
        {
            // Lazy creation covers provinces that were not owned when InitManager ran. The object
            // is stored on the province, so later calls return the same one.
            if (province.Separatism == null)
            {
                province.Separatism = new ProvinceSeparatism(province, this);
            }
            return province.Separatism;
        }

        public void Tick()
        {
            List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
            for (int i = 0; i < players.Count; i++)
            {
                List<PlayerProvince> provinces = players[i].Provinces;
                // Counting down and checking j against the current count keeps the index in range
                // if a daily update shrinks this country's province list.
                for (int j = provinces.Count - 1; j >= 0 && j < provinces.Count; j--)
                {
                    GetSeparatism(provinces[j]).DailyUpdate();
                }
            }
            // Markers and the high list are refreshed once per day, after all provinces have
            // moved, not once per province.
            OnSeparatismChanged();
        }

        /// <summary>
        /// Each owned province's separatism and running conversion.
        /// </summary>
        public SeparatismManagerSaveState GetManagerSaveState()
        {
            SeparatismManagerSaveState state = new SeparatismManagerSaveState();
            List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
            for (int i = 0; i < players.Count; i++)
            {
                for (int j = 0; j < players[i].Provinces.Count; j++)
                {
                    // GetSeparatism creates an entry for a province that lacks one, so the save
                    // holds exactly one state for each owned province.
                    ProvinceSeparatism separatism = GetSeparatism(players[i].Provinces[j]);
                    SeparatismManagerSaveState.ProvinceState provinceState = new SeparatismManagerSaveState.ProvinceState();
                    provinceState.provinceId = separatism.CurrentProvince.Prov.id;
                    provinceState.value = separatism.Value;
                    // Only a flag and a day count are saved; on load the stage is rebuilt from the
                    // flag as Implement or Ready.
                    provinceState.converting = !separatism.ConversionProcess.IsReady;
                    provinceState.conversionDaysDone = separatism.ConversionProcess.DaysDone;
                    state.provinces.Add(provinceState);
                }
            }
            return state;
        }

        /// <summary>
        /// A loaded game: the manager starts and the provinces take their saved separatism.
        /// </summary>
        public void LoadValues(SeparatismManagerSaveState state)
        {
            // Runs first so that the markers, the timer registration and a separatism for every
            // province exist before the saved values overwrite them.
            InitManager(true);
            CountriesProvider countries = GlobalManager.Instance.Countries;
            for (int i = 0; i < state.provinces.Count; i++)
            {
                PlayerProvince province = countries.GetPlayerProvinceFromName(state.provinces[i].provinceId);
                // A saved id with no matching province is skipped. Provinces missing from the save
                // keep the values InitManager gave them.
                if (province == null)
                {
                    continue;
                }
                ProvinceSeparatism separatism = GetSeparatism(province);
                separatism.Value = state.provinces[i].value;
                separatism.ConversionProcess.ProcessStage = state.provinces[i].converting ? SeparatismConversion.ConversionStage.Implement : SeparatismConversion.ConversionStage.Ready;
                separatism.ConversionProcess.DaysDone = state.provinces[i].conversionDaysDone;
                // The level is recomputed after the value is set, so the markers and the high list
                // refreshed below see the loaded level.
                separatism.UpdateLevel();
            }
            OnSeparatismChanged();
        }

        /// <summary>
        /// A country's or a province's culture changed: each province's separatism follows its
        /// culture.
        /// </summary>
        public void OnCountryCultureChanged()
        {
            // Before InitManager has run, no province separatism is tracked, so the change is
            // ignored.
            if (!initialized)
            {
                return;
            }
            List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
            for (int i = 0; i < players.Count; i++)
            {
                for (int j = 0; j < players[i].Provinces.Count; j++)
                {
                    GetSeparatism(players[i].Provinces[j]).OnCultureChanged();
                }
            }
            OnSeparatismChanged();
        }

        /// <summary>
        /// Redraws the map markers and lists the human's provinces at the high level; when the
        /// list fills, the side notification is pushed.
        /// </summary>
        public void OnSeparatismChanged()
        {
            for (int i = 0; i < mapLevels.Count; i++)
            {
                // Setting the separatism again refreshes the marker.
                mapLevels[i].CurrentSeparatism = mapLevels[i].CurrentSeparatism;
            }
            GlobalManager manager = GlobalManager.Instance;
            // Refresh returns true only when the list goes from empty to filled. With no high
            // provinces yesterday and two today, a notification is pushed. With three tomorrow,
            // none is pushed, because the earlier notification already holds the same, refilled
            // list.
            if (listManager.Refresh(manager.Player, highSeparatismLevelIndex) && manager.notificationCenter != null)
            {
                manager.notificationCenter.PushNotification(new SeparatismLevelNotification(listManager));
            }
        }
    }
}
