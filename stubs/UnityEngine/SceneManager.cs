// Stand-in for the Unity engine (written from the game's calls): scenes. There are no scene files:
// the host registers a builder per scene name (RegisterSceneBuilder, our own addition) that creates
// the scene's root objects when the scene loads.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Handle;
        internal string m_Name;
        internal int m_BuildIndex;

        public int handle { get { return m_Handle; } }
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        public string path { get { return m_Name == null ? null : "Assets/Scenes/" + m_Name + ".unity"; } }
        public bool isLoaded { get { return m_Handle != 0 && (m_Handle == SceneManager.s_DontDestroyScene.m_Handle || SceneManager.IsLoaded(m_Handle)); } }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public bool IsValid() { return m_Handle != 0; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in PlayerLoopRunner.SceneObjects())
                if (go.transform.parent is null && go.scene.m_Handle == m_Handle) list.Add(go);
            return list.ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        sealed class Builder
        {
            internal string Name;
            internal int BuildIndex;
            internal Action Build;
        }

        sealed class PendingLoad
        {
            internal Builder Builder;
            internal LoadSceneMode Mode;
            internal AsyncOperation Operation;
        }

        static readonly List<Builder> s_Builders = new List<Builder>();
        static readonly List<Scene> s_Loaded = new List<Scene>();
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        static int s_NextHandle = 2;

        internal static Scene s_ActiveScene;
        internal static readonly Scene s_DontDestroyScene = new Scene { m_Handle = 1, m_Name = "DontDestroyOnLoad", m_BuildIndex = -1 };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Our own addition: registers the code that builds a scene's root objects when the scene named
        /// name (or with build index buildIndex) is loaded. Awake/OnEnable of the built objects run after it returns.</summary>
        public static void RegisterSceneBuilder(string name, Action builder) { RegisterSceneBuilder(name, -1, builder); }

        public static void RegisterSceneBuilder(string name, int buildIndex, Action builder)
        {
            s_Builders.RemoveAll(b => b.Name == name);
            s_Builders.Add(new Builder { Name = name, BuildIndex = buildIndex, Build = builder });
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return s_Builders.Count; } }

        public static Scene GetActiveScene() { return s_ActiveScene; }

        public static Scene GetSceneAt(int index) { return s_Loaded[index]; }

        public static Scene GetSceneByName(string name)
        {
            foreach (Scene s in s_Loaded) if (s.m_Name == name) return s;
            return default(Scene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!IsLoaded(scene.m_Handle)) return false;
            s_ActiveScene = scene;
            return true;
        }

        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(FindBuilder(sceneName, -1), mode, sceneName); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(FindBuilder(null, sceneBuildIndex), mode, "#" + sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(FindBuilder(sceneName, -1), mode, sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(FindBuilder(null, sceneBuildIndex), mode, "#" + sceneBuildIndex); }

        static Builder FindBuilder(string name, int index)
        {
            foreach (Builder b in s_Builders)
                if (name != null ? b.Name == name : b.BuildIndex == index) return b;
            return null;
        }

        static AsyncOperation Queue(Builder builder, LoadSceneMode mode, string what)
        {
            if (builder == null)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { Builder = builder, Mode = mode, Operation = op });
            return op;
        }

        internal static bool IsLoaded(int handle)
        {
            foreach (Scene s in s_Loaded) if (s.m_Handle == handle) return true;
            return false;
        }

        internal static Scene FindScene(int handle)
        {
            foreach (Scene s in s_Loaded) if (s.m_Handle == handle) return s;
            return new Scene { m_Handle = handle };
        }

        /// <summary>Performs the loads queued before this frame (those whose allowSceneActivation is true).</summary>
        internal static void ProcessPendingLoad()
        {
            int queued = s_Pending.Count;
            while (queued-- > 0 && s_Pending.Count > 0 && s_Pending[0].Operation.allowSceneActivation)
            {
                PendingLoad load = s_Pending[0];
                s_Pending.RemoveAt(0);
                if (load.Mode == LoadSceneMode.Single)
                {
                    PlayerLoopRunner.UnloadSceneObjects(true);
                    s_Loaded.Clear();
                }
                Scene scene = new Scene { m_Handle = s_NextHandle++, m_Name = load.Builder.Name, m_BuildIndex = load.Builder.BuildIndex };
                s_Loaded.Add(scene);
                Scene previous = s_ActiveScene;
                s_ActiveScene = scene;
                Time.s_LevelLoadTime = Time.s_Time;
                PlayerLoopRunner.BuildObjects(load.Builder.Build);
                if (load.Mode == LoadSceneMode.Additive && IsLoaded(previous.m_Handle)) s_ActiveScene = previous;
                load.Operation.Complete();
                try { sceneLoaded?.Invoke(scene, load.Mode); }
                catch (Exception e) { PlayerLoopRunner.Report(e); }
            }
        }

        internal static void ResetState()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_ActiveScene = default(Scene);
        }
    }
}
