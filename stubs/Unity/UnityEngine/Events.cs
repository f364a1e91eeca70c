// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T> with listeners added in code. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new();
        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>How many listeners code has added (the console screen and tests read it).</summary>
        public int ListenerCount => listeners.Count;
        protected void InvokeAll(params object[] args)
        {
            foreach (var listener in listeners.ToArray()) listener.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (UnityAction listener in listeners.ToArray()) listener(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> listener in listeners.ToArray()) listener(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> listener in listeners.ToArray()) listener(arg0, arg1); }
    }
}
