// Stand-in for the Unity engine (written from the game's calls): the player loop. PlayerLoopRunner is
// our own addition (not Unity API) through which the host and the tests drive frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Drives the simulated engine: one Step() is one frame with a fixed delta time.</summary>
    public static class PlayerLoopRunner
    {
        /// <summary>Unscaled length of one frame in seconds.</summary>
        public static float FrameDeltaTime = 1f / 30f;

        /// <summary>Set by Application.Quit; the host stops its loop then.</summary>
        public static bool IsQuitting { get; internal set; }

        /// <summary>Exceptions thrown by script messages, coroutines and invokes (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>When true, such exceptions are rethrown instead of only logged.</summary>
        public static bool RethrowExceptions { get; set; }

        static bool s_CreatingAssets;
        static readonly List<ScriptableObject> s_PendingAssetInit = new List<ScriptableObject>();

        /// <summary>While true, new GameObjects are assets (prefabs): outside every scene, no messages, not found by
        /// Find*; Instantiate makes scene copies of them. ScriptableObject.CreateInstance defers Awake/OnEnable until
        /// this is set back to false (after their fields were filled, as when Unity loads an asset).</summary>
        public static bool CreatingAssets
        {
            get { return s_CreatingAssets; }
            set
            {
                s_CreatingAssets = value;
                if (value) return;
                ScriptableObject[] pending = s_PendingAssetInit.ToArray();
                s_PendingAssetInit.Clear();
                foreach (ScriptableObject so in pending) ScriptableObject.Initialize(so);
            }
        }

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<GameObject> s_Deferred = new List<GameObject>();
        static int s_DeferDepth;
        static int s_BehaviourOrder;
        static bool s_InStep;
        static bool s_QuitPending;

        /// <summary>Runs one frame: time, scene loads, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate,
        /// end-of-frame coroutines, deferred Destroy.</summary>
        public static void Step()
        {
            s_InStep = true;
            try
            {
                Time.BeginFrame(FrameDeltaTime);
                SceneManager.ProcessPendingLoad();
                RunStarts();
                // Fixed steps are run until fixed time catches up with no upper bound, so a large
                // FrameDeltaTime gives many FixedUpdate calls in one frame; Unity caps each
                // frame's deltaTime at Time.maximumDeltaTime, which limits how far fixed time must
                // catch up.
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-7)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixed = true;
                    try
                    {
                        RunMessage(Messages.FixedUpdate);
                        Coroutines.Resume(Coroutines.Wait.Fixed);
                    }
                    finally { Time.s_InFixed = false; }
                }
                RunMessage(Messages.Update);
                Coroutines.Resume(Coroutines.Wait.NextFrame);
                Invokes.Run();
                RunMessage(Messages.LateUpdate);
                Coroutines.Resume(Coroutines.Wait.EndOfFrame);
                ProcessDestroys();
                if (s_QuitPending) ProcessQuit();
                Compact();
            }
            finally { s_InStep = false; }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>Steps until cond() is true (checked before each frame) or maxFrames ran; returns cond().</summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !cond(); i++) Step();
            return cond();
        }

        /// <summary>Creates objects the way a scene load does: Awake/OnEnable run after build() has returned.</summary>
        public static void BuildObjects(Action build)
        {
            BeginDefer();
            try { build(); }
            finally { EndDefer(); }
        }

        /// <summary>Destroys every object and clears time, scenes, the PlayerPrefs cache and Random for a fresh run.</summary>
        public static void Reset()
        {
            s_DeferDepth = 0;
            s_Deferred.Clear();
            bool rethrow = RethrowExceptions;
            RethrowExceptions = false;
            try
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                    if (!go.m_Destroyed && !go.m_IsAsset && go.transform.m_Parent is null) go.DestroyNow();
            }
            finally { RethrowExceptions = rethrow; }
            foreach (GameObject go in s_GameObjects) MarkDestroyed(go);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroys.Clear();
            s_PendingAssetInit.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Time.ResetAll();
            SceneManager.ResetState();
            PlayerPrefs.ClearCache();
            Random.InitState(Random.DefaultSeed);
            s_CreatingAssets = false;
            s_QuitPending = false;
            IsQuitting = false;
            Exceptions.Clear();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
        }

        // ---- registry ----

        internal static void Register(GameObject go) { s_GameObjects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            int n = s_GameObjects.Count;
            for (int i = 0; i < n && i < s_GameObjects.Count; i++)
            {
                GameObject go = s_GameObjects[i];
                if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
            }
        }

        internal static IEnumerable<Object> EnumerateLiveObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!includeInactive && !go.m_ActiveInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        static void Compact()
        {
            s_GameObjects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            Coroutines.Compact();
            Invokes.Compact();
        }

        // ---- activation ----

        static void BeginDefer() { s_DeferDepth++; }

        static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            s_DeferDepth = 0;
            while (s_Deferred.Count > 0)
            {
                GameObject[] list = s_Deferred.ToArray();
                s_Deferred.Clear();
                HashSet<GameObject> seen = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
                foreach (GameObject go in list) if (seen.Add(go)) NotifySubtree(go);
            }
        }

        internal static void RunDeferred(Action build) { BuildObjects(build); }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_GameObject;
            if (go.m_IsAsset) return;
            if (c is MonoBehaviour mb)
            {
                mb.m_Order = ++s_BehaviourOrder;
                s_Behaviours.Add(mb);
            }
            if (s_DeferDepth > 0) { s_Deferred.Add(go); return; }
            if (go.m_ActiveInHierarchy) Activate(c);
        }

        internal static void HierarchyChanged(GameObject go)
        {
            UpdateCache(go.m_Transform);
            if (go.m_IsAsset) return;
            if (s_DeferDepth > 0) { s_Deferred.Add(go); return; }
            NotifySubtree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || go is null || go.m_IsAsset) return;
            if (s_DeferDepth > 0) { s_Deferred.Add(go); return; }
            if (b.m_Enabled) { if (go.m_ActiveInHierarchy) Activate(b); }
            else Deactivate(b);
        }

        static void UpdateCache(Transform t)
        {
            GameObject go = t.m_GameObject;
            go.m_ActiveInHierarchy = go.m_ActiveSelf && (t.m_Parent is null || t.m_Parent.m_GameObject.m_ActiveInHierarchy);
            foreach (Transform child in t.m_Children) UpdateCache(child);
        }

        static void NotifySubtree(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsAsset) return;
            if (go.m_ActiveInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray()) Activate(c);
            }
            else
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) NotifySubtree(child.m_GameObject);
        }

        static void Activate(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || !go.m_ActiveInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour awake) Messages.Send(awake, Messages.Awake);
            }
            if (c is Behaviour b && b.m_Enabled && !c.m_EnabledNotified && !c.m_Destroyed && go.m_ActiveInHierarchy)
            {
                c.m_EnabledNotified = true;
                if (c is MonoBehaviour mb) Messages.Send(mb, Messages.OnEnable);
            }
        }

        static void Deactivate(Component c)
        {
            if (!c.m_EnabledNotified) return;
            c.m_EnabledNotified = false;
            if (c is MonoBehaviour mb) Messages.Send(mb, Messages.OnDisable);
        }

        // ---- frame phases ----

        static void RunStarts()
        {
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Started || mb.m_Destroyed || !mb.m_EnabledNotified) continue;
                mb.m_Started = true;
                Messages.Send(mb, Messages.Start);
            }
        }

        static void RunMessage(string message)
        {
            MonoBehaviour[] list = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in list)
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnabledNotified || !mb.m_Enabled || !mb.m_GameObject.m_ActiveInHierarchy) continue;
                Messages.Send(mb, message);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            obj.m_DestroyPending = true;
            s_PendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        static void ProcessDestroys()
        {
            if (s_PendingDestroys.Count == 0) return;
            List<Object> due = new List<Object>();
            for (int i = 0; i < s_PendingDestroys.Count; i++)
            {
                if (s_PendingDestroys[i].Value > Time.s_Time + 1e-7) continue;
                due.Add(s_PendingDestroys[i].Key);
                s_PendingDestroys.RemoveAt(i--);
            }
            foreach (Object o in due) if (!o.m_Destroyed) o.DestroyNow();
        }

        static void CollectSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children) CollectSubtree(child, list);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            List<GameObject> all = new List<GameObject>();
            CollectSubtree(go.m_Transform, all);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed && c is MonoBehaviour mb) Messages.Send(mb, Messages.OnDestroy);
            Transform parent = go.m_Transform.m_Parent;
            if (!(parent is null)) parent.m_Children.Remove(go.m_Transform);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                    if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                MarkDestroyed(g);
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            Deactivate(c);
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                if (c.m_Awoken) Messages.Send(mb, Messages.OnDestroy);
                Invokes.Cancel(mb, null);
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        // ---- scenes and quitting ----

        internal static void UnloadSceneObjects(bool keepDontDestroyOnLoad)
        {
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && !go.m_IsAsset && go.m_Transform.m_Parent is null && !(keepDontDestroyOnLoad && go.m_DontDestroyOnLoad))
                    go.DestroyNow();
        }

        internal static void AssetCreated(ScriptableObject so)
        {
            if (s_CreatingAssets) s_PendingAssetInit.Add(so);
            else ScriptableObject.Initialize(so);
        }

        internal static void RequestQuit()
        {
            IsQuitting = true;
            s_QuitPending = true;
            if (!s_InStep) ProcessQuit();
        }

        static void ProcessQuit()
        {
            s_QuitPending = false;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_GameObject.m_ActiveInHierarchy) Messages.Send(mb, Messages.OnApplicationQuit);
            PlayerPrefs.Save();
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
            if (RethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
        }
    }

    /// <summary>Finds and calls script messages (Awake, Update ...) by name, as Unity does.</summary>
    internal static class Messages
    {
        internal const string Awake = "Awake", OnEnable = "OnEnable", Start = "Start", Update = "Update",
            LateUpdate = "LateUpdate", FixedUpdate = "FixedUpdate", OnDisable = "OnDisable", OnDestroy = "OnDestroy",
            OnApplicationQuit = "OnApplicationQuit";

        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_Cache.TryGetValue(key, out MethodInfo m)) return m;
            m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == paramCount || (paramCount < 0 && n <= 1)) { m = mi; break; }
                }
                if (m != null) break;
            }
            s_Cache[key] = m;
            return m;
        }

        /// <summary>Sends a message without arguments; a Start returning IEnumerator becomes a coroutine.</summary>
        internal static void Send(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null) return;
            object result;
            try { result = m.Invoke(target, null); }
            catch (TargetInvocationException e) { PlayerLoopRunner.Report(e); return; }
            if (result is IEnumerator routine && target is MonoBehaviour mb && name == Start) mb.StartCoroutine(routine);
        }

        internal static bool CallByName(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, -1);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { PlayerLoopRunner.Report(e); }
            return true;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, -1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            try { return m.Invoke(target, args) as IEnumerator; }
            catch (TargetInvocationException e) { PlayerLoopRunner.Report(e); return null; }
        }
    }

    /// <summary>Coroutine scheduling.</summary>
    internal static class Coroutines
    {
        internal enum Wait { None, NextFrame, Seconds, Fixed, EndOfFrame, Coroutine, Async }

        static readonly List<Coroutine> s_Active = new List<Coroutine>();
        static int s_Seq;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !owner.m_GameObject.m_ActiveInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Active.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.m_ActiveInHierarchy) { Finish(co); return; }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Finish(co); PlayerLoopRunner.Report(e); return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                co.m_WaitOn = null;
                co.m_WaitOp = null;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                if (y is Coroutine child)
                {
                    if (child.m_Done) continue;
                    co.m_Wait = Wait.Coroutine;
                    co.m_WaitOn = child;
                    child.m_Waiters.Add(co);
                }
                else if (y is WaitForSeconds w) { co.m_Wait = Wait.Seconds; co.m_ResumeTime = Time.s_Time + w.m_Seconds; }
                else if (y is WaitForFixedUpdate) co.m_Wait = Wait.Fixed;
                else if (y is WaitForEndOfFrame) co.m_Wait = Wait.EndOfFrame;
                else if (y is AsyncOperation op) { co.m_Wait = Wait.Async; co.m_WaitOp = op; }
                else co.m_Wait = Wait.NextFrame;
                co.m_YieldFrame = Time.frameCount;
                co.m_Seq = ++s_Seq;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Wait = Wait.None;
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
                if (!w.m_Done && ReferenceEquals(w.m_WaitOn, co)) { w.m_Wait = Wait.None; w.m_WaitOn = null; Advance(w); }
        }

        /// <summary>Resumes coroutines waiting for this phase (NextFrame also covers WaitForSeconds and async operations).</summary>
        internal static void Resume(Wait phase)
        {
            int limit = s_Seq;
            Coroutine[] list = s_Active.ToArray();
            foreach (Coroutine co in list)
            {
                if (co.m_Done || co.m_Seq > limit) continue;
                bool ready;
                switch (co.m_Wait)
                {
                    case Wait.Fixed: ready = phase == Wait.Fixed; break;
                    case Wait.EndOfFrame: ready = phase == Wait.EndOfFrame; break;
                    case Wait.NextFrame: ready = phase == Wait.NextFrame && co.m_YieldFrame < Time.frameCount; break;
                    case Wait.Seconds: ready = phase == Wait.NextFrame && co.m_YieldFrame < Time.frameCount && Time.s_Time + 1e-7 >= co.m_ResumeTime; break;
                    case Wait.Async: ready = phase == Wait.NextFrame && co.m_YieldFrame < Time.frameCount && co.m_WaitOp.isDone; break;
                    default: ready = false; break;
                }
                if (!ready) continue;
                co.m_Wait = Wait.None;
                Advance(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in s_Active.ToArray())
                if (!co.m_Done && ReferenceEquals(co.m_Owner, owner) && match(co)) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }

        internal static void Compact() { s_Active.RemoveAll(c => c.m_Done); }

        internal static void Clear() { s_Active.Clear(); s_Seq = 0; }
    }

    /// <summary>MonoBehaviour.Invoke and InvokeRepeating.</summary>
    internal static class Invokes
    {
        sealed class Entry
        {
            internal MonoBehaviour Target;
            internal string Method;
            internal double Time;
            internal float Repeat;
            internal bool Cancelled;
        }

        static readonly List<Entry> s_List = new List<Entry>();

        internal static void Add(MonoBehaviour target, string method, float time, float repeat)
        {
            s_List.Add(new Entry { Target = target, Method = method, Time = UnityEngine.Time.s_Time + time, Repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            foreach (Entry e in s_List)
                if (ReferenceEquals(e.Target, target) && (method == null || e.Method == method)) e.Cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            foreach (Entry e in s_List)
                if (!e.Cancelled && ReferenceEquals(e.Target, target) && (method == null || e.Method == method)) return true;
            return false;
        }

        internal static void Run()
        {
            foreach (Entry e in s_List.ToArray())
            {
                while (!e.Cancelled && e.Time <= UnityEngine.Time.s_Time + 1e-7)
                {
                    if (e.Target.m_Destroyed) { e.Cancelled = true; break; }
                    if (e.Repeat > 0f) e.Time += e.Repeat;
                    else e.Cancelled = true;
                    if (!Messages.CallByName(e.Target, e.Method, null))
                        Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                }
            }
        }

        internal static void Compact() { s_List.RemoveAll(e => e.Cancelled); }

        internal static void Clear() { s_List.Clear(); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal Coroutines.Wait m_Wait;
        internal double m_ResumeTime;
        internal int m_YieldFrame;
        internal int m_Seq;
        internal Coroutine m_WaitOn;
        internal AsyncOperation m_WaitOp;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_WaitUntil = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                // Measured on the simulated realtime clock, so the wait ends after enough Step
                // calls, not after real seconds as in Unity.
                if (m_WaitUntil < 0) m_WaitUntil = Time.s_Realtime + waitTime;
                bool wait = Time.s_Realtime + 1e-7 < m_WaitUntil;
                if (!wait) m_WaitUntil = -1;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntil = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal bool m_AllowSceneActivation = true;

        public bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// Progress here takes only three values: 0 while loading, 0.9 while held by
        /// allowSceneActivation, 1 when done; Unity reports intermediate loading progress between 0
        /// and 0.9.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : (m_AllowSceneActivation ? 0f : 0.9f); } }
        /// <summary>
        /// The priority is stored but ignored in this stub, whereas Unity uses it to order queued
        /// asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get { return m_AllowSceneActivation; } set { m_AllowSceneActivation = value; } }
        /// <summary>
        /// A plain event: a handler added after Complete has run is never called in this stub,
        /// whereas Unity calls such a late handler right away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_IsDone = true;
            completed?.Invoke(this);
        }
    }

    /// <summary>Simulated clock: every frame lasts PlayerLoopRunner.FrameDeltaTime (scaled by timeScale).</summary>
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_FixedTime, s_Realtime, s_LevelLoadTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixed;
        static int s_FrameCount;

        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Returns the raw scaled frame delta with no smoothing, unlike Unity, which smooths this
        /// value over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return s_FrameCount; } }
        /// <summary>
        /// Advances by the fixed frame length in BeginFrame rather than by wall-clock time, unlike
        /// Unity, where this is real elapsed time; e.g. with 1/30 s frames, 30 steps always read as
        /// 1 second however long they take.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }

        internal static void BeginFrame(float dt)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = dt;
            s_DeltaTime = dt * timeScale;
            s_Time += s_DeltaTime;
            s_UnscaledTime += dt;
            s_Realtime += dt;
        }

        internal static void ResetAll()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_Realtime = s_LevelLoadTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_InFixed = false;
            s_FrameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
