// Stand-in for UnityEngine.Events (engine stand-in): UnityAction and UnityEvent with 0 to 3 arguments, runtime
// listeners only (the listeners a scene would wire are not here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        public int GetPersistentEventCount()
        {
            // Always 0 in this stub; Unity counts the listeners set up in the Inspector.
            return 0;
        }
    }

    public abstract class UnityEventList<TAction> : UnityEventBase where TAction : Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();

        public void AddListener(TAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(TAction call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        protected TAction[] Calls
        {
            get { return listeners.ToArray(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventList<UnityAction>
    {
        public void Invoke()
        {
            foreach (UnityAction a in Calls)
                a();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventList<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Calls)
                a(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventList<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> a in Calls)
                a(arg0, arg1);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventList<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> a in Calls)
                a(arg0, arg1, arg2);
        }
    }
}
