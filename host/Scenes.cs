// What Unity does for the first scene, in plain code: creates the prefabs and assets the scenes point
// at (data/prefabs, data/assets), registers a builder for each scene (data/scenes) and loads the
// first one. The first scene also holds the trial and expiry locks, with their own dates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    /// <summary>The scenes in build order; the first is loaded at start.</summary>
    public static readonly string[] Names = { "MainMenu", "Game", "Empty" };

    public static string DataPath { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

    static Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

    public static IReadOnlyDictionary<string, GameObject> Prefabs { get { return s_Prefabs; } }

    /// <summary>Creates the assets and prefabs, registers the scenes and loads the first one (at the start
    /// of the next frame, as Unity does). Without the locks, the start runs whatever the date.</summary>
    public static void BuildFirstScene(bool withLocks)
    {
        // The game's data folder and the user's folder, beside the program rather than in the working directory.
        Application.dataPath = DataPath;
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        BuildAssets();
        for (int i = 0; i < Names.Length; i++)
        {
            string name = Names[i];
            bool locks = withLocks && i == 0;
            SceneManager.RegisterSceneBuilder(name, i, () => BuildScene(name, locks));
        }
        SceneManager.LoadScene(0);
    }

    static void BuildAssets()
    {
        PlayerLoopRunner.CreatingAssets = true;
        try
        {
            ObjectBuilder.Assets.Clear();
            Dictionary<ScriptableObject, JObject> assetRefs = new Dictionary<ScriptableObject, JObject>();
            foreach (string file in Directory.GetFiles(Path.Combine(DataPath, "assets"), "*.json").OrderBy(f => f))
            {
                JObject spec = JObject.Parse(File.ReadAllText(file));
                ScriptableObject so = ScriptableObject.CreateInstance(ObjectBuilder.FindType((string)spec["type"]));
                so.name = Path.GetFileNameWithoutExtension(file);
                JsonUtility.FromJsonOverwrite(spec["fields"]?.ToString() ?? "{}", so);
                ObjectBuilder.Assets[so.name] = so;
                if (spec["refs"] is JObject refs) assetRefs[so] = refs;
            }
            s_Prefabs = new Dictionary<string, GameObject>();
            List<JObject> specs = new List<JObject>();
            foreach (string file in Directory.GetFiles(Path.Combine(DataPath, "prefabs"), "*.json").OrderBy(f => f))
            {
                JObject spec = JObject.Parse(File.ReadAllText(file));
                spec["name"] = Path.GetFileNameWithoutExtension(file);
                specs.Add(spec);
            }
            foreach (GameObject go in ObjectBuilder.Build(specs, s_Prefabs, s_Prefabs)) s_Prefabs[go.name] = go;
            foreach (KeyValuePair<ScriptableObject, JObject> a in assetRefs) ObjectBuilder.SetRefs(a.Key, a.Value, s_Prefabs);
        }
        finally { PlayerLoopRunner.CreatingAssets = false; }
    }

    static void BuildScene(string name, bool withLocks)
    {
        if (withLocks)
        {
            new GameObject("DateGameLock").AddComponent<DateGameLock>();
            new GameObject("BlockApplicationAfterDate").AddComponent<BlockApplicationAfterDate>();
        }
        JObject scene = JObject.Parse(File.ReadAllText(Path.Combine(DataPath, "scenes", name + ".json")));
        ObjectBuilder.Build(((JArray)scene["objects"]).Cast<JObject>(), s_Prefabs, new Dictionary<string, GameObject>());
    }
}
