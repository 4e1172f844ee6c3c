// Stand-in for the Unity engine (written from the game's calls): UnityEvent and UnityAction. Runtime
// listeners (AddListener) and persistent calls (AddPersistentListener, our own addition standing for
// calls wired in the editor: they are serialized, so Instantiate copies them and re-points targets
// inside the cloned tree).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    /// <summary>
    /// Invoking an event first calls each persistent call, found by reflection from the target's
    /// method name, and then each runtime listener. Both lists are walked over a snapshot, so a
    /// handler may add or remove calls during an invoke.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Our own addition: a call as the editor wires it (target object and method name). The method is
        /// called with the event's arguments if it takes them, else with none.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }

        protected abstract void InvokeRuntime(object[] args);

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (!call.m_Target) continue;
                MethodInfo m = FindMethod(call.m_Target.GetType(), call.m_MethodName, args.Length);
                if (m == null) continue;
                try { m.Invoke(call.m_Target, m.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            InvokeRuntime(args);
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            MethodInfo fallback = null;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    int n = m.GetParameters().Length;
                    // Methods are matched by parameter count only, not by parameter types,
                    // starting with the most derived type. Unity's lookup also checks the argument
                    // types.
                    if (n == argCount) return m;
                    if (n == 0) fallback = m;
                }
            return fallback;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke() { InvokeAll(new object[0]); }

        protected override void InvokeRuntime(object[] args)
        {
            foreach (UnityAction a in m_Listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }

        protected override void InvokeRuntime(object[] args)
        {
            foreach (UnityAction<T0> a in m_Listeners.ToArray()) a((T0)args[0]);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0, T1>> m_Listeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }); }

        protected override void InvokeRuntime(object[] args)
        {
            foreach (UnityAction<T0, T1> a in m_Listeners.ToArray()) a((T0)args[0], (T1)args[1]);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0, T1, T2>> m_Listeners = new List<UnityAction<T0, T1, T2>>();

        public void AddListener(UnityAction<T0, T1, T2> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(new object[] { arg0, arg1, arg2 }); }

        protected override void InvokeRuntime(object[] args)
        {
            foreach (UnityAction<T0, T1, T2> a in m_Listeners.ToArray()) a((T0)args[0], (T1)args[1], (T2)args[2]);
        }
    }
}
