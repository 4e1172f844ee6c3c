/*
 * Builds lookup tables by id for the world's static data (terrains, weathers, climates,
 * civilizations, cultures, provinces, units, events and tasks) from GlobalManager data, and serves
 * them through Get methods that return null for unknown ids. The constructor creates the map
 * context view and then calls LoadData, which validates, localizes and links each kind in
 * dependency order. ClearScenario empties every table and reloads, RecalculateProvinces reapplies
 * settings to existing provinces, and FillEmptyProvinces gives each province lacking one a
 * PlayerProvince container tied to its map object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// This Obj control core data bytween game session like provinces ect.
/// </summary>
public class WorldDataProvider 
{
	public WorldDataProvider(GlobalManager gm)
	{
		// Created before LoadData; FillEmptyProvinces relies on its MapProvinces list to attach
		// province containers to map objects.
		mapContextView = new MapContextView (this);
		
		LoadData ();
	}

	#region ClassContent
	private MapContextView mapContextView;
	public MapContextView MapContextView {
		get {
			return mapContextView;
		}
	}

	/// <summary>
	/// RUNTIME DATA, This can be chead,edit and save in runtime. 
	/// </summary>
	private Dictionary<string,Province> provinces=new Dictionary<string, Province> ();
	private Dictionary<string,Terrain> terrains=new Dictionary<string, Terrain>();
	private Dictionary<string,Culture> cultures=new Dictionary<string, Culture>();
	private Dictionary<string,Civilization> civilizations=new Dictionary<string, Civilization>();
	private Dictionary<string,MilitaryUnit> units=new Dictionary<string, MilitaryUnit>();
	private Dictionary<string,Climate> climates=new Dictionary<string, Climate>();
	private Dictionary<string,Weather> weathers=new Dictionary<string, Weather>();
	private Dictionary<string,WorldEvent> events=new Dictionary<string, WorldEvent>();
	private Dictionary<string,Task> tasks=new Dictionary<string, Task>();


	#region Data
	public void LoadData()
	{
		GlobalManager gm=GlobalManager.Instance;
		// Empty source lists are only logged as errors; loading continues and leaves the matching
		// table empty.
		if(gm.Data.provinces.Count==0)
			Debug.LogError("Must be any province defined");
		if(gm.Data.terrains.Count==0)
			Debug.LogError("Must be any terrain defined");
		if(gm.Data.climates.Count==0)
			Debug.LogError("Must be any climate defined");
		if(gm.Data.weathers.Count==0)
			Debug.LogError("Must be any weather defined");
		if(gm.Data.cultures.Count==0)
			Debug.LogError("Must be any culture defined");
		if(gm.Data.civilizations.Count==0)
			Debug.LogError("Must be any civilization defined");
		
		//Create runtime copy
		for(int i=0;i<gm.Data.terrains.Count;i++)
		{
			// Dictionary.Add throws ArgumentException on a repeated id, so a duplicate terrain id
			// aborts LoadData; the same holds for weathers, climates, civilizations, cultures,
			// provinces and units, unlike events and tasks below.
			gm.Data.terrains[i].LoadLocalization();
			gm.Data.terrains[i].CheckIfIsSetupCorect();
			terrains.Add(gm.Data.terrains[i].id,gm.Data.terrains[i]);
		}
		
		// Weathers are registered before climates because each climate's Setup links to weathers
		// through this provider.
		for(int i=0;i<gm.Data.weathers.Count;i++)
		{
			gm.Data.weathers[i].LoadLocalization();
			gm.Data.weathers[i].CheckIfIsSetupCorect();
			weathers.Add(gm.Data.weathers[i].id,gm.Data.weathers[i]);
		}
		
		for(int i=0;i<gm.Data.climates.Count;i++)
		{
			gm.Data.climates[i].LoadLocalization();
			gm.Data.climates[i].CheckIfIsSetupCorect();
			climates.Add(gm.Data.climates[i].id,gm.Data.climates[i]);
			gm.Data.climates[i].Setup(this); //setup climat weather link
		}
		
		// Civilizations load before cultures, whose Setup links each culture to its civilization.
		for(int i=0;i<gm.Data.civilizations.Count;i++)
		{
			gm.Data.civilizations[i].LoadLocalization();
			gm.Data.civilizations[i].CheckIfIsSetupCorect();
			civilizations.Add(gm.Data.civilizations[i].id,gm.Data.civilizations[i]);
		}
		
		for(int i=0;i<gm.Data.cultures.Count;i++)
		{
			gm.Data.cultures[i].LoadLocalization();
			gm.Data.cultures[i].CheckIfIsSetupCorect();
			gm.Data.cultures[i].Setup(this); //setup culture civilization links 
			cultures.Add(gm.Data.cultures[i].id,gm.Data.cultures[i]);
		}

		// A scenario's custom province settings replace the default province list entirely;
		// RecalculateProvinces chooses the list the same way.
		List<Province> provincesList = null;
		if (gm.Scenario.CustomProvinceSettings != null) {
			provincesList = gm.Scenario.CustomProvinceSettings.ProvinceSettingsList;
		} else {
			provincesList = gm.Data.provinces;
		}
		// Provinces load after terrains and cultures because Setup links each province to them.
		for(int i=0;i<provincesList.Count;i++)
		{
			provincesList[i].LoadLocalization();
			provincesList[i].CheckIfIsSetupCorect();
			provincesList[i].Setup(this); //setup province links to culture and terrain 
			provinces.Add(provincesList[i].id,provincesList[i]);
		}
		
		for(int i=0;i<gm.Data.units.Count;i++)
		{
			gm.Data.units[i].LoadLocalization();
			gm.Data.units[i].CheckIfIsSetupCorect();
			units.Add(gm.Data.units[i].id,gm.Data.units[i]);
		}
		
		// Events and tasks are optional: a missing container or list is skipped, null entries are
		// ignored, and for a repeated id the first entry is kept and a warning is logged.
		if(gm.events!=null && gm.events.eventsList!=null)
		{
			for(int i=0;i<gm.events.eventsList.Count;i++)
			{
				WorldEvent w=gm.events.eventsList[i];
				if(w==null) continue;
				
				WorldEvent test=null;
				w.LoadLocalization();
				if(!events.TryGetValue(w.id,out test))
				     events.Add(w.id,w);
				else
					Debug.LogWarning("to or more events with title:"+w.interialName+" have same ID field");
			}
		}

		if(gm.tasks!=null && gm.tasks.taskList!=null)
		{
			for(int i=0;i<gm.tasks.taskList.Count;i++)
			{
				Task w=gm.tasks.taskList[i];
				if(w==null) continue;
				
				Task test=null;
				w.LoadLocalization();
				// Tasks are keyed by uniqueId rather than id, so GetTask expects that value.
				if(!tasks.TryGetValue(w.uniqueId,out test))
					tasks.Add(w.uniqueId,w);
				else Debug.LogWarning("to or more tasks with title:"+w.title + " have same uniqueID field");
			}
		}
	}
	
	/// <summary>
	/// Empties every table but leaves the source data and map view alone; LoadData must run
	/// afterwards to refill, as ClearScenario does.
	/// </summary>
	public void Clear()
	{
		provinces.Clear();
		terrains.Clear();
		cultures.Clear();
		civilizations.Clear();
		units.Clear();
		climates.Clear();
		weathers.Clear();
		events.Clear();
		tasks.Clear();
	}

	/// <summary>
	/// After first load empty province in editor are create an instance of PlayerProvince runtime.
	/// Maybe is better to create this script OnAwake() but put its here is save script execution on start. - see GameCore.Start()
	/// </summary>
	public void FillEmptyProvinces()
	{
		// Only provinces with no container yet get one, so calling this again leaves existing
		// containers as they are.
		foreach(Province province in provinces.Values)
		{
			if(province.ProvinceContainer==null)
			{
				PlayerProvince newContainer=new PlayerProvince();
				newContainer.Load(province);
				// The container stays attached even when no map object matches; in that case only
				// the error below is logged.
				province.ProvinceContainer=newContainer;
				
				// Linear search of the map provinces by id, done once for each province lacking a
				// container.
				ProvinceOnMap opm=MapContextView.MapProvinces.Find(obj=>obj.Id==province.id);
				if(opm!=null)
				{
					province.ProvinceContainer=newContainer;
					opm.PlayerProv=newContainer;
					newContainer.InstanceOnMap=opm;
				}
				else
					Debug.LogError("Province in editor "+province.id+" have different id than its mesh/copy on map");
			}
		}
	}
	
	/// <summary>
	/// Clearing first is required, because LoadData uses Dictionary.Add, which would throw on ids
	/// already present.
	/// </summary>
	public void ClearScenario()
	{
		Clear();
		LoadData();
	}
	
	public void RecalculateProvinces(GlobalManager globalManager)
	{
		List<Province> provincesList = null;
		if (globalManager.Scenario.CustomProvinceSettings != null) {
			provincesList = globalManager.Scenario.CustomProvinceSettings.ProvinceSettingsList;
		} else {
			provincesList = globalManager.Data.provinces;
		}

		// Entries whose id has no runtime province are ignored; no new provinces are added here.
		for(int i=0;i<provincesList.Count;i++)
		{
			Province p=null;
			provinces.TryGetValue(provincesList[i].id, out p);
			if(p!=null)
			{
				// dont change owner, military actions may not been restored
				p.CloneSettings(provincesList[i]);
				// Setup runs again after cloning so the province's links follow the new settings.
				p.Setup(this);
			}
		}
	}
#endregion
	#region GET FUNCTION
	/// <summary>
	/// Gets the province.
	/// </summary>
	/// <returns>
	/// The province.
	/// </returns>
	public Province GetProvince(string id)
	{
		// Every Get method follows this pattern: TryGetValue leaves the default null for an
		// unknown id, and a null id throws ArgumentNullException.
		Province prov=null;
		provinces.TryGetValue(id,out prov);
		return prov;
	}
	
	/// <summary>
	/// Gets the terraine.
	/// </summary>
	/// <returns>
	/// The terraine.
	/// </returns>
	public Terrain GetTerrain(string id)
	{
		Terrain t=null;
		terrains.TryGetValue(id,out t);
		return t;
	}
	
	/// <summary>
	/// Gets the culture.
	/// </summary>
	/// <returns>
	/// The culture.
	/// </returns>
	public Culture GetCulture(string id)
	{
		Culture c=null;
		cultures.TryGetValue(id,out c);
		return c;
	}
	
	/// <summary>
	/// Gets the civilization.
	/// </summary>
	/// <returns>
	/// The civilization.
	/// </returns>
	public Civilization GetCivilization(string id)
	{
		Civilization cv=null;
		civilizations.TryGetValue(id,out cv);
		return cv;
	}
	
	/// <summary>
	/// Gets the unit.
	/// </summary>
	/// <returns>
	/// The unit.
	/// </returns>
	public MilitaryUnit GetUnit(string id)
	{
		MilitaryUnit u=null;
		units.TryGetValue(id,out u);
		return u;
	}
	
	public Climate GetClimate(string id)
	{
		Climate c=null;
		climates.TryGetValue(id,out c);
		return c;
	}
	public Weather GetWeather(string id)
	{
		Weather w=null;
		weathers.TryGetValue(id,out w);
		return w;
	}

	
	public WorldEvent GetEvent(string id)
	{
		WorldEvent t=null;
		events.TryGetValue(id,out t);
		return t;
	}
	public Task GetTask(string id)
	{
		Task t=null;
		tasks.TryGetValue(id,out t);
		return t;
	}

	#endregion
#endregion
}
