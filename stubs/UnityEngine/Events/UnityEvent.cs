// Part of the stand-in of the Unity engine: UnityEvent and UnityEvent<T...> (listeners kept in order, called on Invoke, after the calls a prefab sets).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: a copy made by Instantiate starts without them, as in Unity.
        [NonSerialized]
        List<Delegate> m_Listeners;

        List<Delegate> Listeners { get { return m_Listeners ??= new List<Delegate>(); } }

        internal void Add(Delegate d)
        {
            if (d != null)
                Listeners.Add(d);
        }

        internal void Remove(Delegate d)
        {
            int i = Listeners.LastIndexOf(d);
            if (i >= 0)
                Listeners.RemoveAt(i);
        }

        // A copy, so that a listener may add or remove listeners while the event runs.
        internal Delegate[] Snapshot() { return Listeners.ToArray(); }

        public void RemoveAllListeners() { Listeners.Clear(); }

        // The calls a prefab sets (an object and its method's name, as the Inspector's list holds them): serialized, so a
        // copy made by Instantiate keeps them, the object mapped into the copy.
        [Serializable]
        class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
        }

        [SerializeField]
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        }

        // A method without parameters is called as it is, one with the event's parameters with them.
        internal void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls?.ToArray() ?? new PersistentCall[0])
            {
                MethodInfo m = call.m_Target == null ? null : call.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == call.m_MethodName && (x.GetParameters().Length == 0 || x.GetParameters().Length == args.Length));
                m?.Invoke(call.m_Target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in Snapshot())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (Delegate d in Snapshot())
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(arg0, arg1, arg2);
            foreach (Delegate d in Snapshot())
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }
}
