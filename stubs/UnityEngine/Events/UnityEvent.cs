// Part of the stand-in of the Unity engine: UnityEvent and UnityEvent<T...> (listeners kept in order, called on Invoke).
using System;
using System.Collections.Generic;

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
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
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
            foreach (Delegate d in Snapshot())
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }
}
